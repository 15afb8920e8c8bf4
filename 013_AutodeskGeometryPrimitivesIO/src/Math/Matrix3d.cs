/*
 * Wraps the core 4x4 matrix as a component that reads and writes two JSON shapes. In the
 * change-set shape the 16 values sit in an HFDM insert array keyed by the Float64 array id; in the
 * APS shape they form a plain "elements" array. Both serializers write the matrix row by row, and
 * parsing maps the flat index back the same way, so serializing and reparsing keeps each value in
 * place.
 */
using System;

using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Base = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;

    public class Matrix3d : Base
    {
        public Matrix3d() { }
        public Matrix3d(string json) => Parse(json);
        public Matrix3d(string version, JToken jsonToken) => Parse(version, jsonToken);

        public new Autodesk.GeometryUtilities.PrimitivesAPI.Matrix3d Data
        {
            get => (Autodesk.GeometryUtilities.PrimitivesAPI.Matrix3d)base.Data;
            set => base.Data = value;
        }
        public override TypeId TypeId => Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Matrix3d;

        #region Parse Methods
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Any other version throws JSONVersionException outside the try, so it is not wrapped
            // as a parse error.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // Data is replaced before the values are read, so a failure partway through
                    // leaves a partly filled matrix in place. When no matching array property
                    // exists, FromArrayObject returns an empty array and the new matrix stays as
                    // constructed.
                    Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Matrix3d();
                    JArray elements = jsonToken.FromArrayObject("elements", Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64);
                    // Flat index i goes to row i / 4, column i % 4; for example, i = 6 lands at
                    // row 1, column 2.
                    for (int i = 0; i < elements.Count; i++)
                        Data[i / 4, i % 4] = (double)elements[i];
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing matrix44 JSON.", ex); }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Matrix3d();
                JArray elements = (JArray)jsonToken["elements"];
                for (int i = 0; i < elements.Count; i++)
                    Data[i / 4, i % 4] = (double)elements[i];
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing matrix44 JSON.", ex); }
        }
        #endregion

        #region Serialization Methods
        /// <summary>
        /// Null Data throws JSONSerializeException. Otherwise the values become {arrayKey:
        /// {"elements": {"insert": [[0, [16 values]]]}}}, and the type id key is added only when
        /// includeTypeId is true.
        /// </summary>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : MatrixToJArray().ToArrayObject("elements", Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64).ConditionallyType(TypeId, includeTypeId);

        internal override JObject ToAPSJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject() { ["elements"] = MatrixToJArray() }.ConditionallyType(TypeId, includeTypeId);

        private JArray MatrixToJArray()
        {
            JArray array = new JArray();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                    array.Add(Data[row, col]);
            return array;
        }
        #endregion

        #region Equality Methods
        public override bool Equals(object obj)
        {
            Matrix3d other = obj as Matrix3d;
            if (other is null) return false;
            return Data == other.Data;
        }
        #endregion

        # region Data Integrity
        public bool IsValid => Data is not null && Data.IsValid;
        #endregion
    }
}
