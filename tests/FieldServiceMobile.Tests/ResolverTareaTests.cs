/*
 * Resolves ticket tk-1003 from the pending list, online and offline. OpenAndFill writes a small
 * photo to a temporary file, passes its path through FIELDSERVICE_PHOTO, opens the resolve page
 * from the ticket card, and fills in the solution, a symptom, a cause, one spare part and a photo.
 * The online test then reads the closed ticket and its solution children from the server. The
 * offline test reads the locally stored solution and checks that the server still has the ticket
 * in progress. Both tests start from TareaPendienteTests.FreshStart and sign in as the technician.
 */
using System;
using System.IO;
using System.Linq;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class ResolverTareaTests
    {
        /// <summary>
        /// Both tests compare against exactly these bytes, through the uploaded Base64 and through
        /// the stored FileBson.
        /// </summary>
        static readonly byte[] Foto = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5 };

        /// <summary>The resolve page of the ticket, opened from its card and filled in with one of each.</summary>
        static ResolverTareaViewModel OpenAndFill(TareaPendienteViewModel tickets, string id)
        {
            // A new Guid in each name keeps repeated runs from writing to the same file.
            var file = Path.Combine(Path.GetTempPath(), "fsm-foto-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(file, Foto);
            Environment.SetEnvironmentVariable("FIELDSERVICE_PHOTO", file);
            AppHost.OnMain(() => tickets.SolveTaskCommand.Execute(tickets.Items.Single(t => t.Id == id)));
            // The wait also requires the causes to be loaded, because CausasSelect is picked from
            // that list below.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is ResolverTareaPage page
                && ((ResolverTareaViewModel)page.BindingContext).Causas?.Count > 0, TimeSpan.FromSeconds(10)), AppHost.Output);
            var vm = (ResolverTareaViewModel)AppHost.CurrentPage.BindingContext;
            AppHost.OnMain(() =>
            {
                vm.Solucion = "Se cambió el empaque";
                vm.SintomasSelect = vm.Sintomas.Single(s => s.Descripcion == "Ruido anormal");
                vm.CausasSelect = vm.Causas.Single(c => c.Descripcion == "Fuga de combustible");
                // The server assertions expect quantity 2 and code R-100, so the first listed
                // spare part must be R-100.
                vm.Repuestos[0].isCheked = true;
                vm.Repuestos[0].Cantidad = 2;
                vm.OptionsPhoto = "Tomar fotos";
                vm.TakePhotoCommand.Execute("Foto1");
            });
            // The photo command does not finish at once; ImageSourceOne being set shows that Foto1
            // was taken.
            Assert.True(AppHost.WaitFor(() => vm.ImageSourceOne != null, TimeSpan.FromSeconds(10)));
            return vm;
        }

        [Fact]
        public void AResolvedTicketReachesTheServerWithItsChildrenAndLeavesTheList()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var tickets = TareaPendienteTests.Open<TareaPendienteViewModel>("TareasPendientes");
            var vm = OpenAndFill(tickets, "tk-1003");
            Assert.Equal(2, vm.Manguera.Count);

            // With an empty solution, the close command stops with an alert and the page stays
            // open.
            vm.Solucion = "";
            var mark = AppHost.Output.Length;
            AppHost.OnMain(() => vm.CloseTaskCommand.Execute(null));
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Alerta: Digite la solución"), AppHost.Output);

            vm.Solucion = "Se cambió el empaque";
            AppHost.OnMain(() => vm.CloseTaskCommand.Execute(null));
            // Success shows as the return to the list page with tk-1003 gone from its items.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendientePage && tickets.Items.All(t => t.Id != "tk-1003"), TimeSpan.FromSeconds(10)), AppHost.Output);
            // The ticket is read back through the router's list for usr-enr-1.
            var ticket = TareaPendienteTests.Api("/api/v1/Ticket/GetByEnrrutador/usr-enr-1").Single(t => (string)t["Id"] == "tk-1003");
            Assert.Equal(Constants.Cerrado, (string)ticket["Estado"]);
            var solucion = ticket["Solucion"];
            Assert.Equal("Se cambió el empaque", (string)solucion["DescripcionSolucion"]);
            Assert.Equal("usr-tec-1", (string)solucion["UsuarioCierreId"]);
            Assert.Equal(Convert.ToBase64String(Foto), (string)solucion["Soportes"].Single()["Base64"]);
            Assert.Equal("Fuga de combustible", (string)solucion["Causas"].Single()["Descripcion"]);
            Assert.Equal("Ruido anormal", (string)solucion["sintomas"].Single()["Descripcion"]);
            Assert.Equal(2, (int)solucion["RepuestosUtilizados"].Single()["Cantidad"]);
            Assert.Equal("R-100", (string)solucion["RepuestosUtilizados"].Single()["Repuesto"]["Codigo"]);
        }

        [Fact]
        public void AResolutionWithoutConnectionIsStoredWithItsChildren()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var tickets = TareaPendienteTests.Open<TareaPendienteViewModel>("TareasPendientes");
            var vm = OpenAndFill(tickets, "tk-1003");
            // The connection is cut only after filling, so the catalogs and the photo were loaded
            // online and only the close runs offline.
            AppHost.Offline();
            try
            {
                AppHost.OnMain(() => vm.CloseTaskCommand.Execute(null));
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendientePage && tickets.Items.All(t => t.Id != "tk-1003"), TimeSpan.FromSeconds(10)), AppHost.Output);
            }
            finally
            {
                AppHost.Online();
            }
            // As TicketSolutionOffLine reads it; the spare part under its inventory row is one level further.
            var solucion = new DataService().Get<TicketSolucionModel>(true).Single(s => s.Id == "tk-1003");
            Assert.Equal("Se cambió el empaque", solucion.DescripcionSolucion);
            // FileBson keeps the raw bytes and Base64 their encoded form, and both must match
            // Foto.
            Assert.Equal(Foto, solucion.Soportes.Single().FileBson);
            Assert.Equal(Convert.ToBase64String(Foto), solucion.Soportes.Single().Base64);
            Assert.Contains(solucion.Causas, c => c.Descripcion == "Fuga de combustible");
            Assert.Contains(solucion.sintomas, c => c.Descripcion == "Ruido anormal");
            Assert.Equal(2, solucion.RepuestosUtilizados.Single().Cantidad);
            Assert.Equal("R-100", new DataService().FindWithChildren<TicketSolucionModel>("tk-1003", true).RepuestosUtilizados.Single().Repuesto.Codigo);
            // Locally the ticket is marked EstadoResolver, while the server still has EnProceso
            // because nothing was uploaded.
            Assert.True(new DataService().FindWithChildren<TareaPendiente>("tk-1003", false).EstadoResolver);
            Assert.Equal(Constants.EnProceso, (string)TareaPendienteTests.Api("/api/v1/Ticket/GetByTecnico/usr-tec-1").Single(t => (string)t["Id"] == "tk-1003")["Estado"]);
        }
    }
}
