/*
 * On each start, this background service checks the local database for three kinds of pending
 * offline work. It announces the first kind found through Xamarin.Forms MessagingCenter, so that
 * shared code subscribed to that message can upload the work. The check runs on a thread-pool task
 * tied to a cancellation source, and OnDestroy cancels it. The service returns Sticky and cannot
 * be bound.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FieldServiceMobile.ViewModels;

using FieldServiceMobile.Services;
using FieldServiceMobile.Models;
using Android.Util;
using Xamarin.Forms;
using System.Threading;

namespace FieldServiceMobile.Droid.Services
{
    [Service(Enabled = true, Exported = false)]
    [IntentFilter(new [] { "com.fieldservice.jobconexion" })]
    public class JobConexionAPI : Service
    {
        ApiService apiService = new ApiService();

        private CancellationTokenSource tokenCancel;
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {


            // Each start creates a new source that replaces the previous one, so OnDestroy cancels
            // only the token of the latest start.
            tokenCancel = new CancellationTokenSource();
            Task.Run(async () => {

                try
                {
                    /*Se valida si hay datos para subir al server*/
                    var validateDataDB = new ValidateDataDBViewModel();
                    // Each .Result blocks this background task until that query finishes, so the
                    // three checks run one after another.
                    var resultStartTask = validateDataDB.ValidateDataStartTask().Result;
                    var resultSolveTask = validateDataDB.ValidateDataSolveTask().Result;
                    var resultImpedimentTask = validateDataDB.ValidateDataImpedimentTask().Result;

                    // Only one message is sent per start, in priority order start, solve,
                    // impediment. For example, with both pending starts and pending solutions,
                    // only TareaPendienteIniciar is sent, and this start does not announce the
                    // solutions.
                    if (resultStartTask) { MessagingCenter.Send(new TareaPendiente(), "TareaPendienteIniciar"); }
                    else if (resultSolveTask) { MessagingCenter.Send(new TicketSolucionModel(), "TicketSolucionModel"); }
                    else if (resultImpedimentTask) { MessagingCenter.Send(new TareaPendiente(), "TareaPendienteImpedimento"); }
                }
                catch (Android.Content.OperationApplicationException e) { }
                catch (Exception ex) { }
            }, tokenCancel.Token);

            return StartCommandResult.Sticky;
        }
        public override void OnDestroy()
        {
            if (tokenCancel != null)
            {
                tokenCancel.Token.ThrowIfCancellationRequested();
                tokenCancel.Cancel();
            }
            base.OnDestroy();
        }



    }
}
