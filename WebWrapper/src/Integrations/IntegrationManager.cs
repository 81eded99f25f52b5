/*
 * Holds the registered integrations in a list and lets callers apply an action to each one, or to
 * each method name an integration reports. A shared instance is available through Instance, though
 * the public constructor also allows separate managers.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace WebWrapper.Integrations
{
    public class IntegrationManager
    {
        private static IntegrationManager instance = new IntegrationManager();

        private List<IIntegration> integrations;

        public static IntegrationManager Instance
        {
            get { return instance; }
        }

        public IntegrationManager()
        {
            integrations = new List<IIntegration>();
        }

        public void AddIntegration(IIntegration integration)
        {
            integrations.Add(integration);
        }

        public void ForAllIntegrations(Action<IIntegration> actionToApply)
        {
            integrations.ForEach(actionToApply);
        }

        public void ForAllMethods(IIntegration integration, Action<string> actionToApply)
        {
            // KnownMethods is recomputed by reflection on every call.
            integration.KnownMethods.ForEach(methodName => actionToApply(methodName));
        }

        public void RemoveAllIntegrations()
        {
            integrations.Clear();
        }
    }
}
