/*
 * Full-screen modal page that scans QR codes with ZXing. The first result stops analysis, is sent
 * on through the integration held by QrScannerService, and closes the page, while the back button
 * closes it without a result. Scanning runs only while the page is shown.
 */
using System;
using Serilog;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace WebWrapper.QrScanner
{
    public class CustomScanPage : ContentPage
    {
        private ZXingScannerView zxing;
        private ZXingDefaultOverlay overlay;

        public EventHandler<string> QrResultRecieved;

        public CustomScanPage()
        {
            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView"
            };
            zxing.OnScanResult += result =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Analysis is turned off first so that later frames do not publish more
                    // results before the pop finishes.
                    zxing.IsAnalyzing = false;
                    // A null result or null text is published as an empty string.
                    var text = result?.Text ?? string.Empty;
                    PublishQrResult(text);
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                });
            };

            overlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = zxing.HasTorch,
                AutomationId = "zxingDefaultOverlay"
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var backButton = new ImageButton
            {
                HeightRequest = 20d,
                WidthRequest = 20d,
                Margin = new Thickness(30d, 45d, 30d, 30d),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                Source = ImageSource.FromUri(new Uri("https://www.iconsdb.com/icons/preview/white/arrow-119-xxl.png")),
                Command = new Command(async () =>
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                })
            };

            // With no rows or columns, all three children share one cell and later ones draw on
            // top, so the button sits above the overlay and the camera view.
            grid.Children.Add(zxing);
            grid.Children.Add(overlay);
            grid.Children.Add(backButton);

            Content = grid;
        }

        public void PublishQrResult(string result)
        {
            Log.Logger.Information("QrCode result recieved, invoking event");
            // QrScannerService must hold an integration with a subscribed handler before a scan
            // completes.
            QrScannerService.Instance.QrScannerIntegration.QrResultRecieved.Invoke(this, result);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            // Scanning stops whenever the page leaves view and resumes in OnAppearing.
            zxing.IsScanning = false;
            base.OnDisappearing();
        }
    }
}
