/*
 * Builds the survey page from its XAML, then binds it to a new EncuestaViewModel, so each page
 * instance has its own state.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EncuestaPage : ContentPage
    {
        public EncuestaPage()
        {
            InitializeComponent();
            BindingContext = new EncuestaViewModel();
        }
    }
}
