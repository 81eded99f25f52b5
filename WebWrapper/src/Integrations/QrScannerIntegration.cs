/*
 * Exposes camera permission and QR scanning to the web page. StartQrCodeScanner pushes a
 * CustomScanPage modally. That page raises this class's QrResultRecieved event through the
 * instance held by QrScannerService, so results reach subscribers only when this object is the one
 * registered there.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using WebWrapper.QrScanner;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    public class QrScannerIntegration : IntegrationBase, IQrScanner
    {
        public EventHandler<string> QrResultRecieved;

        public QrScannerIntegration(Func<IIntegration, IJavascriptEvaluator, object> getBridge) : base(getBridge)
        {
        }

        public async Task<bool> IsCameraAccessGranted()
        {
            Log.Logger.Information("IsCameraAccessGranted called");
            // Any status other than Granted, including Restricted or Unknown, gives false.
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
            {
                return true;
            }
            return false;
        }

        public async Task<bool> RequestCameraAccess()
        {
            Log.Logger.Information("RequestCameraAccess called");
            try
            {
                // Answers once the user has answered the permission request: true only when granted.
                var status = PermissionStatus.Unknown;
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // The status is captured inside the main-thread call and read only after that
                    // call completes.
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                });
                return status == PermissionStatus.Granted;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "error gaining access to camera");
                return false;
            }
        }

        public async Task<bool> StartQrCodeScanner()
        {
            Log.Logger.Information("Starting QrCode scanner");
            try
            {
                // On iOS the push is only queued, so the method returns true at once and push
                // errors are not caught here.
                if (Device.RuntimePlatform == "iOS")
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var scanPage = new CustomScanPage();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(scanPage);
                    });
                }
                else
                {
                    // On other platforms the push is awaited, so a failure lands in the catch and
                    // yields false.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        var scanPage = new CustomScanPage();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(scanPage);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "error starting qrscanner");
                return false;
            }
            // True means the page was pushed, or on iOS only scheduled.
            return true;
        }

        public void PublishQrResult(string result)
        {
            Log.Logger.Information("QrCode result recieved, invoking event");
            // When there are no subscribers this does nothing, because of the null check.
            QrResultRecieved?.Invoke(this, result);
        }
    }
}
