using System.Threading.Tasks;

namespace WebWrapper.PushNotification
{
    /// <summary>
    /// Platform push notification registration.
    /// </summary>
    public interface IPushNotification
    {
        Task<bool> Initialize();
    }
}
