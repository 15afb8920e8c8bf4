/*
 * Wraps a parameter range of low, high and a range type, and converts it to and from two JSON
 * shapes. In the change-set shape, high and low sit under the Float64 full-id key, and the type is
 * an integer under an enum key whose name depends on the schema: "enum<Enum>" for version 1, or
 * the ParamRangeType full id inside enum<...> for version 2. The flat shape holds high, low and
 * the type as its enum name. Reading picks the layout from the version argument, while writing
 * picks it from the shared DXTypes.Schema setting, so the two must agree for output to read back.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using APIParamRange = Autodesk.GeometryUtilities.PrimitivesAPI.ParamRange;

using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
	// Declared here to win over the core type of this name in the enclosing namespace.
	using Base = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;

	public class ParamRange : Base
	{
		public ParamRange()
		{
		}

		public ParamRange(string json)
		{
			Parse(json);
		}

		public ParamRange(string version, JToken jsonToken)
		{
			Parse(version, jsonToken);
		}

		new public APIParamRange Data
		{
			get => (APIParamRange)base.Data;
			set => base.Data = value;
		}

		public override TypeId TypeId => DXTypes.Ids.ParamRange;

		internal override void ParseChangeSetJSON(string version, JToken jsonToken)
		{
			switch (version)
			{
				case VERSION_1_0_0:
					try
					{
						double high = (double)jsonToken[Float64.FullId]["high"];
						double low = (double)jsonToken[Float64.FullId]["low"];
						// The integer is cast straight to the enum, so a number outside its
						// defined values is kept as it is.
						APIParamRange.RangeType rangeType = (APIParamRange.RangeType)(int)jsonToken["enum<Enum>"]["type"];
						Data = new APIParamRange(rangeType, low, high);
					}
					catch (Exception ex)
					{
						throw new JSONParseException("Error parsing paramrange JSON.", ex);
					}
					break;

				case VERSION_2_0_0:
					try
					{
						double high = (double)jsonToken[Float64.FullId]["high"];
						double low = (double)jsonToken[Float64.FullId]["low"];
						APIParamRange.RangeType rangeType = (APIParamRange.RangeType)(int)jsonToken[$"enum<{ParamRangeType.FullId}>"]["type"];
						Data = new APIParamRange(rangeType, low, high);
					}
					catch (Exception ex)
					{
						throw new JSONParseException("Error parsing paramrange JSON.", ex);
					}
					break;

				default:
					throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
			}
		}

		internal override void ParseAPSJSON(JToken jsonToken)
		{
			try
			{
				APIParamRange.RangeType rangeType;

				// A missing type key yields null, which TryParse rejects; TryParse also accepts
				// numeric strings.
				if (Enum.TryParse((string)jsonToken["type"], out rangeType))
				{
					double high = (double)jsonToken["high"];
					double low = (double)jsonToken["low"];

					Data = new APIParamRange(rangeType, low, high);
				}
				else
				{
					// This is caught at once by the handler below and wrapped, like any other
					// failure here.
					throw new Exception("Could not parse Range Type");
				}
			}
			catch (Exception ex)
			{
				throw new JSONParseException("Error parsing paramrange JSON.", ex);
			}
		}

		internal override JObject ToChangeSetJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			JObject obj = new JObject
			{
				[Float64.FullId] = new JObject
				{
					["high"] = Data.High,
					["low"] = Data.Low,
				}
			};

			// Any other schema value writes no type key at all.
			if (JSON.DXTypes.Schema == JSON.SchemaVersion.V1)
			{
				obj["enum<Enum>"] = new JObject
				{
					["type"] = (int)Data.Type
				};
			}
			else if (JSON.DXTypes.Schema == JSON.SchemaVersion.V2)
			{
				obj[$"enum<{DXTypes.Ids.ParamRangeType.FullId}>"] = new JObject
				{
					["type"] = (int)Data.Type
				};
			}

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		internal override JObject ToAPSJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			JObject obj = new JObject
			{
				["high"] = Data.High,
				["low"] = Data.Low,
				["type"] = Data.Type.ToString()
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		override public bool Equals(object obj)
		{
			ParamRange same = obj as ParamRange;

			if (same == null)
			{
				return false;
			}
			return Data == same.Data;
		}

		/// <summary>
		/// Returns false rather than throwing when no data is set.
		/// </summary>
		public bool IsValid => Data != null && Data.IsValid;
	}
}
