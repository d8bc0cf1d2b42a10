using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsuarioPage : ContentPage
    {
        public UsuarioPage()
        {
            InitializeComponent();
        }
    }
}
