/*
 * Converts a point between its data object, which holds one position, and two JSON forms. The
 * changeset form stores the position under "position" inside an object keyed by the Point3d type
 * id, and the APS form stores it under "position" directly. Parsing wraps any failure in
 * JSONParseException, and serializing without data throws JSONSerializeException.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using DXDataType = Autodesk.GeometryPrimitives.Data.Point;

namespace Autodesk.GeometryPrimitives.IO.Geometry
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

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId => DXTypes.Ids.Point;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions other than 1.0.0 and 2.0.0 throw JSONVersionException, which is outside the
            // try and so is not wrapped.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // A token that is not a JObject fails this cast and is reported as a parse
                    // error by the catch below.
                    var point3DX = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.Point3d);
                    var position = new Math.Point3d(point3DX.propertyName, point3DX.jToken["position"]);

                    // Data is replaced only after the position has been read, so a failed parse
                    // leaves the earlier data in place.
                    Data = new DXDataType(position.Data);
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing point JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }

        }

        /// <summary>
        /// No version check here; the token must carry a position object that Point3d can read.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                var position = new Math.Point3d();
                position.ParseAPSJSON(jsonToken["position"]);

                Data = new DXDataType(position.Data);
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing point JSON.", e);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var position = new Math.Point3d() { Data = Data.Position };

            JObject changeSetJSON = new JObject();
            string point3dID = DXTypes.Ids.Point3d.FullId;
            changeSetJSON[point3dID] = new JObject() { ["position"] = position.ToChangeSetJSON() };
            return changeSetJSON.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var position = new Math.Point3d() { Data = Data.Position };

            var pointJson = new JObject()
            {
                ["position"] = position.ToAPSJSON()
            };
            return pointJson.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var point = obj as Point;

            if (point == null)
            {
                return false;
            }

            // Equality rests on the data objects' == operator; a null or non-Point argument gives
            // false.
            return Data == point.Data;
        }

        public override void Validate()
        {
            Data.Validate();
        }
    }
}
