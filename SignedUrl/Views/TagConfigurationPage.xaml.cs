/*
 * Builds the tag configuration page from its compiled XAML, then binds it to a view model taken
 * from the app's service provider.
 */
using SignedUrl.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagConfigurationPage : ContentPage
    {
        public TagConfigurationPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the bindings declared in the XAML resolve
            // against this view model.
            BindingContext = App.ServiceProvider.GetService<ITagConfigurationViewModel>();
            // Runs last, once the page's controls and binding context are in place.
            App.AfterUi();
        }
    }
}
