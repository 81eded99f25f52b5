namespace WebWrapper
{
    /// <summary>
    /// Version of this build.
    /// </summary>
    public static class Build
    {
        public static string InformationalVersion => ThisAssembly.AssemblyInformationalVersion;
    }
}
