/*
 * Loads the compiled XAML page and binds it to a new SincronizarDataViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SincronizarDataPage : ContentPage
	{
		public SincronizarDataPage ()
		{
			InitializeComponent ();

            // Assigned after InitializeComponent, so the XAML bindings resolve against this view
            // model.
            BindingContext = new ViewModels.SincronizarDataViewModel();
        }
	}
}
