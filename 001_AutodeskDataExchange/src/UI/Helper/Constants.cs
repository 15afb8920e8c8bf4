using System;

namespace Autodesk.DataExchange.UI.Helper
{
    /// <summary>
    /// Constants of the UI helpers.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Prefix of the settings (environment variables) that hold the web hosts.
        /// </summary>
        public const string WebHostSetting = "DXWebHost_";

        /// <summary>
        /// Web host that shows exchanges of a project type in a hub region: the setting
        /// DXWebHost_{projectType}_{hubRegion}, else DXWebHost_{projectType}.
        /// </summary>
        /// <exception cref="InvalidOperationException">Neither setting is set.</exception>
        public static string ResolveWebHost(Core.Enums.ProjectType projectType, string hubRegion)
        {
            string name = WebHostSetting + projectType;
            return Environment.GetEnvironmentVariable(name + "_" + hubRegion)
                   ?? Environment.GetEnvironmentVariable(name)
                   ?? throw new InvalidOperationException($"Set {name} (or {name}_{hubRegion}) to the web host of {projectType} projects.");
        }
    }
}
