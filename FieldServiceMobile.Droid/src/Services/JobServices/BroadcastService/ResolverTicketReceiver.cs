using Android.App;
using Android.Content;
using FieldServiceMobile.Droid.Services;

namespace FieldServiceMobile.Droid.Services.JobServices.BroadcastService
{
    /// <summary>
    /// Registered by MainActivity for the job broadcasts.
    /// </summary>
    public class ResolverTicketReceiver : BroadcastReceiver
    {
        private readonly Activity activity;

        public ResolverTicketReceiver(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>JobServiceField's broadcast starts the upload of the stored solutions.</summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.GetStringExtra(JobHelpers.FieldJobResultKey) == "ResolverReceiver")
            {
                activity.StartService(new Intent(activity, typeof(TicketSolucionService)));
            }
        }
    }
}
