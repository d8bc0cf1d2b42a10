using Xamarin.Forms;

namespace FieldServiceMobile.Droid.Resources.values
{
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class splash_layout_Presentation : global::Xamarin.Forms.ContentView
	{
		public splash_layout_Presentation ()
		{
			// Builds the view from its XAML; without it the view shows nothing.
			InitializeComponent ();
		}
	}
}
