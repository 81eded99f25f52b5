/*
 * Checks that push, opened and local notifications and QR scan results reach the page as
 * webWrapper.onEvent scripts. Most tests drive an in-process phone through PhoneTest and read the
 * scripts it collected. The launch case instead starts the phone program and reads its printed
 * output.
 */
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using WebWrapper.QrScanner;
using Xunit;

namespace WebWrapper.Tests
{
    public class NotificationTests : PhoneTest
    {
        /// <summary>
        /// This is the prefix of each notification event script; the rest is the payload JSON and
        /// the closing parenthesis.
        /// </summary>
        const string NotificationReceived = "webWrapper.onEvent(\"pushNotification.notificationReceived\", ";

        [Fact]
        public void PushTokenReachesThePage()
        {
            Start();
            Assert.Equal("true", Call("pushNotification.initialize"));
            // The token event carries the same JSON value that getLastPublishedToken returns,
            // quotes included.
            Assert.Contains($"webWrapper.onEvent(\"pushNotification.tokenReceived\", {Call("pushNotification.getLastPublishedToken")})", Phone.Scripts);
        }

        [Fact]
        public void PushedAndOpenedNotificationsReachThePageButEmptyOnesDoNot()
        {
            Start();
            Phone.Run("push {\"title\":\"Shift changed\",\"id\":\"7\"}");
            Phone.Run("open {\"id\":\"8\"}");
            // An empty payload produces no event, so only two scripts are expected.
            Phone.Run("push {}");

            // push marks the payload as not launching the app and open marks it as launching it;
            // the flag comes after the payload's own keys.
            Assert.Equal(
                new[] { "{\"title\":\"Shift changed\",\"id\":\"7\",\"AppWasLaunchedFromNotification\":false})", "{\"id\":\"8\",\"AppWasLaunchedFromNotification\":true})" },
                Phone.Scripts.Where(script => script.StartsWith(NotificationReceived)).Select(script => script.Substring(NotificationReceived.Length)));
        }

        /// <summary>
        /// A launch is a new process, so this runs the phone program itself.
        /// </summary>
        [Fact]
        public void NotificationThatLaunchedTheAppReachesThePageOnce()
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(typeof(Phone.Phone).Assembly.Location);
            // Arguments after the assembly path become launch commands, which run before
            // App.SendStart.
            start.ArgumentList.Add("open {\"id\":\"9\"}");
            using Process phone = Process.Start(start);
            phone.StandardInput.WriteLine("app.restartApp");
            // Closing standard input ends the program's read loop, so ReadToEnd returns once the
            // process has finished.
            phone.StandardInput.Close();
            string output = phone.StandardOutput.ReadToEnd();
            phone.WaitForExit();

            Assert.Contains("webWrapper.onResult(\"app.restartApp\", null)", output);
            // Even after restartApp, the launch notification reaches the page only once.
            Assert.Single(Regex.Matches(output, Regex.Escape(NotificationReceived)));
            Assert.Contains(NotificationReceived + "{\"id\":\"9\",\"AppWasLaunchedFromNotification\":true})", output);
        }

        [Fact]
        public void TappedLocalNotificationOpensItsAddress()
        {
            Start();
            Call("geofence.addGeofence [59.91,10.75,100,\"Gate\"]");
            Call("geofence.setNotificationUrl [\"https://app.webapp.example/checkin\"]");
            Phone.Run("enter Gate");
            // wait pumps the loop for 1.5 seconds so that the local notification is shown before
            // tap, which needs a shown notification.
            Phone.Run("wait 1.5");
            Phone.Run("tap");
            Assert.Equal("navigated: https://app.webapp.example/checkin", LastNavigation);

            Phone.Run("link https://b.example/shifts/7");
            // A relative notification address is resolved against the current page's host, which
            // the link moved to b.example.
            Call("geofence.setNotificationUrl [\"/gate\"]");
            Phone.Run("enter Gate");
            Phone.Run("wait 1.5");
            Phone.Run("tap");
            Assert.Equal("navigated: https://b.example/gate", LastNavigation);
            Call("geofence.removeGeofences");
        }

        [Fact]
        public void QrScannerAsksForTheCameraAndReportsTheCodeSeen()
        {
            Start();
            Assert.Equal("false", Call("qrScanner.isCameraAccessGranted"));
            // deny makes the next permission request answer denied, and the request after it is
            // granted.
            Phone.Run("deny");
            Assert.Equal("false", Call("qrScanner.requestCameraAccess"));
            Assert.Equal("true", Call("qrScanner.requestCameraAccess"));
            Assert.Equal("true", Call("qrScanner.isCameraAccessGranted"));

            Assert.Equal("true", Call("qrScanner.startQrCodeScanner"));
            // Starting the scanner pushes one CustomScanPage as a modal.
            Assert.IsType<CustomScanPage>(Assert.Single(Phone.App.MainPage.Navigation.ModalStack));
            // scan encodes HELLO-42 as a QR image and gives it to the scanner view on that modal;
            // the page gets the text and the modal closes.
            Phone.Run("scan HELLO-42");
            Assert.Contains("webWrapper.onEvent(\"qrScanner.qrResultRecieved\", \"HELLO-42\")", Phone.Scripts);
            Assert.Empty(Phone.App.MainPage.Navigation.ModalStack);

            Call("qrScanner.startQrCodeScanner");
            // Back on the open scanner closes it without a result, so the result event count stays
            // at one.
            Phone.Run("back");
            Assert.Empty(Phone.App.MainPage.Navigation.ModalStack);
            Assert.Equal(1, Count("webWrapper.onEvent(\"qrScanner.qrResultRecieved\""));
        }
    }
}
