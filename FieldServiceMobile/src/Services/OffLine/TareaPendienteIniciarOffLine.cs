/*
 * Reports tasks started offline to the server when a connection is available. It queries local
 * TareaPendiente rows in state Constants.EnProceso with EstadoIniciar true and sends a PUT to
 * Ticket/Iniciar for each one. The ids whose call returns a result converting to true are joined
 * into a comma-separated string, which is broadcast on the UI thread under
 * TareaPendienteIniciarSuccess. Any exception is swallowed, and then no message is sent.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;
using System;

using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;

using System.Threading;
using Plugin.Connectivity;

namespace FieldServiceMobile.Services.OffLine
{
    public class TareaPendienteIniciarOffLine
    {
        private ApiService apiService = new ApiService();
        private DataService dataService = new DataService();
        private MessagingCenterField messagingCenterField = new MessagingCenterField();
        /// <summary>
        /// Not reset between calls, so one instance keeps appending ids across runs.
        /// </summary>
        private string idTarea = "";

        public async Task TareaPendienteIniciar(CancellationToken token)
        {

            try
            {
                // A cancelled token stops the work before it starts and between uploads.
                await Task.Run(async () =>
                {
                    var response = await apiService.CheckConnection();

                    if (response.IsSuccess)
                    {
                        object[] parameters = new object[] { Constants.EnProceso, true };
                        // Only Id and Estado are selected, so the other properties of the returned
                        // objects keep their defaults; only Id is used below.
                        var tareasPendientes = dataService.Query<TareaPendiente>("SELECT Id, Estado FROM TareaPendiente WHERE Estado = ? AND EstadoIniciar = ?", parameters);

                        foreach (var item in tareasPendientes)
                        {
                            token.ThrowIfCancellationRequested();
                            // The request body carries only the new Estado, and the task is
                            // identified by the Id in the URL.
                            var tareaPendiente = new TareaPendiente
                            {
                                Estado = Constants.EnProceso
                            };
                            var TareaAActualizar = await apiService.Put<TareaPendiente>(
                                Constants.UrlFieldService,
                                "/api/v1/Ticket/Iniciar/" + item.Id,
                                "Bearer", App.Token,
                                tareaPendiente);

                            if (TareaAActualizar.IsSuccess)
                            {
                                // Each task is judged on its own result; for example, ids 4, 5 and
                                // 6 with 5 failing give "4,6".
                                if (Convert.ToBoolean(TareaAActualizar.Result))
                                {
                                    if (idTarea == "")
                                    {
                                        idTarea =  item.Id.ToString();
                                    }
                                    else
                                    {
                                        idTarea = idTarea + "," +  item.Id.ToString();
                                    }
                                }


                            }
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<string>(idTarea, "TareaPendienteIniciarSuccess");
                        });

                    }

                }, token);


            }
            catch (Exception ex)
            {

            }


        }
    }
}
