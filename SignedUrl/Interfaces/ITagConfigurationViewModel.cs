/*
 * A binding contract with no logic. Settable values serve two-way binding, and commands are named
 * after the view events that fire them, plus Read and Apply. The Is...Visible flags let the view
 * show or hide the tag id and the resolution and lock warnings.
 */
using System.Windows.Input;

namespace SignedUrl.Interfaces
{
    /// <summary>
    /// The view model that TagConfigurationPage binds to.
    /// </summary>
    public interface ITagConfigurationViewModel
    {
        bool IsTagIdVisible { get; set; }
        string TagId { get; set; }
        string UrlText { get; set; }
        ICommand UrlUnfocusedCommand { get; }
        string KeyText { get; set; }
        bool IsToggledTemperature { get; set; }
        ICommand ToggledCommand { get; }
        double TemperatureOffsetSliderValue { get; set; }
        ICommand SliderValueCommand { get; }
        string TemperatureOffset { get; set; }
        int TemperatureResolutionIndex { get; set; }
        ICommand ResolutionCommand { get; }
        bool IsResolutionWarningVisible { get; set; }
        bool IsLockChecked { get; set; }
        ICommand LockCommand { get; }
        bool IsLockWarningVisible { get; set; }
        ICommand ReadCommand { get; }
        ICommand ApplyCommand { get; }
    }
}
