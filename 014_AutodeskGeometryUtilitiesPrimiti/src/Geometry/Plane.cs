/*
 * Wraps a plane primitive built from an origin, a normal, a u axis and u and v parameter ranges,
 * and converts it to and from two JSON shapes. In the change-set shape, parts are grouped by type
 * under their full-id keys: one ParamRange object holds uRange and vRange, one Point3d object
 * holds origin, and one Vector3d object holds normal and uAxis. The flat shape lists all five
 * parts as sibling keys. Parsing hands each part to its wrapper type, passes origin, normal and
 * uAxis to the plane constructor, and sets the ranges afterwards; writing wraps each Data part and
 * calls the matching writer.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;

using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
	// Declared here to win over the core type of this name in the enclosing namespace.
	using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

	public class Plane : Surface
	{
		public Plane()
		{
		}

		public Plane(string json)
		{
			Parse(json);
		}

		public Plane(string version, JToken jsonToken)
		{
			Parse(version, jsonToken);
		}

		new public PrimitivesAPI.Plane Data
		{
			get => (PrimitivesAPI.Plane)base.Data;
			set => base.Data = value;
		}

		public override TypeId TypeId => DXTypes.Ids.Plane;

		internal override void ParseChangeSetJSON(string version, JToken jsonToken)
		{
			switch (version)
			{
				// Both versions share this layout. The prefix each group returns from
				// LookupTypedProperty is passed as the version of the children parsed from that
				// group.
				case VERSION_1_0_0:
				case VERSION_2_0_0:
					try
					{
						JObject jObject = (JObject)jsonToken;

						(string typeIdPrefix, JToken rangeToken) = jObject.LookupTypedProperty(DXTypes.Ids.ParamRange);
						// uRange and vRange come from one lookup, so they share the same prefix
						// and hence the same ParamRange layout.
						IO.Geometry.ParamRange uRange = new ParamRange(typeIdPrefix, (rangeToken)["uRange"]);
						IO.Geometry.ParamRange vRange = new ParamRange(typeIdPrefix, (rangeToken)["vRange"]);

						(typeIdPrefix, JToken point3dToken) = jObject.LookupTypedProperty(DXTypes.Ids.Point3d);
						IO.Math.Point3d origin = new IO.Math.Point3d(typeIdPrefix, point3dToken["origin"]);

						(typeIdPrefix, JToken vector3dToken) = jObject.LookupTypedProperty(DXTypes.Ids.Vector3d);
						// normal and uAxis likewise share a single Vector3d lookup.
						IO.Math.Vector3d normal = new Vector3d(typeIdPrefix, vector3dToken["normal"]);
						IO.Math.Vector3d uAxis = new Vector3d(typeIdPrefix, vector3dToken["uAxis"]);

						// The constructor order is origin, normal, uAxis; the ranges are assigned
						// in the initializer, after construction.
						Data = new PrimitivesAPI.Plane(origin.Data, normal.Data, uAxis.Data) { URange = uRange.Data, VRange = vRange.Data };
					}
					catch (Exception ex)
					{
						// Wraps any lookup, cast or child failure, keeping the cause as the inner
						// exception.
						throw new JSONParseException("Error parsing plane JSON.", ex);
					}
					break;

				default:
					// This is outside the try, so unknown versions are not rewrapped.
					throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
			}
		}

		/// <summary>
		/// No version is used here: each child reads its own flat JSON through ParseAPSJSON, and a
		/// missing key passes null down to it.
		/// </summary>
		internal override void ParseAPSJSON(JToken jsonToken)
		{
			try
			{
				ParamRange uRange = new ParamRange();
				uRange.ParseAPSJSON(jsonToken["uRange"]);
				ParamRange vRange = new ParamRange();
				vRange.ParseAPSJSON(jsonToken["vRange"]);
				IO.Math.Point3d origin = new IO.Math.Point3d();
				origin.ParseAPSJSON(jsonToken["origin"]);
				Vector3d normal = new Vector3d();
				normal.ParseAPSJSON(jsonToken["normal"]);
				Vector3d uAxis = new Vector3d();
				uAxis.ParseAPSJSON(jsonToken["uAxis"]);
				Data = new PrimitivesAPI.Plane(origin.Data, normal.Data, uAxis.Data) { URange = uRange.Data, VRange = vRange.Data};
			}
			catch (Exception ex)
			{
				throw new JSONParseException("Error parsing plane JSON.", ex);
			}
		}

		internal override JObject ToChangeSetJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			ParamRange uRange = new ParamRange() { Data = Data.URange };
			ParamRange vRange = new ParamRange() { Data = Data.VRange };
			IO.Math.Point3d origin = new IO.Math.Point3d() { Data = Data.Origin };
			Vector3d normal = new Vector3d() { Data = Data.Normal };
			Vector3d uAxis = new Vector3d() { Data = Data.UAxis };

			JObject obj = new JObject
			{
				[DXTypes.Ids.ParamRange.FullId] = new JObject { ["uRange"] = uRange.ToChangeSetJSON(), ["vRange"] = vRange.ToChangeSetJSON() },
				[DXTypes.Ids.Point3d.FullId] = new JObject { ["origin"] = origin.ToChangeSetJSON() },
				[DXTypes.Ids.Vector3d.FullId] = new JObject { ["normal"] = normal.ToChangeSetJSON(), ["uAxis"] = uAxis.ToChangeSetJSON() }
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		internal override JObject ToAPSJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			ParamRange uRange = new ParamRange() { Data = Data.URange };
			ParamRange vRange = new ParamRange() { Data = Data.VRange };
			IO.Math.Point3d origin = new IO.Math.Point3d() { Data = Data.Origin };
			Vector3d normal = new Vector3d() { Data = Data.Normal };
			Vector3d uAxis = new Vector3d() { Data = Data.UAxis };

			JObject obj = new JObject
			{
				["uRange"] = uRange.ToAPSJSON(),
				["vRange"] = vRange.ToAPSJSON(),
				["origin"] = origin.ToAPSJSON(),
				["normal"] = normal.ToAPSJSON(),
				["uAxis"] = uAxis.ToAPSJSON()
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		override public bool Equals(object obj)
		{
			Plane same = obj as Plane;

			if (same == null)
			{
				return false;
			}
			return Data == same.Data;
		}

		public override void Validate()
		{
			Data.Validate();
		}
	}
}
