/*
 * A web view with a bindable Uri string and two single-slot callbacks that each take two strings.
 * Each Invoke method forwards to its matching callback, and Cleanup drops both so later calls do
 * nothing.
 */
using System;
using WebWrapper.Integrations;
using Xamarin.Forms;

namespace WebWrapper.HybridWebView
{
    public class HybridWebView : WebView, IJavascriptEvaluator
    {
        /// <summary>
        /// Bound one-way with a null default, so values flow from the binding source into the view.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            "Uri",
            typeof(string),
            typeof(HybridWebView),
            null,
            BindingMode.OneWay);

        private Action<string, string> action;
        private Action<string, string> action2;

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string, string> callback)
        {
            // Replaces any earlier callback instead of adding to it, so only one receiver is held
            // at a time.
            action = callback;
        }

        public void RegisterAction2(Action<string, string> callback)
        {
            action2 = callback;
        }

        public void Cleanup()
        {
            action = null;
            action2 = null;
        }

        /// <summary>
        /// Calls are ignored when no callback is registered or the call is null; the arguments may
        /// be null.
        /// </summary>
        public void InvokeAction(string call, string arguments)
        {
            if (action == null || call == null)
            {
                return;
            }
            action.Invoke(call, arguments);
        }

        public void InvokeAction2(string data1, string data2)
        {
            // Follows the same rule as InvokeAction: the call is skipped when no callback is set
            // or data1 is null, while data2 may be null.
            if (action2 == null || data1 == null)
            {
                return;
            }
            action2.Invoke(data1, data2);
        }
    }
}
