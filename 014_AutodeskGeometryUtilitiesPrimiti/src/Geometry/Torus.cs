/*
 * Converts a torus to and from two JSON forms. The change-set form, read only for versions 1.0.0
 * and 2.0.0, groups fields under type-id keys: ParamRange holds uRange and vRange, Point3d holds
 * center, Vector3d holds axis and coordAxis, Float64 holds both radii and Bool holds lemon. The
 * APS form puts all eight fields at one level under the same names. Each parser builds helper
 * wrappers for the parts, then constructs a new PrimitivesAPI.Torus and sets its ranges
 * afterwards. Each writer wraps Data's parts the same way to reuse their serializers.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using DXTypes = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Point3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Point3d;
    using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

    public class Torus : Surface
    {
        #region Constructors

        public Torus() { }

        public Torus(string json)
        {
            Parse(json);
        }

        public Torus(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        #endregion

        #region Data

        public new PrimitivesAPI.Torus Data
        {
            get => (PrimitivesAPI.Torus)base.Data;
            set => base.Data = value;
        }
        #endregion

        #region Geometry Overrides

        public override TypeId TypeId => DXTypes.Ids.Torus;

        #endregion

        #region Parse

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Both supported versions share one layout; any other version throws
            // JSONVersionException and leaves Data untouched.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    var jObject = (JObject)jsonToken;
                    // Both ranges come from the same ParamRange-typed property, read under the
                    // keys uRange and vRange.
                    var paramRangeProp = jObject.LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRangePParam = new ParamRange(paramRangeProp.Item1, paramRangeProp.Item2["uRange"]);
                    var vRangePParam = new ParamRange(paramRangeProp.Item1, paramRangeProp.Item2["vRange"]);

                    var point3dProp = jObject.LookupTypedProperty(DXTypes.Ids.Point3d);
                    var centerPoint3d = new Point3d(point3dProp.Item1, point3dProp.Item2["center"]);

                    var vector3dProp = jObject.LookupTypedProperty(DXTypes.Ids.Vector3d);
                    var axisVector3d = new Vector3d(vector3dProp.Item1, vector3dProp.Item2["axis"]);
                    var coordAxisVector3d = new Vector3d(vector3dProp.Item1, vector3dProp.Item2["coordAxis"]);

                    // Radii and lemon are read directly under the Float64 and Bool full-id keys,
                    // matching how ToChangeSetJSON writes them.
                    var majorRadius = (double)jsonToken[DXTypes.Ids.Float64.FullId]["majorRadius"];
                    var minorRadius = (double)jsonToken[DXTypes.Ids.Float64.FullId]["minorRadius"];
                    var lemon = (bool)jsonToken[DXTypes.Ids.Bool.FullId]["lemon"];

                    // The ranges are not constructor arguments, so the initializer sets them after
                    // the torus is built; Data is assigned only once every part has been read.
                    Data = new PrimitivesAPI.Torus(centerPoint3d.Data, axisVector3d.Data, majorRadius, minorRadius,
                        coordAxisVector3d.Data, lemon)
                    {
                        URange = uRangePParam.Data,
                        VRange = vRangePParam.Data
                    };
                }
                catch (System.Exception ex)
                {
                    // Any exception above is wrapped in JSONParseException, so callers see a
                    // single exception type for malformed torus JSON.
                    throw new JSONParseException("Error parsing torus JSON.", ex);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                // Unlike the change-set parser, this one has no version check, and each part is
                // parsed from its own top-level key.
                var uRangePParam = new ParamRange();
                uRangePParam.ParseAPSJSON(jsonToken["uRange"]);
                var vRangePParam = new ParamRange();
                vRangePParam.ParseAPSJSON(jsonToken["vRange"]);
                var centerPoint3d = new Point3d();
                centerPoint3d.ParseAPSJSON(jsonToken["center"]);
                var axisVector3d = new Vector3d();
                axisVector3d.ParseAPSJSON(jsonToken["axis"]);
                var coordAxisVector3d = new Vector3d();
                coordAxisVector3d.ParseAPSJSON(jsonToken["coordAxis"]);

                // These explicit casts throw on a missing or non-numeric value, and the catch
                // below wraps that exception.
                var majorRadius = (double)jsonToken["majorRadius"];
                var minorRadius = (double)jsonToken["minorRadius"];
                var lemon = (bool)jsonToken["lemon"];

                Data = new PrimitivesAPI.Torus(centerPoint3d.Data, axisVector3d.Data, majorRadius, minorRadius,
                    coordAxisVector3d.Data, lemon)
                {
                    URange = uRangePParam.Data,
                    VRange = vRangePParam.Data
                };
            }
            catch (System.Exception ex)
            {
                throw new JSONParseException("Error parsing torus JSON.", ex);
            }
        }
        #endregion

        #region ToJSON

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Null Data throws JSONSerializeException before any wrapper is built.
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            // Each part is wrapped only to call its own serializer, and the wrappers are discarded
            // afterwards.
            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var center = new Point3d() { Data = Data.Center };
            var axis = new Vector3d() { Data = Data.Axis };
            var coordAxis = new Vector3d() { Data = Data.CoordAxis };
            var majorRadius = Data.MajorRadius;
            var minorRadius = Data.MinorRadius;
            var lemon = Data.Lemon;
            var result = new JObject();
            // Group and field keys here mirror ParseChangeSetJSON exactly, so renaming a key on
            // one side breaks round-tripping.
            result[DXTypes.Ids.ParamRange.FullId] = new JObject
            {
                ["uRange"] = uRange.ToChangeSetJSON(),
                ["vRange"] = vRange.ToChangeSetJSON()
            };
            result[DXTypes.Ids.Point3d.FullId] = new JObject { ["center"] = center.ToChangeSetJSON() };
            result[DXTypes.Ids.Vector3d.FullId] = new JObject
            {
                ["axis"] = axis.ToChangeSetJSON(),
                ["coordAxis"] = coordAxis.ToChangeSetJSON()
            };

            result[DXTypes.Ids.Float64.FullId] = new JObject
            {
                ["majorRadius"] = majorRadius,
                ["minorRadius"] = minorRadius
            };

            result[DXTypes.Ids.Bool.FullId] = new JObject { ["lemon"] = lemon };
            return result.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var center = new Point3d() { Data = Data.Center };
            var axis = new Vector3d() { Data = Data.Axis };
            var coordAxis = new Vector3d() { Data = Data.CoordAxis };
            var majorRadius = Data.MajorRadius;
            var minorRadius = Data.MinorRadius;
            var lemon = Data.Lemon;

            // Uses the same field names that ParseAPSJSON reads, all at one level.
            return new JObject
            {
                ["uRange"] = uRange.ToAPSJSON(),
                ["vRange"] = vRange.ToAPSJSON(),
                ["center"] = center.ToAPSJSON(),
                ["axis"] = axis.ToAPSJSON(),
                ["coordAxis"] = coordAxis.ToAPSJSON(),
                ["majorRadius"] = majorRadius,
                ["minorRadius"] = minorRadius,
                ["lemon"] = lemon
            }.ConditionallyType(TypeId, includeTypeId);
        }

        #endregion

        #region Object Overrides

        public override bool Equals(object obj)
        {
            if (!(obj is Torus that))
                return false;

            // Only Data is compared, with its == operator; GetHashCode below hashes the same Data
            // and returns 0 when it is null.
            return Data == that.Data;
        }

        public override int GetHashCode()
        {
            return Data?.GetHashCode() ?? 0;
        }
        #endregion

        #region Undocumented

        public override void Validate()
        {
            Data.Validate();
        }
        #endregion
    }
}
