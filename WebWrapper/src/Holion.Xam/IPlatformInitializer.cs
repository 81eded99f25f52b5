using System;
using Serilog;

namespace Holion.Xam
{
    /// <summary>
    /// What the platform head adds to the shared app's setup.
    /// </summary>
    public interface IPlatformInitializer
    {
        /// <summary>
        /// Adds the platform's sinks to the logger configuration.
        /// </summary>
        Func<LoggerConfiguration, LoggerConfiguration> ConfigureLogging { get; }
    }
}
