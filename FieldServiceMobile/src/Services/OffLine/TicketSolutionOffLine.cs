/*
 * When the server is reachable, uploads every locally stored TicketSolucionModel, loaded with
 * children, to the Ticket/ResolverTicketMobile endpoint by PUT. Ids whose call succeeds with a
 * result converting to true are joined with commas and broadcast on the UI thread under
 * TicketSolucionModelSuccess. Rows are not filtered or removed here, and any exception,
 * cancellation included, is swallowed.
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
    public class TicketSolutionOffLine
    {
        private ApiService apiService = new ApiService();
        private DataService dataService = new DataService();
        private MessagingCenterField messagingCenterField = new MessagingCenterField();
        /// <summary>
        /// Kept on the instance and never cleared, so a reused object sends earlier ids again.
        /// </summary>
        private string idTarea = "";

        public async Task TicketOffLine(CancellationToken token)
        {

            try
            {
                await Task.Run(async () =>
                {
                    var response = await apiService.CheckConnection();

                    if (response.IsSuccess)
                    {
                        // All rows are read with no filter, so a row is included in every run's
                        // upload for as long as it is stored.
                        var solutions = dataService.Get<TicketSolucionModel>(true);

                        foreach (var item in solutions)
                        {
                            // The whole model goes as the body, including the children loaded
                            // above, and item.Id also forms the URL.
                            var TareaAActualizar = await apiService.Put<TicketSolucionModel>(
                                Constants.UrlFieldService,
                                "/api/v1/Ticket/ResolverTicketMobile/" + item.Id,
                                "Bearer", App.Token,
                                item);

                            if (TareaAActualizar.IsSuccess)
                            {
                                if (Convert.ToBoolean(TareaAActualizar.Result))
                                {
                                    if (idTarea == "")
                                    {
                                        idTarea = item.Id.ToString();
                                    }
                                    else
                                    {
                                        idTarea = idTarea + ","+item.Id.ToString();
                                    }
                                }
                            }
                        }


                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<string>(idTarea, "TicketSolucionModelSuccess");
                        });

                    }

                }, token);


            }
            catch (OperationCanceledException ex)
            {

            }
            catch (Exception ex)
            {

            }


        }
    }
}
