using Android.App;
using Android.Content;
using FieldServiceMobile.Droid.Services;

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

        /// <summary>The start and impediment jobs' broadcasts start the upload of their kind.</summary>
        public override void OnReceive(Context context, Intent intent)
        {
            var result = intent.GetStringExtra(JobHelpers.FieldJobResultKey);
            if (result == "IniciarReceiver")
            {
                activity.StartService(new Intent(activity, typeof(TareaPendienteIniciarService)));
            }
            else if (result == "ImpedimentoReceiver")
            {
                activity.StartService(new Intent(activity, typeof(TareaPendienteImpedimentoService)));
            }
        }
    }
}
