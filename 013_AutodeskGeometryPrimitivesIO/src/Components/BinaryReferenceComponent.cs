using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Components
{
    /// <summary>
    /// This component decorates a reference to a binary buffer of data through an ID,
    /// a revision and ultimately indexing information.
    /// </summary>
    public class BinaryReferenceComponent : Base
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BinaryReferenceComponent() : base() { }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        /// <param name="json">A JSON string.</param>
        public BinaryReferenceComponent(string json) : this() { Parse(json); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="jsonToken">JSON JObject.</param>
        public BinaryReferenceComponent(string version, Newtonsoft.Json.Linq.JToken jsonToken) : this() { Parse(version, jsonToken); }

        /// <summary>
        /// Convenience property accessor for data as internal type.
        /// </summary>
        public new Data.DX.BinaryReferenceComponent Data
        {
            get { return (Data.DX.BinaryReferenceComponent)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// See <see cref="Base.TypeId"/>.
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.BinaryReferenceComponent; }
        }

        /// <summary>
        /// See <see cref="Base.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.
        /// </summary>
        /// <param name="version"><see cref="Base.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.</param>
        /// <param name="jsonToken"><see cref="Base.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.</param>
        internal override void ParseChangeSetJSON(string version, Newtonsoft.Json.Linq.JToken jsonToken)
        {
            // inspect for version matching and sort out translation as needed.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The id and revision fields are required only in structure: a missing leaf
                    // gives null, but a missing group throws.
                    string referenceId = (string)jsonToken["binary_reference"][JSON.DXTypes.Ids.String.FullId]["id"];
                    string revision = (string)jsonToken["binary_reference"][JSON.DXTypes.Ids.String.FullId]["revision"];
                    // Read from the Uint32 group into int, so a value above int.MaxValue fails the
                    // conversion and becomes a parse error. A missing end or start also throws,
                    // since it cannot be converted to int.
                    int end = (int)jsonToken["binary_reference"][JSON.DXTypes.Ids.Uint32.FullId]["end"];
                    int start = (int)jsonToken["binary_reference"][JSON.DXTypes.Ids.Uint32.FullId]["start"];
                    // Start and end are stored as given, and their order is not checked here.
                    this.Data = new Data.DX.BinaryReferenceComponent() { Id = referenceId, Revision = revision, Start = start, End=end };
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
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (this.Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            return new JObject() { 
                ["binary_reference"] = new JObject() {
                     [JSON.DXTypes.Ids.String.FullId] = new JObject() {
                            ["id"] = this.Data.Id ?? string.Empty,
                            ["revision"] = this.Data.Revision ?? string.Empty },
                     [JSON.DXTypes.Ids.Uint32.FullId] = new JObject() {   
                            ["end"] = this.Data.End,
                            ["start"] = this.Data.Start} }
                        }.ConditionallyType(this.TypeId, includeTypeId);

        }

        public override bool Equals(object obj)
        {
            var that = obj as BinaryReferenceComponent;

            if (that == null)
                return false;

            // Equality uses the == operator of the data type.
            return this.Data == that.Data;
        }
    }
}
