/*
 * Code-behind for a content page that only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuMasterPageDetail : ContentPage
	{
		public MenuMasterPageDetail ()
		{
			InitializeComponent ();
		}
	}
}
