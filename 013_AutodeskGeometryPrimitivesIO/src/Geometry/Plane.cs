/*
 * Converts a plane between its data object and two JSON forms. The changeset form groups values by
 * type: a ParamRange object holding uRange and vRange, a Point3d object holding origin, and a
 * Vector3d object holding normal and uAxis. The APS form puts the same five keys in one flat
 * object. Both parsers build origin, normal and uAxis through the data constructor and then set
 * the ranges, and both writers wrap each field in its IO type and call that type's matching
 * serializer.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using DXDataType = Autodesk.GeometryPrimitives.Data.Plane;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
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

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId => DXTypes.Ids.Plane;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Only changeset versions 1.0.0 and 2.0.0 are read; any other version throws
            // JSONVersionException from outside the try.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    JObject prSurfaceJToken = (JObject)jsonToken;

                    // Each group is found by type id, and its matched property name is passed to
                    // every child built from it, so uRange and vRange share the same one.
                    var prDX = prSurfaceJToken.LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRange = new ParamRange(prDX.propertyName, prDX.jToken["uRange"]);
                    var vRange = new ParamRange(prDX.propertyName, prDX.jToken["vRange"]);

                    var point3dDX = prSurfaceJToken.LookupTypedProperty(DXTypes.Ids.Point3d);
                    var origin = new Math.Point3d(point3dDX.propertyName, point3dDX.jToken["origin"]);

                    var vector3dDX = prSurfaceJToken.LookupTypedProperty(DXTypes.Ids.Vector3d);
                    var normal = new Math.Vector3d(vector3dDX.propertyName, vector3dDX.jToken["normal"]);
                    var uAxis = new Math.Vector3d(vector3dDX.propertyName, vector3dDX.jToken["uAxis"]);

                    // Normal and uAxis go through the constructor and the ranges are assigned
                    // afterwards; the previous Data is replaced only once every field has been
                    // read.
                    Data = new DXDataType(origin.Data, normal.Data, uAxis.Data)
                    {
                        URange = uRange.Data,
                        VRange = vRange.Data
                    };
                }
                catch (Exception e)
                {
                    // Any exception while reading, such as a missing group or a token that is not
                    // an object, surfaces as JSONParseException with the original inside.
                    throw new JSONParseException("Error parsing plane JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }

        }

        /// <summary>
        /// Takes no version; expects the flat keys uRange, vRange, origin, normal and uAxis, each
        /// parsed by its own IO type.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                var uRange = new ParamRange();
                uRange.ParseAPSJSON(jsonToken["uRange"]);
                var vRange = new ParamRange();
                vRange.ParseAPSJSON(jsonToken["vRange"]);
                var origin = new Math.Point3d();
                origin.ParseAPSJSON(jsonToken["origin"]);
                var normal = new Math.Vector3d();
                normal.ParseAPSJSON(jsonToken["normal"]);
                var uAxis = new Math.Vector3d();
                uAxis.ParseAPSJSON(jsonToken["uAxis"]);

                Data = new DXDataType(origin.Data, normal.Data, uAxis.Data)
                {
                    URange = uRange.Data,
                    VRange = vRange.Data
                };
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing plane JSON.", e);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Serializing with no data throws JSONSerializeException instead of failing on a field
            // access.
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var origin = new Math.Point3d() { Data = Data.Origin };
            var normal = new Math.Vector3d() { Data = Data.Normal };
            var uAxis = new Math.Vector3d() { Data = Data.UAxis };

            // Keyed by the full id of each value type, with the two ranges grouped together and
            // the two vectors grouped together, mirroring the groups the parser looks up.
            JObject changeSetJSON = new JObject();
            string prID = DXTypes.Ids.ParamRange.FullId;
            changeSetJSON[prID] = new JObject() { ["uRange"] = uRange.ToChangeSetJSON(), ["vRange"] = vRange.ToChangeSetJSON() };
            string point3dID = DXTypes.Ids.Point3d.FullId;
            changeSetJSON[point3dID] = new JObject() { ["origin"] = origin.ToChangeSetJSON() };
            string vector3dID = DXTypes.Ids.Vector3d.FullId;
            changeSetJSON[vector3dID] = new JObject() { ["normal"] = normal.ToChangeSetJSON(), ["uAxis"] = uAxis.ToChangeSetJSON() };
            return changeSetJSON.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var origin = new Math.Point3d() { Data = Data.Origin };
            var normal = new Math.Vector3d() { Data = Data.Normal };
            var uAxis = new Math.Vector3d() { Data = Data.UAxis };

            // Same five fields as the changeset form, but flat, with no grouping by type.
            JObject planeJSON = new JObject()
            {
                ["uRange"] = uRange.ToAPSJSON(),
                ["vRange"] = vRange.ToAPSJSON(),
                ["origin"] = origin.ToAPSJSON(),
                ["normal"] = normal.ToAPSJSON(),
                ["uAxis"] = uAxis.ToAPSJSON()
            };
            return planeJSON.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var plane = obj as Plane;

            if (plane == null)
            {
                return false;
            }

            // Equality is decided by the data objects' == operator; anything that is not a Plane,
            // including null, is unequal.
            return Data == plane.Data;
        }

        public override void Validate()
        {
            // Delegates to the data object; with Data null this throws NullReferenceException.
            Data.Validate();
        }
    }
}
