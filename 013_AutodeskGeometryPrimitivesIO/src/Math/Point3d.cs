/*
 * Wraps the core 3D point as a component with two JSON shapes. The change-set shape nests x, y and
 * z inside an object keyed by the Float64 type id's FullId, while the APS shape puts them directly
 * on the object. Parsing reads the same keys that serialization writes, so a point round-trips
 * through either shape.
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

    public class Point3d : Base
    {
        public Point3d() { }
        public Point3d(string json) => Parse(json);
        public Point3d(string version, JToken jsonToken) => Parse(version, jsonToken);

        public new Autodesk.GeometryUtilities.PrimitivesAPI.Point3d Data
        {
            get => (Autodesk.GeometryUtilities.PrimitivesAPI.Point3d)base.Data;
            set => base.Data = value;
        }
        public override TypeId TypeId => Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Point3d;

        #region Parse Methods
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Only versions "1.0.0" and "2.0.0" are read; any other throws JSONVersionException,
            // which the catch below does not wrap.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The object initializer builds the point before assigning it, so if any
                    // coordinate read fails, Data keeps its previous value. A missing Float64 key
                    // or coordinate makes the lookup or the double cast throw, which is rethrown
                    // as JSONParseException with the original as inner exception.
                    Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Point3d()
                    {
                        X = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["x"],
                        Y = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["y"],
                        Z = (double)jsonToken[Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids.Float64.FullId]["z"]
                    };
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing point3d JSON.", ex); }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Point3d()
                {
                    X = (double)jsonToken["x"],
                    Y = (double)jsonToken["y"],
                    Z = (double)jsonToken["z"]
                };
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing point3d JSON.", ex); }
        }
        #endregion

        #region Serialization Methods
        /// <summary>
        /// For a point (1, 2, 3) this yields {FullId: {"x": 1, "y": 2, "z": 3}}, plus the type id
        /// key when includeTypeId is true. Null Data throws JSONSerializeException instead.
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
            // Returns false for null or for any object that is not this wrapper type. Otherwise it
            // defers to the == operator of the core Point3d on the two Data values.
            Point3d other = obj as Point3d;
            if (other is null) return false;
            return Data == other.Data;
        }
        #endregion

        # region Data Integrity
        public bool IsValid => Data is not null && Data.IsValid;
        #endregion
    }
}
