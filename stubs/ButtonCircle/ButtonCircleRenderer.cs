// Stand-in for ButtonCircle.FormsPlugin: a renderer, and nothing is drawn here.
namespace ButtonCircle.FormsPlugin.Droid
{
    public class ButtonCircleRenderer
    {
        public static void Init() { }
    }
}
