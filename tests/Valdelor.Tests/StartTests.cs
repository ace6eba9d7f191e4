/*
 * Checks that a first start runs through splash and tutorial, and that a second run on the same
 * data directory skips the tutorial and goes to the delivery zone page.
 */
using Xunit;

namespace Valdelor.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTutorialAndSecondStartAsksForTheDeliveryZone()
        {
            string dataDir;
            using (var app = new AppRun())
            {
                Assert.Contains("SplashScreenPage", app.Screen);
                app.WaitFor("TutorialPage");
                dataDir = app.DataDir;
                // Selecting position 6 reaches the tutorial's last page, the one that shows
                // StartButton.
                Assert.Contains("Button StartButton", app.Do("select #1 6"));
                app.Do("tap StartButton");
            }
            using (var app = new AppRun(dataDir))
            {
                Assert.Contains("PreDeliveryZonePage", app.WaitFor("PreDeliveryZonePage"));
            }
        }
    }
}
