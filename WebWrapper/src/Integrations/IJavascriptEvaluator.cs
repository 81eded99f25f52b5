using System.Threading.Tasks;

namespace WebWrapper.Integrations
{
    /// <summary>
    /// Runs script in the page.
    /// </summary>
    public interface IJavascriptEvaluator
    {
        Task<string> EvaluateJavaScriptAsync(string script);
    }
}
