namespace FieldServiceMobile.Views {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TareaPendienteClientePage : global::Xamarin.Forms.ContentPage {
        
        public TareaPendienteClientePage() {
            this.InitializeComponent();
            // The cards' survey buttons reach ResponderEncuestaCommand through this page-level
            // BindingContext.
            this.BindingContext = new  global::FieldServiceMobile.ViewModels.TareaPendienteClienteViewModel();
        }
    }
}
