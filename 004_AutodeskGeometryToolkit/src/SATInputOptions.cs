using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Input options for SAT-family sources (.sat, .sab, .smt, .smb): files by path, or in-memory
    /// buffers when IsBuffer is set.
    /// </summary>
    public class SATInputOptions : InputOptions
    {
        /// <summary>
        /// Gets or sets the list of sources: file paths, or buffer names when IsBuffer is set.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();

        /// <summary>
        /// Gets or sets the options for tessellating the bodies when the output is a mesh.
        /// </summary>
        public BRepToMeshOptions BRepToMeshOptions { get; set; }

        /// <summary>
        /// Gets or sets per-source information passed through to the engine.
        /// </summary>
        public List<SourceInfo> SourceInfos { get; set; }

        /// <summary>
        /// When this is true, each Source Name is a key into the toolkit's input buffers, not a path.
        /// </summary>
        public bool IsBuffer { get; set; }

        public SATInputOptions()
        {
            this.Type = FormatType.SAT;
        }

        public SATInputOptions(List<Source> sources)
        {
            this.Type = FormatType.SAT;
            this.Sources = sources;
        }

        public override JObject ToJSON()
        {
            var jObj = base.ToJSON();
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source.");
            }
            jObj["sources"] = this.Sources.ToJArray();
            if (this.BRepToMeshOptions != null)
            {
                jObj["brep-to-mesh-options"] = this.BRepToMeshOptions.ToJSON();
            }
            if (this.IsBuffer)
            {
                jObj["is-buffer"] = true;
            }
            return jObj;
        }

        /// <summary>
        /// Only the source names are checked: a missing file is reported by the engine for that
        /// source alone, so the other sources of a batch still run.
        /// </summary>
        public override void Validate()
        {
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new ValidationException("SATInputOptions: property \"Sources\" is required.");
            }
            foreach (Source source in this.Sources)
            {
                if (String.IsNullOrWhiteSpace(source.Name))
                {
                    throw new ValidationException("SATInputOptions: source name cannot be null or empty.");
                }
            }
        }
    }
}
