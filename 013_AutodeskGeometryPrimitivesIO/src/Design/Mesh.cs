using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    /// <summary>
    /// This class is a wrapper of serialized binary data.
    /// </summary>
    public class Mesh : BinaryGeometry
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Mesh() : base() { }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        public Mesh(string json) : base(json) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="jsonToken">JSON JObject.</param>
        public Mesh(string version, JToken jsonToken) : base(version, jsonToken) { }

        /// <summary>
        /// Convenience property accessor for data as internal type.
        /// </summary>
        public new Data.DX.Mesh Data
        {
            // The cast throws if Data holds another data type.
            get { return (Data.DX.Mesh)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// See <see cref="Base.TypeId"/>.
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.Mesh; }
        }

        /// <summary>
        /// <see cref="Geometry.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.
        /// </summary>
        /// <param name="version"><see cref="Geometry.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.</param>
        /// <param name="jsonToken"><see cref="Geometry.ParseChangeSetJSON(string, Newtonsoft.Json.Linq.JToken)"/>.</param>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Data is set to an empty mesh before the base parse, which works on the existing Data
            // instead of creating one.
            this.Data = new Data.DX.Mesh();

            base.ParseChangeSetJSON(version, jsonToken);
        }
    }
}
