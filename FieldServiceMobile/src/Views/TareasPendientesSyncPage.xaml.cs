/*
 * Xamarin.Forms page code-behind that builds its compiled XAML layout, then binds it to a new view
 * model.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TareasPendientesSyncPage : ContentPage
    {
        public TareasPendientesSyncPage()
        {
            InitializeComponent();

            // Each page instance creates its own view model, so its bindings never share state
            // with other instances.
            BindingContext = new TareasPendientesSyncViewModel();

        }
    }
}
