/*
 * A plain data holder with three settable properties: a count, an identifier string, and a list of
 * StyleInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.SDK
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
	public class UploadInfo
	{
		/// <summary>
		/// Set separately; nothing here keeps it equal to the StyleInfoList length.
		/// </summary>
		public int Count { get; set; }
		public string FulfillmentId { get; set; }
		public List<StyleInfo> StyleInfoList { get; set; }
	}
}
