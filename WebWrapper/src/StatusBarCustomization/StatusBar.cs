/*
 * Stores a status bar style on each page as an attached bindable property, defaulting to
 * StatusBarStyle.Default. Plain static get/set methods read and write the value, and the iOS
 * platform-configuration extension methods forward to them through config.Element.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using PlatformConfiguration = Xamarin.Forms.PlatformConfiguration;

namespace WebWrapper.StatusBarCustomization
{
    public static class StatusBar
    {
        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.CreateAttached("StatusBarStyle", typeof(StatusBarStyle), typeof(Page), StatusBarStyle.Default);

        public static StatusBarStyle GetStatusBarStyle(BindableObject page)
        {
            // A page that never set the property yields the Default registered above.
            return (StatusBarStyle)page.GetValue(StatusBarStyleProperty);
        }

        public static StatusBarStyle GetStatusBarStyle(this IPlatformElementConfiguration<PlatformConfiguration.iOS, Page> config)
        {
            return StatusBar.GetStatusBarStyle(config.Element);
        }

        public static void SetStatusBarStyle(BindableObject page, StatusBarStyle value)
        {
            page.SetValue(StatusBarStyleProperty, value);
        }

        public static IPlatformElementConfiguration<PlatformConfiguration.iOS, Page> SetStatusBarStyle(
            this IPlatformElementConfiguration<PlatformConfiguration.iOS, Page> config, StatusBarStyle value)
        {
            StatusBar.SetStatusBarStyle(config.Element, value);
            // Returning the same config lets further iOS platform calls be chained.
            return config;
        }
    }
}
