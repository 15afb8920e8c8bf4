using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Abstract class to serve as base class for consumer and producer options.
    /// </summary>
    public abstract class Options
    {
        /// <summary>
        /// Format (or file) types. Auto-detect if unknown.
        /// </summary>
        public enum FormatType
        {
            Unknown,        // detect
            ATFX,           // atfx files
            DX,             // DX bundle
            DX_UPDATE,      // updates to existing design bundle
            GLTF,           // 3d gltf files
            IFC,            // ifc files
            INVENTORFILE,   // IAM/IDV/IPT - exported version of files for consumption by other applications
            MULTI,          // design bundle from Download WebSDK
            STEP,           // STP, STEP
            SVF,            // svf from forge
            TTMESH,         // TTMesh file from Forge
            OBJ,            // OBJ 3d files
            XML,            // xml from forge
            SAT,            // SAT FILE, SMT FILE, SMB FILE, SAB FILE
            USD,            // USD from forge
        };

        /// <summary>
        /// Validates options as needed. Throws exception on failure.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.GeneralException"></exception>
        public abstract void Validate();

        /// <summary>
        /// Type of data being translated
        /// </summary>
        public FormatType Type { get; set; }

        /// <summary>
        /// Serialize JSON representation.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Autodesk.DesignTranslator.JSONSerializeException"></exception>
        public virtual JObject ToJSON()
        {
            // The "type" field must name a concrete format. Unknown only means "detect", so it has
            // no JSON form and is refused here.
            if (Type == FormatType.Unknown)
            {
                throw new JSONSerializeException("Cannot serialize with unknown data format.");
            }

            // Derived classes call this first and add their own keys to the object it returns.
            return new JObject
            {
                { "type", Utilities.ToStringRep(Type) }
            };
        }

        /// <summary>
        /// ToString goes through ToJSON, so it throws JSONSerializeException while Type is still
        /// Unknown.
        /// </summary>
        public override string ToString() => ToJSON().ToString();
    }
}
