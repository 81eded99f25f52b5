using System;
using Serilog;

namespace Holion.Xam
{
    /// <summary>
    /// Initializer of a platform that adds nothing.
    /// </summary>
    public class NullPlatformInitializer : IPlatformInitializer
    {
        public static readonly NullPlatformInitializer Instance = new NullPlatformInitializer();

        public Func<LoggerConfiguration, LoggerConfiguration> ConfigureLogging => null;
    }
}
