/*
 * Wraps BRep data for JSON reading and writing, reusing BinaryGeometry for the changeset format
 * and reporting the BRep type id.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using DXDataType = Autodesk.GeometryPrimitives.Data.DX.BRep;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    public class BRep : BinaryGeometry
    {
        public BRep()
        {
        }

        public BRep(string json) : base(json)
        {
        }

        public BRep(string version, JToken jsonToken) : base(version, jsonToken)
        {
        }

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId => DXTypes.Ids.BRep;

        // Query geometry component of changeset
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Base parsing reads Data.ReferenceComp, so a fresh BRep data object must be in place
            // first; any earlier data is discarded.
            Data = new DXDataType();
            base.ParseChangeSetJSON(version, jsonToken);
        }
    }
}
