/*
 * Builds the causes page from its XAML, then binds it to a new CausasViewModel, so each page
 * instance has its own state.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CausasActivoPage : ContentPage
    {
        public CausasActivoPage()
        {
            InitializeComponent();
            BindingContext = new CausasViewModel();
        }
    }
}
