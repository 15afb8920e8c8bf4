/*
 * Converts 2D points and vectors between the PrimitivesAPI values kept in the base class's Data
 * and two JSON shapes. The change-set shape nests x and y under the Float64 type-id key and is
 * read for two versions. The APS shape puts x and y at the top level. Reading wraps any failure in
 * JSONParseException. Writing throws JSONSerializeException when Data is null.
 */
using System;

using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Base = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;

    /// <summary>
    /// Converts a 2D point held in Data to and from JSON with x and y as doubles, in the layout of
    /// Point3d.
    /// </summary>
    public class Point2d : Base
    {
        public Point2d() { }
        public Point2d(string json) => Parse(json);
        public Point2d(string version, JToken jsonToken) => Parse(version, jsonToken);

        /// <summary>
        /// Hides the base's untyped Data with a typed view; the getter casts, so a base Data of
        /// another non-null type throws InvalidCastException on read.
        /// </summary>
        public new Autodesk.GeometryUtilities.PrimitivesAPI.Point2d Data
        {
            get => (Autodesk.GeometryUtilities.PrimitivesAPI.Point2d)base.Data;
            set => base.Data = value;
        }
        public override TypeId TypeId => DXTypes.Ids.Point2d;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions 1.0.0 and 2.0.0 share one layout; any other version string throws
            // JSONVersionException before the token is read.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // Example: a token whose Float64 key holds {"x": 1.5, "y": -2} gives
                    // Point2d(1.5, -2.0); a missing key or a value that cannot cast to double
                    // throws, and the catch rethrows it as JSONParseException with the cause
                    // inside.
                    Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Point2d(
                        (double)jsonToken[DXTypes.Ids.Float64.FullId]["x"],
                        (double)jsonToken[DXTypes.Ids.Float64.FullId]["y"]);
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing point2d JSON.", ex); }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                // The APS shape has no type-id wrapper, so x and y are read straight from the
                // token.
                Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Point2d((double)jsonToken["x"], (double)jsonToken["y"]);
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing point2d JSON.", ex); }
        }

        /// <summary>
        /// The null check comes first, so a Data-less wrapper never writes a partial object; the
        /// output nests x and y the same way ParseChangeSetJSON reads them.
        /// </summary>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject()
            {
                [DXTypes.Ids.Float64.FullId] = new JObject() { ["x"] = Data.X, ["y"] = Data.Y }
            }.ConditionallyType(TypeId, includeTypeId);

        internal override JObject ToAPSJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject() { ["x"] = Data.X, ["y"] = Data.Y }.ConditionallyType(TypeId, includeTypeId);

        /// <summary>
        /// Two wrappers are equal when their Data compare equal with ==; a Vector2d never equals a
        /// Point2d because the type test fails first.
        /// </summary>
        public override bool Equals(object obj) => obj is Point2d other && Data == other.Data;
    }

    /// <summary>
    /// Converts a 2D vector held in Data to and from JSON, in the layout of Point2d.
    /// </summary>
    public class Vector2d : Base
    {
        public Vector2d() { }
        public Vector2d(string json) => Parse(json);
        public Vector2d(string version, JToken jsonToken) => Parse(version, jsonToken);

        /// <summary>
        /// Same typed view as Point2d.Data; reading a base Data of another non-null type throws
        /// InvalidCastException.
        /// </summary>
        public new Autodesk.GeometryUtilities.PrimitivesAPI.Vector2d Data
        {
            get => (Autodesk.GeometryUtilities.PrimitivesAPI.Vector2d)base.Data;
            set => base.Data = value;
        }
        public override TypeId TypeId => DXTypes.Ids.Vector2d;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Same version rule and nested layout as Point2d.ParseChangeSetJSON, so the two types
            // differ only in the value they build and their TypeId.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Vector2d(
                        (double)jsonToken[DXTypes.Ids.Float64.FullId]["x"],
                        (double)jsonToken[DXTypes.Ids.Float64.FullId]["y"]);
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing vector2d JSON.", ex); }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                Data = new Autodesk.GeometryUtilities.PrimitivesAPI.Vector2d((double)jsonToken["x"], (double)jsonToken["y"]);
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing vector2d JSON.", ex); }
        }

        /// <summary>
        /// Null Data throws rather than writing an empty vector.
        /// </summary>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject()
            {
                [DXTypes.Ids.Float64.FullId] = new JObject() { ["x"] = Data.X, ["y"] = Data.Y }
            }.ConditionallyType(TypeId, includeTypeId);

        internal override JObject ToAPSJSON(bool includeTypeId = false) => Data is null
            ? throw new JSONSerializeException("Null data object on serialization.")
            : new JObject() { ["x"] = Data.X, ["y"] = Data.Y }.ConditionallyType(TypeId, includeTypeId);

        /// <summary>
        /// Equal only to another Vector2d whose Data compares equal with ==.
        /// </summary>
        public override bool Equals(object obj) => obj is Vector2d other && Data == other.Data;
    }
}
