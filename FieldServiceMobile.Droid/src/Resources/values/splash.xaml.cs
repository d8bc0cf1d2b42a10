using Xamarin.Forms;

namespace FieldServiceMobile.Droid.Resources.values
{
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class splash : global::Xamarin.Forms.ContentPage
	{
		public splash ()
		{
			// Builds the page from splash.xaml; the page stays empty until this runs.
			InitializeComponent ();
		}
	}
}
