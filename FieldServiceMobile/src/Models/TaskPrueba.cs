/*
 * Sends each locally stored ticket solution to the server on a background thread, then reports
 * which ones were accepted through MessagingCenter.
 */
namespace FieldServiceMobile.Models
{
    using FieldServiceMobile.Services;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class TaskPrueba
    {
        private ApiService apiService = new ApiService();
        private DataService dataService = new DataService();
        private string idTarea = "";

        /// <summary>
        /// The token only goes to Task.Run, so it can stop the work before it starts; the loop
        /// itself does not check it.
        /// </summary>
        public async Task RunCounter(CancellationToken token)
        {
            await Task.Run(async () =>
            {
                // Read with children, so each solution goes out with its images, causes, symptoms
                // and parts.
                List<TicketSolucionModel> consultaAPI = dataService.Get<TicketSolucionModel>(true);
                foreach (var item in consultaAPI)
                {
                    var response = await apiService.Put<TicketSolucionModel>(Constants.UrlFieldService, "/api/v1/Ticket/ResolverTicketMobile/" + item.Id, "Bearer", App.Token, item);
                    // Failed sends are skipped, and nothing is deleted locally here.
                    if (response.IsSuccess)
                    {
                        // Builds a comma-separated list; for example, accepted ids A then B give
                        // "A,B". The field is not cleared, so a second call on the same instance
                        // appends to it.
                        if(idTarea == "")
                        {
                            idTarea = item.Id.ToString();
                        }
                        else
                            idTarea = idTarea +","+item.Id.ToString();
                    }
                }
                // The message is sent on the UI thread, with the id list as sender and the key
                // "TicketSolucionModelSuccess".
                Device.BeginInvokeOnMainThread(() =>
                {
                    Xamarin.Forms.MessagingCenter.Send<string>(idTarea, "TicketSolucionModelSuccess");
                });
            }, token);
        }
    }
}
