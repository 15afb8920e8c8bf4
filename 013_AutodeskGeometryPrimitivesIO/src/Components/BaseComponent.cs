using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Components
{
    /// <summary>
    /// This class is the base of all non-geometry components.  It provides
    /// source ID as well as name and revision.
    /// </summary>
    public class BaseComponent : Base
    {
        /// <summary>
        /// The source ID corresponding to this component.
        /// </summary>
        public string? SourceId { get; set; } = string.Empty;

        /// <summary>
        /// The name of the component.
        /// </summary>
        public string? Name { get; set; } = string.Empty;

        /// <summary>
        /// The revision of the component.
        /// </summary>
        public string? Revision { get; set; } = string.Empty;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BaseComponent() { }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        /// <param name="json">A JSON string.</param>
        public BaseComponent(string json) : this() { Parse(json); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="jsonToken">JSON JObject.</param>
        public BaseComponent(string version, JToken jsonToken) : this() { Parse(version, jsonToken); }

        /// <summary>
        /// See <see cref="Base.TypeId"/>.
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.BaseComponent; }
        }

        /// <summary>
        /// See <see cref="Base.ParseChangeSetJSON(string, JToken)"/>.
        /// Grabs SourceId, Name and Revision off the input JSON object.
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
                    // Missing keys come back as null rather than throwing, but a missing
                    // "objectInfo" or string group throws when indexed and becomes a parse error.
                    this.SourceId = (string?)jsonToken["objectInfo"][JSON.DXTypes.Ids.String.FullId]["sourceId"];
                    this.Name = (string?)jsonToken["objectInfo"][JSON.DXTypes.Ids.String.FullId]["name"];
                    this.Revision = (string?)jsonToken["objectInfo"][JSON.DXTypes.Ids.String.FullId]["revision"];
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
        /// The derived types implement to provide their type-specific encodings.
        /// </summary>
        /// <param name="includeTypeId">If true, include the type id in the JSON otherwise don't.</param>
        /// <returns>The JSON string representation of the object as JObject.</returns>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Null fields are written as JSON nulls; here, unlike the binary reference, nothing is
            // replaced with an empty string.
            return new JObject() {
                ["objectInfo"] = new JObject() {
                     [JSON.DXTypes.Ids.String.FullId] = new JObject() {
                            ["sourceId"] = SourceId,
                            ["name"] = Name,
                            ["revision"] = Revision }}
                        }.ConditionallyType(this.TypeId, includeTypeId);
        }
    }
}
