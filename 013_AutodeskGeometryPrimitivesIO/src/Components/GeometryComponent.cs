using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.Geometry;
using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Components
{
    /// <summary>
    /// This component wraps a primitive of any type.
    /// </summary>
    public class GeometryComponent : Base
    {
        /// <summary>
        /// The wrapped geometry primitive.
        /// </summary>
        public Geometry.Geometry? Geometry { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GeometryComponent() : base() { }

        /// <summary>
        /// Another primary constructor.
        /// </summary>
        /// <param name="geometry">An IO layer geometry.</param>
        public GeometryComponent(Geometry.Geometry geometry) : this() 
        {
            this.Geometry = geometry;
        }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        /// <param name="json">A JSON string.</param>
        public GeometryComponent(string json) : this() { Parse(json); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="jsonToken">JSON JObject.</param>
        public GeometryComponent(string version, JToken jsonToken) : this() { Parse(version, jsonToken); }

        /// <summary>
        /// See <see cref="Base.TypeId"/>.
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.GeometryComponent; }
        }

        /// <summary>
        /// See <see cref="Base.ParseChangeSetJSON(string, JToken)"/>.
        /// </summary>
        /// <param name="version"><see cref="Base.ParseChangeSetJSON(string, JToken)"/> for "version".</param>
        /// <param name="jsonToken"><see cref="Base.ParseChangeSetJSON(string, JToken)"/> for "jsonToken".</param>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // inspect for version matching and sort out translation as needed.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The object factory works out the wrapped geometry type from the contents of
                    // "geometry".
                    this.Geometry = JSON.ObjectFactory.ParseGeometry(jsonToken["geometry"]);
                }
                catch (Exception ex)
                {
                    throw new JSONParseException($"Error parsing \"{this.GetType().Name}\" JSON.", ex);
                }
            }
            else
            {
                throw new JSONVersionException($"Unknown version parsing \"{this.GetType().Name}\" JSON.");
            }
        }

        /// <summary>
        /// See <see cref="Base.ToChangeSetJSON(bool)"/>.
        /// </summary>
        /// <param name="includeTypeId"><see cref="Base.ToChangeSetJSON(bool)"/>.</param>
        /// <returns><see cref="Base.ToChangeSetJSON(bool)"/>.</returns>
        /// <exception cref="JSONSerializeException">No geometry primitive specified for the component.</exception>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (this.Geometry == null)
                throw new JSONSerializeException("No geometry primitive specified for the component.");

            // Nested under the full type id of the wrapped geometry, so a reader can tell which
            // type to build.
            return new JObject() {
                ["geometry"] = new JObject() {
                    [this.Geometry.TypeId.FullId] = this.Geometry.ToChangeSetJSON() }
                }.ConditionallyType(this.TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var that = obj as GeometryComponent;

            if (that == null)
                return false;

            // object.Equals treats two null geometries as equal and otherwise calls the geometry's
            // own Equals.
            return object.Equals(this.Geometry, that.Geometry);
        }
    }
}
