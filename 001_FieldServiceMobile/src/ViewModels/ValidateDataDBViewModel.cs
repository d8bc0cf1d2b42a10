using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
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
    }
}
