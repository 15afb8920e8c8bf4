using Autodesk.NativeInterop;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Base of the toolkit's input and output options: the data format of one side of a run.
    /// </summary>
    public abstract class Options
    {
        /// <summary>
        /// Data formats the toolkit reads and writes. Unknown is what a file name with no known
        /// extension maps to; it has no JSON form.
        /// </summary>
        public enum FormatType
        {
            Unknown,        // not recognised
            TTMESH,         // .ttmesh file
            TTMESH10,       // .ttmesh file, read straight into MESHAPI15 output
            MESHAPI,        // MeshAPI binary mesh buffer (MESH v1)
            MESHAPI15,      // MeshAPI binary mesh buffer, handed over directly when a handler is given
            BREPAPI,        // BRepAPI binary body buffer (BREP v1, or v2 for several bodies)
            BOUNDINGBOX,    // bounding box of the input
            DEBUGCHECKSUM,  // comparison of two checksums
            SAT,            // SAT, SAB, SMT and SMB files
        };

        /// <summary>
        /// Validates options as needed. Throws ValidationException on failure.
        /// </summary>
        public abstract void Validate();

        /// <summary>
        /// Type of data on this side of the run.
        /// </summary>
        public FormatType Type { get; set; }

        /// <summary>
        /// Serialize JSON representation; derived classes add their own keys to the object it
        /// returns.
        /// </summary>
        public virtual JObject ToJSON()
        {
            if (Type == FormatType.Unknown)
            {
                throw new JSONSerializeException("Cannot serialize with unknown data format.");
            }
            return new JObject
            {
                { "type", Type.ToString().ToLowerInvariant() }
            };
        }

        public override string ToString() => ToJSON().ToString();
    }
}
