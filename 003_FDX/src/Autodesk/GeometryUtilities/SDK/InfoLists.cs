using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.SDK
{
	public enum ColorSourceType
	{
		BODY_COLOR,
		FACE_COLOR
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
	public class Color
	{
		public int Red { get; set; }
		public int Green { get; set; }
		public int Blue { get; set; }
		public int Alpha { get; set; }

		public JObject ToJSON()
		{
			JObject obj = new JObject();
			obj["red"] = Red;
			obj["green"] = Green;
			obj["blue"] = Blue;
			obj["alpha"] = Alpha;
			return obj;
		}

		public override bool Equals(object obj)
		{
			Color colorObj = obj as Color;
			if (colorObj == null)
				return false;

			// All four channels must match exactly.
			return this.Red == colorObj.Red && this.Green == colorObj.Green && this.Blue == colorObj.Blue && this.Alpha == colorObj.Alpha;
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
	public class StyleInfo
	{
		public string RenderStyleId { get; set; }
		public ColorSourceType UsedFor { get; set; }
		public Color DiffuseColor { get; set; }
		public float Transparency { get; set; }

		public override bool Equals(object obj)
		{
			// Two styles are equal when their style ids match; color, source and transparency are
			// not compared. Expects obj to be a StyleInfo with RenderStyleId set.
			return this.RenderStyleId.Equals(((StyleInfo)obj).RenderStyleId);
		}

		/// <summary>
		/// Hashes only the id, matching Equals, so styles sharing an id collapse to one entry in a
		/// hash set.
		/// </summary>
		public override int GetHashCode()
		{
			return RenderStyleId.GetHashCode();
		}

		public string ToJSONString()
		{
			return this.ToJSON().ToString();
		}

		public JObject ToJSON()
		{
			JObject obj = new JObject();
			obj["style-id"] = RenderStyleId;
			// Any value other than BODY_COLOR is written as "FACE_COLOR".
			if (UsedFor == ColorSourceType.BODY_COLOR)
				obj["used-for"] = "BODY_COLOR";
			else
				obj["used-for"] = "FACE_COLOR";
			// DiffuseColor must be set before serializing.
			obj["color"] = DiffuseColor.ToJSON();
			obj["transparency"] = Transparency;
			return obj;
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
	public class UploadInfo
	{
		public int Count { get; set; }
		public string FulfillmentId { get; set; }
		public List<StyleInfo> StyleInfoList { get; set; }
	}
}
