/*
 * Xamarin.Forms page that loads its compiled XAML markup and binds it to a new view model.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TareaPendienteAfterPage: ContentPage
    {
        public TareaPendienteAfterPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, assigned after the markup exists.
            BindingContext = new TareaPendienteAfterViewModel();
        }
    }
}
