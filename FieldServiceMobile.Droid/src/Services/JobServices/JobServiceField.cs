/*
 * When the scheduler runs this job service, it sends an app broadcast whose action is
 * FieldJobActionKey and whose result extra is "ResolverReceiver", then marks the job finished. The
 * work runs on a thread-pool task so that OnStartJob can return true. That return tells the
 * scheduler the job is still in progress until JobFinished is called.
 */
using System;
using System.Threading.Tasks;
using Android.App.Job;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Xamarin.Forms;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;

namespace FieldServiceMobile.Droid.Services.JobServices
{
    [Service(Name = "com.fieldservice.JobServiceField", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class JobServiceField : JobService
    {
        #region atributos
        JobParameters parameters;
        GetDataTask getDataDB;

        ApiService apiService = new ApiService();
        DataService dataService = new DataService();
        #endregion
        public JobServiceField() { }

        public override bool OnStartJob(JobParameters @params)
        {
            // Kept in a field because JobFinished needs these same parameters after OnStartJob has
            // returned, including from GetDataTask.
            parameters = @params;
            Task.Run(() =>
            {
                var broadcastIntent = new Intent(JobHelpers.FieldJobActionKey);
                broadcastIntent.PutExtra(JobHelpers.FieldJobResultKey, "ResolverReceiver");

                BaseContext.SendBroadcast(broadcastIntent);
                // false tells the scheduler the job is complete and should not be rescheduled.
                JobFinished(parameters, false);
            });
                return true;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            // Returning false asks the scheduler not to reschedule the job if it is stopped before
            // finishing.
            return false;
        }
        private void BroadcastResults(TicketSolucionModel result)
        {
        }

        private class GetDataTask : AsyncTask<long, Java.Lang.Void, TicketSolucionModel>
        {
            private readonly JobServiceField jobServiceField;
            private TicketSolucionModel ticketSolucionModel;
            public GetDataTask(JobServiceField jobServiceField)
            {
                this.jobServiceField = jobServiceField;
            }
            private TicketSolucionModel consultarData()
            {

                TicketSolucionModel result = new TicketSolucionModel();

                return result;
            }

            protected override TicketSolucionModel RunInBackground(params long[] @params)
            {

                var parameters = @params[0];

                var result = consultarData();

                return result;
            }

            protected override void OnPostExecute(TicketSolucionModel result)
            {
                
                try {
                    base.OnPostExecute(result);

                    // Reaches the outer service through the stored reference and reuses its saved
                    // parameters to end the job.
                    jobServiceField.JobFinished(jobServiceField.parameters, false);
                }
                catch (Exception ex) {
                }
            }
        }

    }
}
