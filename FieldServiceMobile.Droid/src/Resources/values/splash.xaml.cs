/*
 * Code-behind for a page whose XAML is compiled; the constructor builds it via
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Droid.Resources.values
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
public partial class splash : ContentPage
	{
		public splash ()
		{
			InitializeComponent ();
		}
	}
}
