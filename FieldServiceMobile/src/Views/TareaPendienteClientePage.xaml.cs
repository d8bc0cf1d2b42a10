/*
 * Xamarin.Forms page that loads its compiled XAML layout and binds it to a new view model.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TareaPendienteClientePage : ContentPage
    {
        public TareaPendienteClientePage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, so state isn't shared between pages.
            BindingContext = new TareaPendienteClienteViewModel();
        }
    }
}
