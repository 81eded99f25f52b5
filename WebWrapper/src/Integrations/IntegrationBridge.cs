using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    /// <summary>
    /// Joins one integration to one page: runs the page's calls, answers them and forwards the
    /// integration's events.
    /// </summary>
    public class IntegrationBridge
    {
        private readonly IIntegration integration;
        private readonly IJavascriptEvaluator javascriptEvaluator;

        public IntegrationBridge(IIntegration integration, IJavascriptEvaluator javascriptEvaluator)
        {
            this.integration = integration;
            this.javascriptEvaluator = javascriptEvaluator;

            switch (integration)
            {
                case AppIntegration app:
                    app.AppInForeground += (sender, e) => SendEvent("appInForeground", e);
                    break;
                case GeofenceIntegration geofence:
                    geofence.MessageRecieved += (sender, e) => SendEvent("messageRecieved", e);
                    break;
                case PushNotificationIntegration pushNotification:
                    pushNotification.TokenReceived += (sender, e) => SendEvent("tokenReceived", e);
                    pushNotification.NotificationReceived += (sender, e) => SendEvent("notificationReceived", e);
                    break;
                case QrScannerIntegration qrScanner:
                    qrScanner.QrResultRecieved += (sender, e) => SendEvent("qrResultRecieved", e);
                    break;
            }
        }

        /// <summary>
        /// The name the page calls the integration by: its class name without "Integration",
        /// first letter lower-case.
        /// </summary>
        public static string NameOf(IIntegration integration)
        {
            return LowerFirst(integration.GetType().Name.Replace("Integration", ""));
        }

        /// <summary>
        /// Hands a call of the page, "integration.method", to the bridge of that integration.
        /// </summary>
        public static void Dispatch(IJavascriptEvaluator javascriptEvaluator, string call, string arguments)
        {
            string name = call.Split('.')[0];
            IIntegration target = null;
            IntegrationManager.Instance.ForAllIntegrations(integration => target = NameOf(integration) == name ? integration : target);
            if (target == null)
            {
                Log.Logger.Warning("Call {Call} to an unknown integration", call);
                Send(javascriptEvaluator, $"webWrapper.onError({JsonConvert.ToString(call)}, {JsonConvert.ToString($"Unknown integration '{name}'")})");
                return;
            }
            ((IntegrationBridge)target.GetBridge(javascriptEvaluator)).Invoke(call, arguments);
        }

        /// <summary>
        /// Tells the page the methods it can call on the integration.
        /// </summary>
        public void Register()
        {
            var methods = new List<string>();
            IntegrationManager.Instance.ForAllMethods(integration, methods.Add);
            Send(javascriptEvaluator, $"webWrapper.register({JsonConvert.ToString(NameOf(integration))}, {JsonConvert.SerializeObject(methods)})");
        }

        /// <summary>
        /// Runs a known method with the JSON array's values as its arguments, awaits a task, and
        /// answers the page with the result, or with the error when the call fails.
        /// </summary>
        public async void Invoke(string call, string arguments)
        {
            try
            {
                string methodName = call.Substring(call.IndexOf('.') + 1);
                MethodInfo method = integration.KnownMethods.Contains(methodName)
                    ? integration.GetType().GetMethod(char.ToUpperInvariant(methodName[0]) + methodName.Substring(1))
                    : throw new MissingMethodException($"'{NameOf(integration)}' has no method '{methodName}'");
                ParameterInfo[] parameters = method.GetParameters();
                JArray values = string.IsNullOrEmpty(arguments) ? new JArray() : JArray.Parse(arguments);
                if (values.Count != parameters.Length)
                {
                    throw new ArgumentException($"'{call}' takes {parameters.Length} arguments, not {values.Count}");
                }

                object result = method.Invoke(integration, parameters.Select((parameter, i) => values[i].ToObject(parameter.ParameterType)).ToArray());
                if (result is Task task)
                {
                    await task;
                    result = method.ReturnType.GetProperty("Result")?.GetValue(task);
                }
                Send(javascriptEvaluator, $"webWrapper.onResult({JsonConvert.ToString(call)}, {JsonConvert.SerializeObject(result)})");
            }
            catch (Exception e)
            {
                Exception cause = (e as TargetInvocationException)?.InnerException ?? e;
                Log.Logger.Error(cause, "Call {Call} failed", call);
                Send(javascriptEvaluator, $"webWrapper.onError({JsonConvert.ToString(call)}, {JsonConvert.ToString(cause.Message)})");
            }
        }

        private void SendEvent(string eventName, object data)
        {
            Send(javascriptEvaluator, $"webWrapper.onEvent({JsonConvert.ToString($"{NameOf(integration)}.{eventName}")}, {JsonConvert.SerializeObject(data)})");
        }

        /// <summary>
        /// Runs the script in the page on the UI thread; events may come from other threads.
        /// </summary>
        private static void Send(IJavascriptEvaluator javascriptEvaluator, string script)
        {
            Device.BeginInvokeOnMainThread(() => _ = javascriptEvaluator.EvaluateJavaScriptAsync(script));
        }

        private static string LowerFirst(string name)
        {
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
