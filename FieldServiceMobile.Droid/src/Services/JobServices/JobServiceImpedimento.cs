/*
 * A scheduled job that does no work itself. It broadcasts the shared field-job action with
 * "ImpedimentoReceiver" as its result extra and ends at once, leaving the upload to the receiver
 * of that action.
 */
using Android.App;
using Android.App.Job;
using Android.Content;

namespace FieldServiceMobile.Droid.Services.JobServices
{
    /// <summary>
    /// BIND_JOB_SERVICE means only the system's job scheduler can bind to this service.
    /// </summary>
    [Service(Name = "com.fieldservice.JobServiceImpedimento", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class JobServiceImpedimento : JobService
    {
        /// <summary>Broadcasts for its upload, as JobServiceField does; the receiver starts the service.</summary>
        public override bool OnStartJob(JobParameters @params)
        {
            var broadcastIntent = new Intent(JobHelpers.FieldJobActionKey);
            broadcastIntent.PutExtra(JobHelpers.FieldJobResultKey, "ImpedimentoReceiver");
            BaseContext.SendBroadcast(broadcastIntent);
            // Reports the job finished without asking for a reschedule. Returning false tells the
            // system nothing is still running.
            JobFinished(@params, false);
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            // False means a stopped job is not rescheduled.
            return false;
        }
    }
}
