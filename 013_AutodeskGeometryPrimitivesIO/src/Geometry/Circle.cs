/*
 * Converts a circle between its data object and two JSON layouts. The center is handled by the
 * Point3d reader and writer, the normal and radius by Vector3d, and the parameter range by
 * ParamRange. Their results go straight into the circle data constructor, and the range is set
 * afterwards. The change-set layout groups values by type id, with normal and radius sharing the
 * Vector3d group and its version; the flat layout puts all four values under plain names.
 */
using System;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Data = Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    using Data;
    using JSON;

    public class Circle : Curve
    {
        public Circle()
        {
        }

        public Circle(string json)
        {
            Parse(json);
        }

        public Circle(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        /// <summary>
        /// Narrowed view of base.Data; the cast throws if the base holds another geometry type.
        /// </summary>
        public new Data.Circle Data
        {
            get { return (Data.Circle)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId
        {
            get { return DXTypes.Ids.Circle; }
        }

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Both accepted versions share one layout. An unknown version throws
            // JSONVersionException directly, because it is raised outside the try.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // A token that is not a JSON object makes this cast throw, and the catch wraps
                    // that in JSONParseException.
                    JObject? jObject = (JObject?)jsonToken;

                    var (rangeVersion, rangeToken) = jObject.LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRange = new ParamRange(rangeVersion, rangeToken["range"]);

                    var (pointVersion, pointToken) = jObject.LookupTypedProperty(DXTypes.Ids.Point3d);
                    var center = new Math.Point3d(pointVersion, pointToken["center"]);

                    // Normal and radius are both Vector3d values, so they live in one group and
                    // are parsed with the same stored version.
                    var (vectorVersion, vectorToken) = jObject.LookupTypedProperty(DXTypes.Ids.Vector3d);
                    var normal = new Math.Vector3d(vectorVersion, vectorToken["normal"]);
                    var radius = new Math.Vector3d(vectorVersion, vectorToken["radius"]);

                    // Range is not a constructor argument, so the initializer sets it after the
                    // circle is built from center, normal and radius.
                    Data = new(center.Data, normal.Data, radius.Data)
                    {
                        Range = uRange.Data
                    };
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing circle JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        /// <summary>
        /// Flat layout: there is no version check, and each component reads its own named property;
        /// any failure is rethrown as JSONParseException.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                var uRange = new ParamRange();
                uRange.ParseAPSJSON(jsonToken["range"]);

                var center = new Math.Point3d();
                center.ParseAPSJSON(jsonToken["center"]);

                var normal = new Math.Vector3d();
                normal.ParseAPSJSON(jsonToken["normal"]);

                var radius = new Math.Vector3d();
                radius.ParseAPSJSON(jsonToken["radius"]);

                Data = new(center.Data, normal.Data, radius.Data)
                {
                    Range = uRange.Data
                };
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing circle JSON.", e);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }
            var uRange = new ParamRange()
            {
                Data = Data.Range
            };
            var center = new Math.Point3d()
            {
                Data = Data.Center
            };
            var normal = new Math.Vector3d()
            {
                Data = Data.Normal
            };
            var radius = new Math.Vector3d()
            {
                Data = Data.Radius
            };

            // Each group is keyed by its type's full id; these are the groups ParseChangeSetJSON
            // finds with LookupTypedProperty.
            JObject jObject = new();
            jObject[DXTypes.Ids.ParamRange.FullId] = new JObject()
            {
                ["range"] = uRange.ToChangeSetJSON(false)
            };

            jObject[DXTypes.Ids.Point3d.FullId] = new JObject()
            {
                ["center"] = center.ToChangeSetJSON(false)
            };

            // Normal and radius share one Vector3d group, matching the single lookup the parser
            // makes for both.
            jObject[DXTypes.Ids.Vector3d.FullId] = new JObject()
            {
                ["normal"] = normal.ToChangeSetJSON(false),
                ["radius"] = radius.ToChangeSetJSON(false)
            };
            return jObject.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }
            var uRange = new ParamRange()
            {
                Data = Data.Range
            };
            var center = new Math.Point3d()
            {
                Data = Data.Center
            };
            var normal = new Math.Vector3d()
            {
                Data = Data.Normal
            };
            var radius = new Math.Vector3d()
            {
                Data = Data.Radius
            };
            // Flat layout: four plain properties, each written without its own type id; only the
            // outer object may get one.
            return new JObject()
            {
                ["range"] = uRange.ToAPSJSON(false),
                ["center"] = center.ToAPSJSON(false),
                ["normal"] = normal.ToAPSJSON(false),
                ["radius"] = radius.ToAPSJSON(false)
            }.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// True only for another Circle whose Data compares equal with ==.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not Circle circle)
            {
                return false;
            }

            return this.Data == circle.Data;
        }

        public override void Validate()
        {
            this.Data.Validate();
        }
    }
}
