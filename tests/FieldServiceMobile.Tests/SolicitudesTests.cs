using System;
using System.Linq;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class SolicitudesTests
    {
        /// <summary>Opens the page of a menu key and waits for its view model to be done loading.</summary>
        internal static T Open<T>(string key, Func<T, bool> loaded) where T : class
        {
            AppHost.OnMain(() => new NavigationService().NavigateOnPage(key));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.BindingContext is T vm && loaded(vm), TimeSpan.FromSeconds(20)), AppHost.Output);
            return (T)AppHost.CurrentPage.BindingContext;
        }

        [Fact]
        public void RouterSeesTheTicketsRoutedToThemAndOneWithNoneTheEmptyPanel()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline("enrrutador@andinos.com", "Enrruta#2026", "1001");
            var vm = Open<TareaPendienteEnrrutadorViewModel>("TareasPendientesByEnrrutador", v => v.Items != null && !v.IsBusy);
            Assert.Equal(new[] { "tk-1001", "tk-1002", "tk-1003", "tk-1004" }, vm.Items.Select(t => t.Id));
            Assert.Equal("Estación Centro", vm.Items.First().Sede.NombreSede);
            Assert.True(vm.IsVisibleList && !vm.IsVisibleNotTask);

            var before = vm.Items;
            AppHost.OnMain(() => vm.RefreshListCommand.Execute(null));
            Assert.True(AppHost.WaitFor(() => vm.Items != before && !vm.IsBusy, TimeSpan.FromSeconds(10)));
            Assert.Equal(4, vm.Items.Count);

            LoginTests.LogInOnline("admin@andinos.com", "Admin#2026", "1001");
            vm = Open<TareaPendienteEnrrutadorViewModel>("TareasPendientesByEnrrutador", v => v.Items != null && !v.IsBusy);
            Assert.Empty(vm.Items);
            Assert.True(vm.IsVisibleNotTask && !vm.IsVisibleList);
        }
    }
}
