/*
 * Code-behind for a reusable view with compiled XAML; its constructor builds the view from the
 * paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Droid.Resources.values
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
public partial class splash_layout_Presentation : ContentView
	{
		public splash_layout_Presentation ()
		{
			InitializeComponent ();
		}
	}
}
