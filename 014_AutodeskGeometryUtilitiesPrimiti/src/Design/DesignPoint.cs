/*
 * Converts a design point to and from change-set JSON, where the position is nested under
 * "geometry", then the Point type id, then "position"; APS JSON is not supported. Parsing builds a
 * Point from that nested token and keeps only its position. Serialization rebuilds the same
 * nesting from Data.Geometry.
 */
using DXTypes = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Point = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry.Point;

    public class DesignPoint : Geometry.Geometry
    {
        #region Constructors

        public DesignPoint() { }

        public DesignPoint(string json)
        {
            Parse(json);
        }

        public DesignPoint(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        #endregion

        #region Data

        public new DX.DesignPoint Data
        {
            get => (DX.DesignPoint)base.Data;
            set => base.Data = value;
        }
        #endregion

        #region Geometry Overrides

        public override TypeId TypeId => DXTypes.Ids.DesignPoint;

        #endregion

        #region Parse

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions 1.0.0 and 2.0.0 are read the same way, and any other version throws
            // JSONVersionException.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // Expects jsonToken["geometry"] to be an object holding a Point-typed
                    // property; the two parts of the lookup result are handed to the Point
                    // constructor.
                    var pointProp = ((JObject)jsonToken["geometry"]).LookupTypedProperty(DXTypes.Ids.Point);
                    var point = new Point(pointProp.Item1, pointProp.Item2["position"]);
                    // Only the parsed point's position is kept, and a new DX.DesignPoint built
                    // from it replaces any previous Data.
                    Data = new DX.DesignPoint(point.Data.Position);
                }
                catch (System.Exception ex)
                {
                    // Any exception raised while reading above is wrapped in JSONParseException,
                    // with the original kept as the inner exception.
                    throw new JSONParseException("Error parsing design point JSON.", ex);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }
        #endregion

        #region ToJSON

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Null Data is rejected up front with JSONSerializeException instead of failing inside
            // the nesting below.
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");
            // Data.Geometry is wrapped in a Point only to reuse its serializer; its JSON goes
            // under "position", where ParseChangeSetJSON reads it back.
            var point = new Point() { Data = Data.Geometry };
            var result = new JObject
            {
                ["geometry"] = new JObject
                {
                    [DXTypes.Ids.Point.FullId] = new JObject
                    {
                        ["position"] = point.ToChangeSetJSON()
                    }
                }
            };

            return result.ConditionallyType(TypeId, includeTypeId);
        }

        #endregion

        #region Object Overrides

        public override bool Equals(object obj)
        {
            if (!(obj is DesignPoint that))
                return false;

            // Only Data is compared, using its == operator.
            return Data == that.Data;
        }
        #endregion

        #region APS Serialization overrides

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            // Both APS methods always throw NotSupportedException for this type.
            throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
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
