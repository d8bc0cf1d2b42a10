using System;
using FieldServiceMobile.Views;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherActivityStartsTheAppOnTheLoginPage()
        {
            AppHost.Start();

            Assert.True(AppHost.WaitFor(() => AppHost.Output.Contains("[page] LoginPage"), TimeSpan.FromSeconds(20)), AppHost.Output);
            Assert.Contains("[activity] SplashScreen", AppHost.Output);
            Assert.IsType<LoginPage>(AppHost.CurrentPage);
        }
    }
}
