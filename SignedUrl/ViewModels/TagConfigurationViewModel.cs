using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Services;
using SignedUrl.Interfaces;
using SignedUrl.Messages.Models;
using SignedUrl.Popups;

namespace SignedUrl.ViewModels
{
    class TagConfigurationViewModel : ObservableObject, ITagConfigurationViewModel
    {
        private bool _isTagIdVisible;
        public bool IsTagIdVisible
        {
            get => _isTagIdVisible;
            set => SetProperty(ref _isTagIdVisible, value);
        }

        private string _tagId;
        public string TagId
        {
            get => _tagId;
            set => SetProperty(ref _tagId, value);
        }

        private string _urlText;
        public string UrlText
        {
            get => _urlText;
            set => SetProperty(ref _urlText, value);
        }

        public ICommand UrlUnfocusedCommand => new Command(() =>
        {
            var index = UrlText.IndexOf(_UrlDelimiter);
            // Only a scheme is stripped: a "://" after a '/', '?' or '#', as in a query, is part of
            // the link.
            var stripped = index < 0 || UrlText.IndexOfAny(new[] { '/', '?', '#' }) < index ? UrlText : UrlText.Remove(0, index + _UrlDelimiter.Length);
            UrlText = _Https + stripped;
        });

        private string _keyText;
        public string KeyText
        {
            get => _keyText;
            set => SetProperty(ref _keyText, value);
        }

        private bool _isToggledTemperature;
        public bool IsToggledTemperature
        {
            get => _isToggledTemperature;
            set => SetProperty(ref _isToggledTemperature, value);
        }

        public ICommand ToggledCommand => new Command(() =>
        {

        });

        private double _temperatureOffsetSliderValue;
        public double TemperatureOffsetSliderValue
        {
            get => _temperatureOffsetSliderValue;
            set => SetProperty(ref _temperatureOffsetSliderValue, value);
        }

        /// <summary>
        /// Formats the slider value with one decimal in the current culture; for example, 2.46
        /// gives "2.5". This text is display only, and writes use TemperatureOffsetSliderValue.
        /// </summary>
        public ICommand SliderValueCommand => new Command(() =>
        {
            TemperatureOffset = $"{TemperatureOffsetSliderValue:0.0}";
        });

        private string _temperatureOffset;
        public string TemperatureOffset
        {
            get => _temperatureOffset;
            set => SetProperty(ref _temperatureOffset, value);
        }

        private int _temperatureResolutionIndex;
        public int TemperatureResolutionIndex
        {
            get => _temperatureResolutionIndex;
            set => SetProperty(ref _temperatureResolutionIndex, value);
        }

        /// <summary>
        /// Shows the resolution warning for picker indices 3 and up, which are tag resolution
        /// values 5 and up once _ResolutionOffset is added.
        /// </summary>
        public ICommand ResolutionCommand => new Command(() =>
        {
            if (TemperatureResolutionIndex > 2)
            {
                IsResolutionWarningVisible = true;
            }
            else
            {
                IsResolutionWarningVisible = false;
            }
        });

        private bool _isResolutionWarningVisible;
        public bool IsResolutionWarningVisible
        {
            get => _isResolutionWarningVisible;
            set => SetProperty(ref _isResolutionWarningVisible, value);
        }

        private bool _isLockChecked;
        public bool IsLockChecked
        {
            get => _isLockChecked;
            set => SetProperty(ref _isLockChecked, value);
        }

        private bool _isLockWarningVisible;
        public bool IsLockWarningVisible
        {
            get => _isLockWarningVisible;
            set => SetProperty(ref _isLockWarningVisible, value);
        }

        public ICommand LockCommand => new Command(() =>
        {
            if (IsLockChecked)
            {
                IsLockWarningVisible = true;
            }
            else
            {
                IsLockWarningVisible = false;
            }
        });

        private readonly INfcManager _nfcManager;
        private readonly IMessageManager _messageManager;

        /// <summary>
        /// Subscribes to tag taps, then loads the saved settings. Both warning flags are worked out
        /// from the loaded values here, because otherwise they are set only when their commands run
        /// or a read completes.
        /// </summary>
        public TagConfigurationViewModel()
        {
            _nfcManager = App.ServiceProvider.GetService<INfcManager>();
            _messageManager = App.ServiceProvider.GetService<IMessageManager>();

            _nfcManager.TagTappedEvent += OnTagTapped;

            GetFromPreferences();

            IsTagIdVisible = false;

            if (TemperatureResolutionIndex > 2)
            {
                IsResolutionWarningVisible = true;
            }
            else
            {
                IsResolutionWarningVisible = false;
            }

            if (IsLockChecked)
            {
                IsLockWarningVisible = true;
            }
            else
            {
                IsLockWarningVisible = false;
            }
        }

        private bool _isReading;
        private bool _isWriting;

        /// <summary>
        /// The busy check and flag are on the same path before the first await, so a second tap
        /// while the read popup is open returns at once.
        /// </summary>
        private async void OnTagTapped(object sender, EventArgs e)
        {
            if (_isReading || _isWriting) return;

            _isReading = true;

            var popup = new ConfigReadPopup();
            await PopupNavigation.Instance.PushAsync(popup, true);
            var response = await popup.GetResultAsync();

            if (response != null)
            {
                // Id bytes become colon-separated hex; for example, {0x04, 0xA1} gives "04:A1".
                TagId = BitConverter.ToString(response.Id).Replace("-", ":");
                IsTagIdVisible = true;
                UrlText = _Https + Encoding.UTF8.GetString(response.Url.Take(response.UrlLen).ToArray());
                // The offset arrives in tenths, so 25 becomes 2.5. The TemperatureOffset text
                // changes only when SliderValueCommand runs.
                TemperatureOffsetSliderValue = (double)response.Offset / 10;
                // The tag's resolution value is shifted down to a picker index; for example, 4
                // becomes index 2. ApplyCommand adds the offset back.
                TemperatureResolutionIndex = response.Resolution - _ResolutionOffset;
                IsToggledTemperature = response.Unit == EUnit.Fahrenheit;
                IsLockChecked = response.Lock;
                if (TemperatureResolutionIndex > 2)
                {
                    IsResolutionWarningVisible = true;
                }
                else
                {
                    IsResolutionWarningVisible = false;
                }
                if (IsLockChecked)
                {
                    IsLockWarningVisible = true;
                }
                else
                {
                    IsLockWarningVisible = false;
                }
            }

            // Cleared even when the popup returned null, so the next tap can try again.
            _isReading = false;
        }

        public ICommand ReadCommand => new Command(() =>
        {
            // Goes through the same busy check as a tap, with no event args.
            OnTagTapped(this, null);
        });

        public ICommand ApplyCommand => new Command(async () =>
        {
            // Set for the whole apply, including while either popup is shown, so tag taps are
            // ignored until it ends.
            _isWriting = true;

            // Left-pads the key with zeros to 32 hex digits and turns each pair of digits into one
            // byte, giving 16 bytes; for example, "ABC" becomes 29 zeros followed by "ABC". A
            // longer entry gives more bytes, and only the first 16 are used below.
            var keyText = KeyText.PadLeft(32, '0');
            var keyBytes = Enumerable
            .Range(0, keyText.Length / 2)
            .Select(x => Convert.ToByte(keyText.Substring(x * 2, 2), 16))
            .ToArray();
            // Builds four 32-bit words from bytes 0-3, 4-7, 8-11 and 12-15 in the machine's byte
            // order. On a little-endian device, bytes 01 02 03 04 give 0x04030201.
            var key = new[]
            {
                BitConverter.ToUInt32(keyBytes, 0),
                BitConverter.ToUInt32(keyBytes, 4),
                BitConverter.ToUInt32(keyBytes, 8),
                BitConverter.ToUInt32(keyBytes, 12)
            };

            var url = UrlText.StartsWith(_Https) ? UrlText.Remove(0, _Https.Length) : UrlText;
            if (url == string.Empty)
            {
                var popup = new InfoPopup(null, null, "URL cannot be empty!");
                await PopupNavigation.Instance.PushAsync(popup, true);

            }
            else
            {

                // The link is NUL-padded to 174 characters, and UrlLen keeps its length in UTF-8
                // bytes, which the tag counts.
                // Offset goes back to tenths, e.g. 2.5 becomes 25.
                var command = new ConfigCommand
                {
                    UrlLen = Encoding.UTF8.GetByteCount(url),
                    Url = Encoding.UTF8.GetBytes(url.PadRight(Protocol.APP_MSG_MAX_LEN_URL, '\0')),
                    Offset = Convert.ToInt32(TemperatureOffsetSliderValue * 10),
                    Resolution = TemperatureResolutionIndex + _ResolutionOffset,
                    Unit = IsToggledTemperature ? EUnit.Fahrenheit : EUnit.Celsius,
                    Key = key,
                    Lock = IsLockChecked
                };

                // The write popup carries out the exchange. Settings are saved once its task
                // completes, whatever result it returns.
                var popup = new ConfigWritePopup(command);
                await PopupNavigation.Instance.PushAsync(popup, true);
                await popup.GetResultAsync();

                SetToPreferences();
            }

            _isWriting = false;
        });

        private void GetFromPreferences()
        {
            UrlText = Preferences.Get(nameof(UrlText), string.Empty);
            if (UrlText != string.Empty)
            {
                UrlText = _Https + UrlText;
            }
            KeyText = Preferences.Get(nameof(KeyText), string.Empty);
            IsToggledTemperature = Preferences.Get(nameof(IsToggledTemperature), false);
            // The defaults apply on first run: offset 0.0, picker index 0, Celsius and unlocked.
            TemperatureOffsetSliderValue = Preferences.Get(nameof(TemperatureOffsetSliderValue), 0.0);
            TemperatureOffset = Preferences.Get(nameof(TemperatureOffset), "0.0");
            TemperatureResolutionIndex = Preferences.Get(nameof(TemperatureResolutionIndex), 0);
            IsLockChecked = Preferences.Get(nameof(IsLockChecked), false);
        }

        private void SetToPreferences()
        {
            Preferences.Set(nameof(UrlText), UrlText.StartsWith(_Https) ? UrlText.Remove(0, _Https.Length) : UrlText);
            Preferences.Set(nameof(KeyText), KeyText);
            Preferences.Set(nameof(IsToggledTemperature), IsToggledTemperature);
            Preferences.Set(nameof(TemperatureOffsetSliderValue), TemperatureOffsetSliderValue);
            Preferences.Set(nameof(TemperatureOffset), TemperatureOffset);
            Preferences.Set(nameof(TemperatureResolutionIndex), TemperatureResolutionIndex);
            Preferences.Set(nameof(IsLockChecked), IsLockChecked);
        }

        private const string _Https = "https://";

        private const string _UrlDelimiter = "://";
        /// <summary>
        /// The gap between the tag's resolution value and the picker index: index 0 is value 2, and
        /// index 2 is value 4.
        /// </summary>
        private const int _ResolutionOffset = 2;
    }
}
