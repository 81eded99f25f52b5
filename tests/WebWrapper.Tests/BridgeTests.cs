/*
 * Drives the app's native bridge the way the page's script does, through PhoneTest on a fresh
 * phone for each test. Each Call runs one command, waits for the matching onResult or onError
 * script and returns its value as raw JSON, so strings keep their quotes. The tests check that the
 * five integrations register on each page load. They run app, calendar and geofence calls, and
 * they check that bad calls get error answers while the app keeps working.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WebWrapper.Tests
{
    public class BridgeTests : PhoneTest
    {
        [Fact]
        public void EveryPageLoadRegistersTheFiveIntegrations()
        {
            Start();
            // Start loads the configured address and the link loads a second page, so each
            // registration script is expected exactly twice.
            Phone.Run("link https://app.webapp.example/shifts/7");

            foreach (string integration in new[] { "app", "calendar", "geofence", "pushNotification", "qrScanner" })
            {
                Assert.Equal(2, Count($"webWrapper.register(\"{integration}\", ["));
            }
            // The calendar registration lists its method names in this order, starting with these
            // three.
            Assert.Contains(Phone.Scripts, script => script.StartsWith("webWrapper.register(\"calendar\", [\"isAccessGranted\",\"requestAccess\",\"listCalendars\","));
        }

        [Fact]
        public void AppVersionAddressDownloadAndStorage()
        {
            Start();
            // The result is the version as a JSON string, hence the added quotes.
            Assert.Equal($"\"{Build.InformationalVersion}\"", Call("app.version"));

            Call("app.setAppUrl [\"https://b.example/\"]");
            Call("app.restartApp");
            // After restartApp the page loads the address just set, and after resetAppUrl a
            // restart brings back the configured one.
            Assert.Equal("navigated: https://b.example/", LastNavigation);
            Call("app.resetAppUrl");
            Call("app.restartApp");
            Assert.Equal("navigated: https://app.webapp.example/", LastNavigation);
            // A relative address is taken without a crash, but the restart still lands on the
            // configured address.
            Call("app.setAppUrl [\"shifts/8\"]");
            Call("app.restartApp");
            Assert.Equal("navigated: https://app.webapp.example/", LastNavigation);
            Assert.DoesNotContain("crash:", Output.ToString());

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "report");
            // The file is passed as a file URI, and the copy lands in the Downloads folder that
            // the phone gave PhoneApp under the temp path.
            Call($"app.download [\"{new System.Uri(file)}\",\"report.txt\"]");
            Assert.Equal("report", File.ReadAllText(Path.Combine(Path.GetTempPath(), "webwrapper-phone", "Downloads", "report.txt")));

            // Storage access starts denied and stays granted once requested.
            Assert.Equal("false", Call("app.isStorageAccessGranted"));
            Assert.Equal("true", Call("app.requestStorageAccess"));
            Assert.Equal("true", Call("app.isStorageAccessGranted"));

            // appIsInForeground makes the page get the appInForeground event once, with an empty
            // string as its data.
            Call("app.appIsInForeground");
            Assert.Equal(1, Count("webWrapper.onEvent(\"app.appInForeground\", \"\")"));
        }

        [Fact]
        public void CalendarAddsListsAndDeletesEvents()
        {
            Start();
            Assert.Equal("false", Call("calendar.isAccessGranted"));
            Call("calendar.requestAccess");
            Assert.Equal("true", Call("calendar.isAccessGranted"));
            Assert.Equal(2, Newtonsoft.Json.Linq.JArray.Parse(Call("calendar.listCalendars")).Count);

            // The phone calendar numbers events in the order they are added, so the first gets "1"
            // and Late gets "2".
            Assert.Equal("{\"Success\":true,\"EventId\":\"1\"}", Call("calendar.addEvent [\"1\",\"Early\",\"D\",\"sync-1\",\"2026-12-14T10:00:00\",\"2026-12-14T11:00:00\"]"));
            Call("calendar.addEvent [\"1\",\"Late\",\"D\",\"sync-2\",\"2026-12-14T12:00:00\",\"2026-12-14T13:00:00\"]");
            Call("calendar.addEvent [\"1\",\"Tomorrow\",\"D\",\"sync-3\",\"2026-12-15T12:00:00\",\"2026-12-15T13:00:00\"]");
            // The range spans the first day only, so it takes Early and Late but not Tomorrow,
            // which starts at noon on the next day.
            string range = "[\"1\",\"2026-12-14T00:00:00\",\"2026-12-15T00:00:00\"]";
            Assert.Equal(new[] { "1", "2" }, Newtonsoft.Json.Linq.JArray.Parse(Call("calendar.listEvents " + range)).Select(e => (string)e["EventId"]));

            Call("calendar.deleteEvent [\"1\"]");
            Assert.Equal(new[] { "Late" }, Newtonsoft.Json.Linq.JArray.Parse(Call("calendar.listEvents " + range)).Select(e => (string)e["Title"]));
            // Calendar "9" gets a result with Success false, not an error.
            Assert.Contains("\"Success\":false", Call("calendar.addEvent [\"9\",\"T\",\"D\",\"s\",\"2026-12-14T10:00:00\",\"2026-12-14T11:00:00\"]"));
        }

        [Fact]
        public void GeofenceAccessFencesAndEntering()
        {
            Start();
            // Before any request the level reads denied and access is not granted;
            // requestLocationAccess moves the level to always.
            Assert.Equal("{\"Success\":true,\"AccessLevel\":\"denied\"}", Call("geofence.requestLocationAccessLevel"));
            Assert.Equal("false", Call("geofence.isLocationAccessGranted"));
            Call("geofence.requestLocationAccess");
            Assert.Equal("{\"Success\":true,\"AccessLevel\":\"always\"}", Call("geofence.requestLocationAccessLevel"));
            Assert.Equal("true", Call("geofence.isLocationAccessGranted"));

            Call("geofence.initGeofence");
            Call("geofence.addGeofence [59.91,10.75,100,\"Office\"]");
            Assert.Contains("\"Name\":\"Office\"", Call("geofence.getCreatedGeofences"));
            // enter makes the named fence active and sends one messageRecieved event that carries
            // it.
            Phone.Run("enter Office");
            Assert.Equal("[\"Office\"]", Call("geofence.getActiveGeofences"));
            Assert.Equal(1, Count("webWrapper.onEvent(\"geofence.messageRecieved\", {\"Name\":\"Office\""));

            // removeGeofences clears both the created list and the active list.
            Assert.Equal("true", Call("geofence.removeGeofences"));
            Assert.Equal("[]", Call("geofence.getCreatedGeofences"));
            Assert.Equal("[]", Call("geofence.getActiveGeofences"));
        }

        [Fact]
        public void BadCallsAreAnsweredWithErrorsAndTheAppGoesOn()
        {
            Start();
            // An unknown method, an unknown integration, too few arguments, text where a number
            // goes and a missing file each get onError, which Call turns into "error: " and the
            // message.
            Assert.StartsWith("error: ", Call("calendar.nope"));
            Assert.StartsWith("error: ", Call("nothing.version"));
            Assert.StartsWith("error: ", Call("calendar.addEvent [\"1\"]"));
            Assert.StartsWith("error: ", Call("geofence.addGeofence [\"north\",10.75,100,\"Office\"]"));
            Assert.StartsWith("error: ", Call("app.download [\"file:///no/such/file\",\"x.txt\"]"));
            // The bridge still answers normally after all these failures.
            Assert.Equal($"\"{Build.InformationalVersion}\"", Call("app.version"));
        }
    }
}
