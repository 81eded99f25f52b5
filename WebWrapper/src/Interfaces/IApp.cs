using System.Threading.Tasks;

namespace WebWrapper.Interfaces
{
    /// <summary>
    /// Platform services of the app itself.
    /// </summary>
    public interface IApp
    {
        string Version { get; }

        void Download(string url, string fileName);

        Task<bool> IsStorageAccessGranted();

        Task<bool> RequestStorageAccessGranted();
    }
}
