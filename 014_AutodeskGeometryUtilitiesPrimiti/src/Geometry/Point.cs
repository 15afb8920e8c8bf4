/*
 * Wraps a point primitive that holds only a position, and converts it to and from two JSON shapes.
 * The change-set shape nests {"position": ...} under the Point3d full-id key, and the flat shape
 * holds position directly. Both parse paths read it through a Point3d wrapper and build the point
 * from its Data, and both writers wrap Data.Position the same way.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using PrimitiveAPIPoint = Autodesk.GeometryUtilities.PrimitivesAPI.Point;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;

using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids;

 
namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
	public class Point : Geometry
	{
		public Point()
		{
		}
		
		public Point(string json)
		{
			Parse(json);
		}

		public Point(string version, JToken jsonToken)
		{
			Parse(version, jsonToken);
		}

		new public PrimitiveAPIPoint Data
		{
			get => (PrimitiveAPIPoint)base.Data;
			set => base.Data = value;
		}

		public override TypeId TypeId => DXTypes.Ids.Point;

		internal override void ParseChangeSetJSON(string version, JToken jsonToken)
		{
			switch (version)
			{
				case VERSION_1_0_0:
				case VERSION_2_0_0:
					try
					{
						(string typeIdPrefix, JToken token) = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.Point3d);
						// The prefix found by the lookup is passed to Point3d as its version, so
						// versions 1.0.0 and 2.0.0 share this path.
						IO.Math.Point3d pointData = new IO.Math.Point3d(typeIdPrefix, token["position"]);
						Data = new PrimitiveAPIPoint(pointData.Data);
					}
					catch (Exception ex)
					{
						// Any failure, including a token that is not an object, is wrapped with
						// the cause as the inner exception.
						throw new JSONParseException("Error parsing point JSON.", ex);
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
				IO.Math.Point3d pointData = new IO.Math.Point3d();
				pointData.ParseAPSJSON(jsonToken["position"]);
				Data = new PrimitiveAPIPoint(pointData.Data);
			}
			catch (Exception ex)
			{
				throw new JSONParseException("Error parsing point JSON.", ex);
			}
		}

		internal override JObject ToChangeSetJSON(bool includeTypeId = false)
		{
			// Serializing without data is refused rather than writing an empty object.
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			IO.Math.Point3d pointData = new IO.Math.Point3d() { Data = Data.Position };
			JObject obj = new JObject
			{
				[DXTypes.Ids.Point3d.FullId] = new JObject { ["position"] = pointData.ToChangeSetJSON() }
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		internal override JObject ToAPSJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			IO.Math.Point3d pointData = new IO.Math.Point3d() { Data = Data.Position };
			JObject obj = new JObject
			{
				["position"] = pointData.ToAPSJSON()
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		override public bool Equals(object obj)
		{
			Point same = obj as Point;

			if (same == null)
			{
				return false;
			}
			// Only another Point can match; the result is whatever == gives for the two Data
			// values.
			return Data == same.Data;
		}
		public override void Validate()
		{
			Data.Validate();
		}
	}
}
