/*
 * Builds the compiled XAML layout, then binds the page to its own view model.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SedePage : ContentPage
    {
        public SedePage()
        {
            InitializeComponent();

            // Each page instance creates a fresh view model, so no state carries between pages.
            BindingContext = new SedeViewModel();
        }
    }
}
