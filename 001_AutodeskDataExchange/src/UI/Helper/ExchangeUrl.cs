/*
 * Builds the browser address for an exchange item by joining a web host, chosen from the item's
 * project type and hub region, with a path that places the project, folder and file identifiers in
 * the layout for that project type.
 */
using Autodesk.DataExchange.Core.Enums;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Core.Models;
using System;

namespace Autodesk.DataExchange.UI.Helper
{
    public static class ExchangeUrl
    {
        /// <summary>
        /// Returns the url to view this exchnage in Autodesk Docs/Autodesk Fusion
        /// </summary>
        /// <param name="exchangeItem">ExchangeItem instance</param>
        /// <returns></returns>
        public static string GetExchangeUrl(Core.ExchangeItem exchangeItem)
        {
            string webHost = Constants.ResolveWebHost(exchangeItem.ProjectType, exchangeItem.HubRegion);
            string url = string.Empty;
            // Replace drops every "b." in the project URN, so "b.abc" becomes "abc" before it goes
            // into either path.
            string projectURN = exchangeItem.ProjectURN.Replace("b.", string.Empty);
            string folderURN = exchangeItem.FolderURN;
            string fileURN = exchangeItem.FileURN;


            if (exchangeItem.ProjectType == Core.Enums.ProjectType.ACC)
            {
                url = string.Format("/docs/files/projects/{0}?folderUrn={1}&entityId={2}", projectURN, folderURN, fileURN);
            }
            else if (exchangeItem.ProjectType == Core.Enums.ProjectType.FusionTeam)
            {
                url = string.Format("/projects/{0}/folders/{1}/detail/viewer/items/{2}", projectURN, folderURN, fileURN);
            }

            // For any project type other than ACC or FusionTeam, url stays empty and only the web
            // host is returned.
            return webHost + url;
        }
    }
}
