/*
 * Checks that a language picked from the main-menu popup changes the popup's label and closes its
 * list, and that it is still chosen when the same host object plays a second session.
 */
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void LanguageChosenInThePopupIsKeptByANewHost()
        {
            using var host = new HostRun();
            string first = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "click LanguagePopup", "show", "click French", "show");
            string second = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "show");

            Assert.Contains("LanguagePopup/Label: \"English\"", HostRun.Screen(first, 0));
            Assert.Contains("LanguagePopup/List/French: \"French\"", HostRun.Screen(first, 0));
            // After the choice the label reads French and the list is no longer shown.
            Assert.Contains("LanguagePopup/Label: \"French\"", HostRun.Screen(first, 1));
            Assert.DoesNotContain("List/English", HostRun.Screen(first, 1));
            Assert.Contains("LanguagePopup/Label: \"French\"", second);
        }
    }
}
