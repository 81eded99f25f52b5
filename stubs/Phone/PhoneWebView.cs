// Part of the phone stand-in: what the platform's web view renderer does for a HybridWebView.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WebWrapper.Phone
{
    /// <summary>
    /// Loads the view's Uri and then each Source it gets, keeps the history for back and prints each
    /// page load and each script the app runs in the page; it runs no script.
    /// </summary>
    class PhoneWebView
    {
        readonly List<string> _history = new List<string>();
        readonly HybridWebView.HybridWebView _view;
        readonly Phone _phone;

        public PhoneWebView(HybridWebView.HybridWebView view, Phone phone)
        {
            _view = view;
            _phone = phone;
            IWebViewController controller = view;
            controller.EvaluateJavaScriptRequested += script =>
            {
                phone.PageGot(script);
                return Task.FromResult("null");
            };
            controller.GoBackRequested += (sender, e) =>
            {
                _history.RemoveAt(_history.Count - 1);
                Load(_history[_history.Count - 1], false);
            };
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && view.Source is UrlWebViewSource source)
                {
                    Load(source.Url, true);
                }
            };
            Load(view.Uri, true);
        }

        /// <summary>
        /// Loads the address once the UI thread is free, as a real page load ends later.
        /// </summary>
        void Load(string url, bool isNew)
        {
            url = new Uri(url).ToString();
            Device.BeginInvokeOnMainThread(() =>
            {
                if (isNew)
                {
                    _history.Add(url);
                }
                ((IWebViewController)_view).CanGoBack = _history.Count > 1;
                _phone.Print($"navigated: {url}");
                ((IWebViewController)_view).SendNavigated(new WebNavigatedEventArgs(
                    isNew ? WebNavigationEvent.NewPage : WebNavigationEvent.Back, _view.Source, url, WebNavigationResult.Success));
            });
        }
    }
}
