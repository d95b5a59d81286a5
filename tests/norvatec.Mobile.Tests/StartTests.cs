/*
 * Checks that launching shows the main page with Hunza Valley as the first of two carousel items.
 */
using Xunit;

namespace norvatec.Mobile.Tests
{
    public class StartTests : PhoneTest
    {
        public StartTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void LauncherOpensTheMainScreenAtTheUpcomingTab()
        {
            var screen = WaitFor("Hunza Valley");

            Assert.Contains("== page: MainPage", screen);
            Assert.Contains("carousel: 1/2", screen);
        }
    }
}
