/*
 * Base for integrations: it lists a subclass's own public methods as names for the page, and
 * creates the bridge object once through the supplied factory.
 */
using System;
using System.Linq;
using System.Reflection;

namespace WebWrapper.Integrations
{
    public abstract class IntegrationBase : IIntegration
    {
        private readonly Func<IIntegration, IJavascriptEvaluator, object> getBridge;
        private object bridge;

        public IntegrationBase(Func<IIntegration, IJavascriptEvaluator, object> getBridge)
        {
            this.getBridge = getBridge;
        }

        public string[] KnownMethods
        {
            get
            {
                var methods = GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                // Inherited members, statics and accessors are excluded, and each name starts
                // lowercase, so "RestartApp" becomes "restartApp".
                return methods
                    .Where(method => !method.IsSpecialName)
                    .Select(method => char.ToLowerInvariant(method.Name[0]) + method.Name.Substring(1))
                    .ToArray();
            }
        }

        public object GetBridge(IJavascriptEvaluator javascriptEvaluator)
        {
            // The evaluator from the first call wins, and later calls return the cached bridge.
            return bridge ?? (bridge = getBridge(this, javascriptEvaluator));
        }
    }
}
