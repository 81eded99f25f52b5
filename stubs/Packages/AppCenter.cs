// Stand-in for the Microsoft.AppCenter.Analytics package, which no registry here serves: prints each
// tracked event.
using System;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Tracks named events.
    /// </summary>
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine($"analytics: {name}");
        }
    }
}
