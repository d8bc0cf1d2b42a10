using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// Reads the local database: whether a session is open, and whether started tasks, solutions
    /// or impediments wait for upload (the rows the three OffLine services send).
    /// </summary>
    public class ValidateDataDBViewModel
    {
        DataService dataService = new DataService();

        public Task<bool> EstadoSesionUsuario()
        {
            return Task.FromResult(dataService.Get<LoginCompanyUserModel>(false).Any(u => u.EstadoSesion));
        }

        public Task<bool> ValidateDataStartTask()
        {
            object[] parameters = new object[] { Constants.EnProceso, true };
            return Task.FromResult(dataService.Query<TareaPendiente>("SELECT Id FROM TareaPendiente WHERE Estado = ? AND EstadoIniciar = ?", parameters).Any());
        }

        public Task<bool> ValidateDataSolveTask()
        {
            return Task.FromResult(dataService.Get<TicketSolucionModel>(false).Any());
        }

        public Task<bool> ValidateDataImpedimentTask()
        {
            return Task.FromResult(dataService.Get<TareaPendiente>(true)
                .Any(p => p.EstadoImpedimento == true && p.Estado == Constants.Pendiente && p.Impedimento != null));
        }

        /// <summary>
        /// The signed-in technician's tickets whose impediment or solution waits for upload, as
        /// LoginViewModel counts them; App.CantidadRegistrosPendientesSincronizar follows.
        /// </summary>
        public List<TareaPendiente> TareasPorSincronizar()
        {
            var soluciones = dataService.Get<TicketSolucionModel>(false).Select(s => s.Id).ToList();
            var tareas = dataService.Get<TareaPendiente>(true).Where(a => a.UsuarioCierreId == App.UserIdSSO
                && ((a.EstadoImpedimento && a.Estado == Constants.Pendiente && a.Impedimento != null) || soluciones.Contains(a.Id))).ToList();
            App.CantidadRegistrosPendientesSincronizar = tareas.Count;
            return tareas;
        }

        /// <summary>
        /// The uploads' success messages carry the uploaded ids, comma-separated: that work stops
        /// waiting, so it is not sent again.
        /// </summary>
        public void Subidas(string message, string ids)
        {
            foreach (var id in (ids ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (message == "TicketSolucionModelSuccess")
                {
                    dataService.DeleteRecursive(dataService.FindWithChildren<TicketSolucionModel>(id, false) ?? new TicketSolucionModel { Id = id }, true);
                }
                var tarea = dataService.FindWithChildren<TareaPendiente>(id, false);
                if (tarea == null)
                {
                    continue;
                }
                if (message == "TareaPendienteIniciarSuccess") tarea.EstadoIniciar = false;
                else if (message == "TicketSolucionModelSuccess") tarea.EstadoResolver = false;
                else tarea.EstadoImpedimento = false;
                dataService.Update(tarea);
            }
            TareasPorSincronizar();
        }
    }
}
