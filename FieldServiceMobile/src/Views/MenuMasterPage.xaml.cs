/*
 * Code-behind for a master-detail menu page built from compiled XAML.
 */
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuMasterPage : MasterDetailPage
	{
		public MenuMasterPage ()
		{
			InitializeComponent ();
			// Takes effect only when a NavigationPage hosts this page, which then draws no bar
			// above it.
			NavigationPage.SetHasNavigationBar(this, false);
		}

		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{

		}
	}
}
