/*
 * Checks how the app starts on a fresh phone: which address it loads, the main page it shows, the
 * stored installation id and Url preference, foreground tracking and the back button. Preferences
 * outlive each Start, so the tests first remove or set Url wherever the address matters.
 */
using System.Linq;
using WebWrapper.Effects;
using WebWrapper.StatusBarCustomization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace WebWrapper.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartOpensTheConfiguredAddressAndRemovesTheSplash()
        {
            Preferences.Remove("Url");
            Start();
            // The id is read after the first start, so the second start must keep the same value.
            string installationId = Preferences.Get("installationId", "");

            Assert.Contains("navigated: https://app.webapp.example/", Output.ToString());
            var main = (MainPage)Phone.App.MainPage;
            // After the start, the main page's grid holds only the web view.
            Assert.IsType<HybridWebView.HybridWebView>(Assert.Single(((Grid)main.Content).Children));
            Assert.Equal(StatusBarStyle.Default, StatusBar.GetStatusBarStyle(main));
            Assert.True(Application.Current.Resources.TryGetValue("StatusBarStyle", out object style));
            Assert.Equal(StatusBarStyle.Default, style);
            // A newly built MainPage that has not been started has a first child marked SafeArea
            // top.
            Assert.True(SafeArea.GetTop(((Grid)new MainPage().Content).Children.First()));

            Start();
            Assert.NotEqual("", installationId);
            Assert.Equal(installationId, Preferences.Get("installationId", ""));
        }

        [Fact]
        public void StoredUrlWinsUnlessItIsNotAbsolute()
        {
            Preferences.Set("Url", "https://stored.example/home");
            Start();
            Assert.Contains("navigated: https://stored.example/home", Output.ToString());

            // An address that is not absolute is ignored, and the configured one loads.
            Preferences.Set("Url", "not an address");
            Start();
            Assert.Contains("navigated: https://app.webapp.example/", Output.ToString());
        }

        [Fact]
        public void LinkNavigatesAndIsRememberedUnlessItLaunchedTheApp()
        {
            Start();
            Phone.Run("link https://app.webapp.example/shifts/7");
            Assert.Equal("navigated: https://app.webapp.example/shifts/7", LastNavigation);
            // The link address is stored as the Url preference.
            Assert.Equal("https://app.webapp.example/shifts/7", Preferences.Get("Url", null));

            // A link given as a launch command loads instead of the stored shifts/7 address, which
            // never shows up.
            Start("link https://app.webapp.example/shifts/8");
            Assert.Contains("navigated: https://app.webapp.example/shifts/8", Output.ToString());
            Assert.DoesNotContain("shifts/7", Output.ToString());
        }

        [Fact]
        public void SleepAndResumeTrackTheForeground()
        {
            Start();
            Phone.Run("sleep");
            Assert.False(App.IsInForeground);
            Phone.Run("resume");
            Assert.True(App.IsInForeground);
        }

        [Fact]
        public void BackGoesBackInTheWebViewElseToThePlatform()
        {
            Preferences.Remove("Url");
            Start();
            // With a single page in the history the web view cannot go back, so the press is left
            // to the platform.
            Phone.Run("back");
            Assert.EndsWith("back: left to the platform", Output.ToString().Trim());

            // After the link the history holds two pages, and back returns to the first.
            Phone.Run("link https://app.webapp.example/shifts/7");
            Phone.Run("back");
            Assert.Equal("navigated: https://app.webapp.example/", LastNavigation);
        }
    }
}
