/*
 * Builds the page's compiled XAML layout, then binds a new ActivoLicenciaViewModel, so each page
 * instance gets its own view model.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivoLicenciaPage : ContentPage
    {
        public ActivoLicenciaPage()
        {
            InitializeComponent();
            BindingContext = new ActivoLicenciaViewModel();
        }
    }
}
