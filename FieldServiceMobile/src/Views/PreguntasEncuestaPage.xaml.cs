/*
 * Builds the survey-questions page from its XAML, then binds it to a new
 * PreguntasEncuestaViewModel, so each page instance has its own state.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreguntasEncuestaPage : ContentPage
    {
        public PreguntasEncuestaPage()
        {
            InitializeComponent();
            BindingContext = new PreguntasEncuestaViewModel();
        }
    }
}
