namespace WebWrapper.Integrations
{
    /// <summary>
    /// Native feature that the page's script can call.
    /// </summary>
    public interface IIntegration
    {
        string[] KnownMethods { get; }

        object GetBridge(IJavascriptEvaluator javascriptEvaluator);
    }
}
