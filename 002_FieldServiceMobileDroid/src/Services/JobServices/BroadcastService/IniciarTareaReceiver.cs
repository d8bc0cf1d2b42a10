using Android.App;
using Android.Content;

namespace FieldServiceMobile.Droid.Services.JobServices.BroadcastService
{
    /// <summary>
    /// Registered by MainActivity for the job broadcasts.
    /// </summary>
    public class IniciarTareaReceiver : BroadcastReceiver
    {
        private readonly Activity activity;

        public IniciarTareaReceiver(Activity activity)
        {
            this.activity = activity;
        }

        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
