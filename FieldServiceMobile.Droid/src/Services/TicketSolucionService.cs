/*
 * Runs the offline ticket-solution upload from TicketSolutionOffLine on a thread-pool task that
 * blocks until the upload completes. The cancellation token from this start goes into the upload,
 * and OnDestroy cancels it. Returning Sticky makes Android recreate the service after it is
 * killed, which starts the upload once more.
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
    public class TicketSolucionService : Service
    {
        private CancellationTokenSource tokenCancel;
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            tokenCancel = new CancellationTokenSource();

            Task.Run(() =>
            {
                try
                {
                    // Any failure inside the upload comes out of .Wait() as AggregateException and
                    // ends in the general catch.
                    new TicketSolutionOffLine().TicketOffLine(tokenCancel.Token).Wait();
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
