/*
 * Uploads locally stored technical impediments for pending tasks when the server is reachable.
 * Matching TareaPendiente rows are read with children, copied into ListaImpedimentoTecnicoModel
 * entries and posted as one list. On success the task ids are joined with commas and broadcast on
 * the UI thread through MessagingCenter under ImpedimentoTecnicoModelSuccess.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;

using System.Linq;
using System.Threading;
using Plugin.Connectivity;

namespace FieldServiceMobile.Services.OffLine
{
    public class TareaPendienteImpedimentoOffLine
    {
        private ApiService apiService = new ApiService();
        private DataService dataService = new DataService();
        private MessagingCenterField messagingCenterField = new MessagingCenterField();
        /// <summary>
        /// Filled during a call and cleared only after a successful post; after a failed post its
        /// entries remain and the next call appends the currently matching rows to them.
        /// </summary>
        private List<ListaImpedimentoTecnicoModel> listaImpedimento = new List<ListaImpedimentoTecnicoModel>();
        /// <summary>
        /// Never reset, so ids from an earlier call stay at the front of the string sent by the
        /// next one.
        /// </summary>
        private string idTarea = "";

        public async Task ImpedimentoOffLine(CancellationToken token)
        {

            try
            {
                // Everything runs on a pool thread, and the token only prevents the work from
                // starting, since nothing inside checks it.
                await Task.Run(async () =>
                {
                    var response = await apiService.CheckConnection();

                    if (response.IsSuccess)
                    {
                        // Loading with children fills each task's Impedimento, which the null
                        // check and the copy below depend on.
                        var tareasImpedimento = dataService.Get<TareaPendiente>(true)
                            .Where(p => p.EstadoImpedimento == true && p.Estado == Constants.Pendiente && p.Impedimento != null).ToList();

                        foreach (var item in tareasImpedimento)
                        {
                            var tareaImpedimento = new ListaImpedimentoTecnicoModel
                            {
                                Id = item.Impedimento.IdTarea,
                                Evento = item.Impedimento.Evento,
                                Fecha = item.Impedimento.Fecha,
                                Repuestos = item.Impedimento.Repuestos,
                                Usuario = item.Impedimento.Usuario,
                            };

                            listaImpedimento.Add(tareaImpedimento);
                        }

                        if (listaImpedimento.Count > 0)
                        {
                            var TareaAActualizar = await apiService.PostListModel<ListaImpedimentoTecnicoModel>(
                                Constants.UrlFieldService,
                                "/api/v1/Ticket/SincronizarImpedimentos/",
                                "Bearer", App.Token,
                                listaImpedimento);

                            if (TareaAActualizar.IsSuccess)
                            {
                                
                                   
                                        foreach (var item1 in listaImpedimento)
                                        {
                                            // The server result is one value for the whole batch,
                                            // so either all ids are appended or none; for example,
                                            // ids 12 and 15 give "12,15".
                                            if (Convert.ToBoolean(TareaAActualizar.Result))
                                            {
                                                if (idTarea == "")
                                                {
                                                    idTarea =  item1.Id.ToString();
                                                }
                                                else
                                                {
                                                    idTarea = idTarea + ","+ item1.Id.ToString();
                                                }
                                            }
                                    }

                                        listaImpedimento.Clear();
                                
                                
                            }
                        }
                        // Sent whenever the connection check succeeded, even with no tasks or a
                        // failed post, in which case the string may be empty.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<string>(idTarea, "ImpedimentoTecnicoModelSuccess");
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
