/*
 * Lists the signed-in technician's upcoming tickets straight from the API. It reuses the base
 * list's display, state styling and commands, but it never reads or writes the local database.
 * Passing false to the base constructor leaves GetInstance on the open-tickets list. The base
 * constructor queues LoadTareas, so this override runs then and on each refresh, and Mostrar gets
 * an empty list when the connection check or the request fails.
 */
using FieldServiceMobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The signed-in technician's upcoming tickets, read from the API; without a connection the
    /// empty panel shows.
    /// </summary>
    public class TareaPendienteAfterViewModel : TareaPendienteViewModel
    {
        #region Constructor
        public TareaPendienteAfterViewModel() : base(false)
        {
        }
        #endregion

        #region Method
        protected override async Task LoadTareas()
        {
            IsBusy = true;
            var tareas = new List<TareaPendiente>();
            var conexion = await apiService.CheckConnection();
            if (conexion.IsSuccess)
            {
                var response = await apiService.GetList<TareaPendiente>(Constants.UrlFieldService, "/api/v1/Ticket/GetSiguientesByTecnico/" + App.UserIdSSO, "Bearer", App.Token);
                if (response.IsSuccess)
                {
                    tareas = (List<TareaPendiente>)response.Result;
                }
            }
            Mostrar(tareas);
        }
        #endregion
    }
}
