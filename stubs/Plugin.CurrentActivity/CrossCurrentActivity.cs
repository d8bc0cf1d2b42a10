// Stand-in for Plugin.CurrentActivity: keeps the activity that plugins may need.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        sealed class CurrentActivity : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
        }
    }
}
