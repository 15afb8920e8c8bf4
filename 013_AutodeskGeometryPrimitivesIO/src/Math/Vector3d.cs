/*
 * Wraps the core 3D vector as a component and converts it to and from two JSON shapes. In the
 * change-set shape, x, y and z live under a key equal to the Float64 type id's FullId; in the APS
 * shape they sit at the top level. Each parse method reads exactly the keys its matching
 * serializer writes.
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

    public class Vector3d : Base
    {
        public Vector3d() { }
        public Vector3d(string json) => Parse(json);
        public Vector3d(string version, JToken jsonToken) => Parse(version, jsonToken);

        public new Autodesk.GeometryUtilities.PrimitivesAPI.Vector3d Data
        {
            get => (Autodesk.GeometryUtilities.PrimitivesAPI.Vector3d)base.Data;
            set => base.Data = value;
        }
        public override TypeId TypeId => Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Vector3d;

        #region Parse Methods
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions other than "1.0.0" and "2.0.0" throw JSONVersionException directly rather
            // than going through the catch.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // Because the initializer completes before Data is assigned, a failed read
                    // leaves the existing vector untouched. A missing key makes the indexer or the
                    // double cast throw, which surfaces as JSONParseException.
                    Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Vector3d()
                    {
                        X = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["x"],
                        Y = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["y"],
                        Z = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["z"]
                    };
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing vector3d JSON.", ex); }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                // The APS shape has no wrapper key, so x, y and z are read straight from the
                // token; the same failure handling applies.
                Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Vector3d()
                {
                    X = (double)jsonToken["x"],
                    Y = (double)jsonToken["y"],
                    Z = (double)jsonToken["z"]
                };
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing vector3d JSON.", ex); }
        }
        #endregion

        #region Serialization Methods
        /// <summary>
        /// A vector (0, 0, 1) becomes {FullId: {"x": 0, "y": 0, "z": 1}}, with the type id key
        /// added only when includeTypeId is true.
        /// </summary>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject()
            {
                [Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId] = new JObject()
                {
                    ["x"] = Data.X,
                    ["y"] = Data.Y,
                    ["z"] = Data.Z,
                }
            }.ConditionallyType(TypeId, includeTypeId);

        internal override JObject ToAPSJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject()
            {
                ["x"] = Data.X,
                ["y"] = Data.Y,
                ["z"] = Data.Z,
            }.ConditionallyType(TypeId, includeTypeId);
        #endregion

        #region Equality Methods
        public override bool Equals(object obj)
        {
            Vector3d other = obj as Vector3d;
            if (other is null) return false;
            return Data == other.Data;
        }
        #endregion

        # region Data Integrity
        /// <summary>
        /// False when Data is null; otherwise the answer comes from the core vector's own IsValid.
        /// </summary>
        public bool IsValid => Data is not null && Data.IsValid;
        #endregion
    }
}
