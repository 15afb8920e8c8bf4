using System;
using System.IO;
using Autodesk.DataExchange.Interface;

namespace Autodesk.DataExchange.BaseModels.Helper
{
    /// <summary>
    /// Helpers of the base models.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Saves an exchange's thumbnail as {rootPath}/Thumbnails/{exchangeId}.png.
        /// </summary>
        /// <returns>The thumbnail's path; null when there is no image or root path, or saving failed (logged).</returns>
        internal static string SaveExchangeThumbnail(string rootPath, string exchangeId, System.Drawing.Image image, ILogger logger)
        {
            // System.Drawing images exist on Windows only.
            if (image == null || string.IsNullOrEmpty(rootPath) || !OperatingSystem.IsWindowsVersionAtLeast(6, 1))
            {
                return null;
            }
            try
            {
                string folder = Path.Combine(rootPath, "Thumbnails");
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, exchangeId + ".png");
                image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                return path;
            }
            catch (Exception ex)
            {
                logger?.Warning($"Failed to save the thumbnail of exchange {exchangeId}: {ex.Message}", nameof(SaveExchangeThumbnail));
                return null;
            }
        }
    }
}
