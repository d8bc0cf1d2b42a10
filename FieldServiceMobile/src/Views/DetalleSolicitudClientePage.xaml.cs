/*
 * Xamarin.Forms page that loads its compiled XAML layout and binds it to a new
 * DetalleSolicitudClienteViewModel.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleSolicitudClientePage : ContentPage
    {
        public DetalleSolicitudClientePage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new DetalleSolicitudClienteViewModel();
        }
    }
}
