/*
 * Reads and writes geometry whose content is held in a binary reference component, using
 * change-set JSON only, since the APS JSON methods throw NotSupportedException. BRep puts a fresh
 * DX.BRep in Data before calling the base parser. The base parser then updates that object's
 * ReferenceComp in place through a temporary BinaryReferenceComponent. Serialization wraps the
 * same reference back into a component, or writes an empty geometry object when the reference is
 * empty. BRepArray lists BRep objects under the BRep array id.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design
{
    /// <summary>
    /// Base for geometry held as a binary reference component; subclasses must set Data before
    /// parsing, since parsing sets the ReferenceComp of the existing Data.
    /// </summary>
    public abstract class BinaryGeometry : Geometry.Geometry
    {
        #region Constructors

        public BinaryGeometry() { }

        public BinaryGeometry(string json)
        {
            // Subclass constructor bodies run only after this call returns, so parsing cannot rely
            // on anything they set; BRep's parse override assigns Data itself.
            Parse(json);
        }

        public BinaryGeometry(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        #endregion

        #region Data

        /// <summary>
        /// Narrows the base Data to the binary type; the cast throws InvalidCastException if the
        /// base Data holds a value of another type.
        /// </summary>
        public new DX.BinaryGeometry Data
        {
            get => (DX.BinaryGeometry)base.Data;
            set => base.Data = value;
        }
        #endregion

        #region Parse Overrides

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions 1.0.0 and 2.0.0 share one layout; any other version string throws
            // JSONVersionException without touching Data.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    var jObject = (JObject)jsonToken;
                    // When the reference component key is absent, Data keeps whatever
                    // ReferenceComp it already had.
                    if (jObject.ContainsKeyOfType(DXTypes.Ids.BinaryReferenceComponent))
                    {
                        var referenceCompProp = jObject.LookupTypedProperty(DXTypes.Ids.BinaryReferenceComponent);
                        // Parsing gives the component a new data object, which then becomes this
                        // object's reference.
                        var referenceComp = new BinaryReferenceComponent()
                        {
                            Data = Data.ReferenceComp
                        };
                        referenceComp.ParseChangeSetJSON(referenceCompProp.Item1, referenceCompProp.Item2);
                        Data.ReferenceComp = referenceComp.Data;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure above is rethrown as JSONParseException with the original as its
                    // inner exception, including a token that is not a JObject or a null Data when
                    // the key is present.
                    throw new JSONParseException("Error parsing binary JSON.", ex);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }
        #endregion

        #region ToJSON Overrides

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            var resultObj = new JObject();
            // An empty reference is written as an empty "geometry" object instead of a reference
            // component, so parsing that output leaves ReferenceComp unchanged.
            if (Data.ReferenceComp.IsEmpty)
                resultObj["geometry"] = new JObject();
            else
            {
                var referenceComp = new BinaryReferenceComponent()
                {
                    Data = Data.ReferenceComp
                };
                resultObj[DXTypes.Ids.BinaryReferenceComponent.FullId] = referenceComp.ToChangeSetJSON();
            }

            return resultObj.ConditionallyType(TypeId, includeTypeId);
        }
        #endregion

        #region Overriden Object Methods

        public override bool Equals(object obj)
        {
            if (!(obj is BinaryGeometry that))
                return false;

            // Only Data is compared, with its == operator, and any BinaryGeometry subclass passes
            // the type test, not just the same subclass.
            return Data == that.Data;
        }
        #endregion

        #region APS Serialization overrides

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            // Both APS methods always throw, so binary geometry round-trips only through
            // change-set JSON.
            throw new System.NotSupportedException("APS JSON is not supported for binary geometry.");
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            throw new System.NotSupportedException("APS JSON is not supported for binary geometry.");
        }
        #endregion

        #region Undocumented

        public override void Validate()
        {
            Data.Validate();
        }
        #endregion
    }

    public class BRep : BinaryGeometry
    {
        #region Constructors

        public BRep() { }

        public BRep(string json) : base(json) { }

        public BRep(string version, JToken jsonToken) : base(version, jsonToken) { }

        #endregion

        #region Data

        public new DX.BRep Data
        {
            get => (DX.BRep)base.Data;
            set => base.Data = value;
        }
        #endregion

        #region TypeId

        /// <summary>
        /// Supplies the TypeId that ToChangeSetJSON passes along with the JSON.
        /// </summary>
        public override JSON.TypeId TypeId => DXTypes.Ids.BRep;

        #endregion

        #region ParseChangeSetJSON

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // A fresh DX.BRep replaces any existing Data before the base parser reads into its
            // ReferenceComp, so a parse never merges into earlier state. Because this assignment
            // runs before the base version check, even an unknown version leaves a new DX.BRep in
            // Data.
            Data = new DX.BRep();
            base.ParseChangeSetJSON(version, jsonToken);
        }
        #endregion
    }

    public class BRepArray : GeometryArray<BRep>
    {
        #region Constructors

        public BRepArray() { }

        public BRepArray(JToken jsonToken, string propName) : base(jsonToken, propName) { }
        #endregion

        #region Properties
        /// <summary>
        /// Property name under which BRep arrays are stored, taken from the BRep type's array id.
        /// </summary>
        public static string PropertyName => DXTypes.Ids.BRep.FullArrayId;
        #endregion
    }
}
