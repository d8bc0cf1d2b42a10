/*
 * Runs the offline impediment upload from TareaPendienteImpedimentoOffLine on a thread-pool task,
 * blocking that task until the upload ends. The token from this start is passed into the upload,
 * and OnDestroy cancels it. The Sticky return asks Android to recreate the service after it is
 * killed, and the recreated service runs the upload again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FieldServiceMobile.Services.OffLine;

namespace FieldServiceMobile.Droid.Services
{
    [Service]
    public class TareaPendienteImpedimentoService : Service
    {
        private CancellationTokenSource tokenCancel;
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {

            tokenCancel = new CancellationTokenSource();
            Task.Run(() => {
                try
                {
                  // .Wait() wraps any failure in AggregateException, which the general catch then
                  // takes.
                  new TareaPendienteImpedimentoOffLine().ImpedimentoOffLine(tokenCancel.Token).Wait();
                }
                catch (OperationApplicationException e) { }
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
