/*
 * Xamarin.Forms page whose compiled XAML layout is bound to a new
 * TareaPendienteEnrrutadorViewModel, created for each page instance.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TareaPendienteEnrrutadorPage : ContentPage
    {
        public TareaPendienteEnrrutadorPage()
        {
            InitializeComponent();
            // This is set after InitializeComponent, so the XAML controls already exist when their
            // bindings resolve against this context.
            this.BindingContext = new TareaPendienteEnrrutadorViewModel();
        }
    }
}
