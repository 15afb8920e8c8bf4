/*
 * Wraps a design point as a geometry object and converts it to and from change-set JSON, where the
 * point's encoding sits under geometry, then the Point type id, then position. Parsing builds a
 * temporary IO Point from that nested token and keeps only its position. Serializing wraps
 * Data.Geometry in a Point and nests its JSON under the same keys, so the two methods must agree
 * on that key path.
 */
using System;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.JSON;
using Autodesk.GeometryPrimitives.IO.Geometry;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    public class DesignPoint : Autodesk.GeometryPrimitives.IO.Geometry.Geometry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DesignPoint() : base() { }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        public DesignPoint(string json) : base()
        {
            // Goes through Base.Parse(string), which turns a malformed string into
            // JSONParseException and then parses with this type's own TypeId.Version.
            this.Parse(json);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DesignPoint(string version, JToken jsonToken) : base()
        {
            this.Parse(version, jsonToken);
        }

        /// <summary>
        /// Convenience property accessor for data as internal type.
        /// </summary>
        public new Data.DX.DesignPoint Data
        {
            // The explicit cast throws InvalidCastException if base.Data holds some other data
            // type; a null base.Data comes back as null.
            get { return (Data.DX.DesignPoint)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// <see cref="Base"/>
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.DesignPoint; }
        }

        /// <summary>
        /// See <see cref=" Geometry.ParseChangeSetJSON(string, JToken)"/>.
        /// </summary>
        /// <param name="version"><see cref=" Geometry.ParseChangeSetJSON(string, JToken)"/></param>
        /// <param name="jsonToken"><see cref=" Geometry.ParseChangeSetJSON(string, JToken)"/></param>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Only versions 1.0.0 and 2.0.0 are read; the check sits outside the try, so a
            // JSONVersionException reaches the caller unwrapped.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try 
                {
                    // LookupTypedProperty is handed the Point type id and yields a pair; both
                    // parts go to the Point constructor, the second narrowed to its position
                    // entry, matching the nesting that ToChangeSetJSON writes.
                    var point = ((JObject)jsonToken["geometry"]).LookupTypedProperty(JSON.DXTypes.Ids.Point);
                    Autodesk.GeometryPrimitives.IO.Geometry.Point pt = new Autodesk.GeometryPrimitives.IO.Geometry.Point( point.Item1, point.Item2["position"]);
                    this.Data = new Data.DX.DesignPoint( pt.Data.Position );
                }
                catch (Exception ex)
                {
                    // Any failure in the lookup, the cast or the Point parse is rethrown as
                    // JSONParseException, with the cause kept as inner exception.
                    throw new JSONParseException("Error parsing design point JSON.", ex);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + this.GetType().Name + "\" JSON.");
            }

        }

        /// <summary>
        /// See <see cref="Geometry.ToChangeSetJSON(bool)"/>.
        /// </summary>
        /// <param name="includeTypeId">See <see cref="Geometry.ToChangeSetJSON(bool)"/>.</param>
        /// <returns><see cref="Geometry.ToChangeSetJSON(bool)"/>.</returns>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (this.Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var point = new Autodesk.GeometryPrimitives.IO.Geometry.Point() { Data = this.Data.Geometry };

            return new JObject() {
                        ["geometry"] = new JObject() {
                                         [JSON.DXTypes.Ids.Point.FullId] = new JObject() {
                                                                              ["position"] = point.ToChangeSetJSON() }}
                    }.ConditionallyType(this.TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var that = obj as DesignPoint;

            if (that == null)
                return false;

            // Equality compares Data with ==; null or any object that is not a DesignPoint is
            // unequal.
            return this.Data == that.Data;
        }

        public override void Validate()
        {
            this.Data.Validate();
        }
    }
}
