using System;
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
            Assert.StartsWith("[activity] SplashScreen\n[activity] MainActivity\n[page] LoginPage\n", AppHost.Output.Replace("\r\n", "\n"));
        }
    }
}
