/*
 * Wraps a line primitive, built from a position, a direction and a parameter range, and converts
 * it to and from two JSON shapes. The change-set shape files each part under a key that is its
 * type's full id, such as the Point3d id holding {"position": ...}, while the flat shape puts
 * range, position and direction side by side. Both parse paths hand each part to the ParamRange,
 * Point3d and Vector3d wrappers, then build the line data from their Data and set the range after
 * construction. Both write paths wrap the current parts in those wrappers and call their matching
 * writer.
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

	public class Line : Curve
	{
		public Line()
		{
		}

		public Line(string json)
		{
			Parse(json);
		}

		public Line(string version, JToken jsonToken)
		{
			Parse(version, jsonToken);
		}

		/// <summary>
		/// Typed view over the inherited Data; the cast throws InvalidCastException if the base
		/// holds an object that is not a line.
		/// </summary>
		new public PrimitivesAPI.Line Data
		{
			get => (PrimitivesAPI.Line)base.Data;
			set => base.Data = value;
		}

		public override TypeId TypeId => DXTypes.Ids.Line;

		internal override void ParseChangeSetJSON(string version, JToken jsonToken)
		{
			// Versions 1.0.0 and 2.0.0 share this layout. The first value returned by each
			// LookupTypedProperty call is passed as the child's version, so each child picks its
			// own layout.
			switch (version)
			{
				case VERSION_1_0_0:
				case VERSION_2_0_0:
					try
					{
						// Throws InvalidCastException for a token that is not an object, which the
						// catch below wraps.
						JObject jObject = (JObject)jsonToken;

						(string typeIdPrefix, JToken rangeToken) = jObject.LookupTypedProperty(DXTypes.Ids.ParamRange);
						IO.Geometry.ParamRange range = new ParamRange(typeIdPrefix, (rangeToken)["range"]);
						(typeIdPrefix, JToken point3dToken) = jObject.LookupTypedProperty(DXTypes.Ids.Point3d);
						IO.Math.Point3d position = new IO.Math.Point3d(typeIdPrefix, point3dToken["position"]);
						(typeIdPrefix, JToken vector3dToken) = jObject.LookupTypedProperty(DXTypes.Ids.Vector3d);
						IO.Math.Vector3d direction = new Vector3d(typeIdPrefix, vector3dToken["direction"]);

						Data = new PrimitivesAPI.Line(position.Data, direction.Data) { Range = range.Data };
					}
					catch (Exception ex)
					{
						// Lookup, cast and child parse failures all surface as JSONParseException,
						// with the cause kept as the inner exception.
						throw new JSONParseException("Error parsing point JSON.", ex);
					}
					break;

				default:
					// This is thrown outside the try, so an unknown version is reported as
					// JSONVersionException and is not wrapped.
					throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
			}
		}

		internal override void ParseAPSJSON(JToken jsonToken)
		{
			try
			{
				ParamRange range = new ParamRange();
				range.ParseAPSJSON(jsonToken["range"]);
				IO.Math.Point3d position = new IO.Math.Point3d();
				position.ParseAPSJSON(jsonToken["position"]);
				Vector3d direction = new Vector3d();
				direction.ParseAPSJSON(jsonToken["direction"]);
				Data = new PrimitivesAPI.Line(position.Data, direction.Data) { Range = range.Data };
			}
			catch (Exception ex)
			{
				throw new JSONParseException("Error parsing point JSON.", ex);
			}
		}

		internal override JObject ToChangeSetJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			ParamRange range = new ParamRange() { Data = Data.Range };
			IO.Math.Point3d position = new IO.Math.Point3d() { Data = Data.Position };
			Vector3d direction = new Vector3d() { Data = Data.Direction };
			
			JObject obj = new JObject
			{
				[DXTypes.Ids.ParamRange.FullId] = new JObject { ["range"] = range.ToChangeSetJSON() },
				[DXTypes.Ids.Point3d.FullId] = new JObject { ["position"] = position.ToChangeSetJSON() },
				[DXTypes.Ids.Vector3d.FullId] = new JObject { ["direction"] = direction.ToChangeSetJSON() }
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		internal override JObject ToAPSJSON(bool includeTypeId = false)
		{
			if (Data == null)
			{
				throw new JSONSerializeException("Null data object on serialization.");
			}

			ParamRange range = new ParamRange() { Data = Data.Range };
			IO.Math.Point3d position = new IO.Math.Point3d() { Data = Data.Position };
			Vector3d direction = new Vector3d() { Data = Data.Direction };

			JObject obj = new JObject
			{
				["range"] = range.ToAPSJSON(),
				["position"] = position.ToAPSJSON(),
				["direction"] = direction.ToAPSJSON()
			};

			return obj.ConditionallyType(TypeId, includeTypeId);
		}

		/// <summary>
		/// Only another Line can match; the result is whatever == gives for the two Data values.
		/// </summary>
		override public bool Equals(object obj)
		{
			Line same = obj as Line;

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
