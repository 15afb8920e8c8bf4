/*
 * Converts a helix curve between its core geometry object and two JSON layouts: the changeset
 * format, with fields grouped under value type ids, and the flat APS format. Parsing builds the
 * range, axis point, start point and axis through the IO math components and constructs the core
 * helix from them with pitch, turns and taper. It then sets the helix's range and its spiral and
 * tapered flags, and serializing reverses this from Data. The two parsers treat missing scalars
 * differently: the changeset path falls back to defaults, while the APS path requires pitch, turns
 * and taper. Parse failures are rethrown as JSONParseException.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json.Linq;

using DXHelix = Autodesk.GeometryUtilities.PrimitivesAPI.Helix;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;

// Declared here to win over the core type of this name in the enclosing namespace.
using Point3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Point3d;

using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

/// <summary>
/// Class for serializing/deserializing helices.
/// </summary>
public class Helix : Curve
{
    /// <summary>
    /// Constructor for serializing a helix.
    /// </summary>
    public Helix() : base() { }

    /// <summary>
    /// Constructor for deserializing a helix.
    /// </summary>
    public Helix(string json) : base() => Parse(json);

    /// <summary>
    /// Constructor for deserializing a helix.
    /// </summary>
    public Helix(string version, JToken jsonToken) : base() => Parse(version, jsonToken);


    /// <summary>
    /// Helix curve containing the DX data.
    /// </summary>
    public new DXHelix Data
    {
        get
        {
            // Casts the base storage, so base.Data must hold a DXHelix or be null; any other
            // geometry stored there makes this getter throw InvalidCastException.
            return (DXHelix)base.Data;
        }
        set
        {
            base.Data = value;
        }
    }

    /// <summary>
    /// The TypeId for a Helix component.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.Helix;

    /// <summary>
    /// Parse a JToken reference in over the changeset format.
    /// </summary>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        // The version test sits outside the try, so an unknown version reaches callers as
        // JSONVersionException instead of being wrapped as a parse error.
        if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
        {
            try
            {
                var obj = (JObject)jsonToken;
                (string typeName, JToken jToken) rangeObj = obj.LookupTypedProperty(DXTypes.Ids.ParamRange);
                // Unlike the scalars below, the range, both points and the axis have no defaults
                // and are read from their typed groups.
                var pRange = new ParamRange(rangeObj.typeName, rangeObj.jToken["range"]);

                (string typeName, JToken jToken) ptObj = obj.LookupTypedProperty(DXTypes.Ids.Point3d);
                var axisPt = new Point3d(ptObj.typeName, ptObj.jToken["axisPoint"]);
                var startPt = new Point3d(ptObj.typeName, ptObj.jToken["startPoint"]);

                (string typeName, JToken jToken) axisObj = obj.LookupTypedProperty(DXTypes.Ids.Vector3d);
                var axis = new Vector3d(axisObj.typeName, axisObj.jToken["axis"]);

                // The Float64 and Bool groups are optional. If a group is absent or is not an
                // object, the as-cast yields null and the defaults apply. If a single key is
                // missing or JSON null, the nullable cast yields null and ?? supplies its default.
                // For example, a group holding only pitch 2.5 gives pitch 2.5, turns 1.0 and taper
                // 0.0.
                var dblObj = obj[DXTypes.Ids.Float64.FullId] as JObject;
                double pitch = dblObj != null ? (double?)dblObj["pitch"] ?? 0.0 : 0.0;
                double turns = dblObj != null ? (double?)dblObj["turns"] ?? 1.0 : 1.0;
                double taper = dblObj != null ? (double?)dblObj["taper"] ?? 0.0 : 0.0;

                // The flags default to false by the same rules, so JSON without the Bool group
                // still parses as a non-spiral, non-tapered helix.
                var boolObj = obj[DXTypes.Ids.Bool.FullId] as JObject;
                var isSpiral = boolObj != null ? (bool?)boolObj["isSpiral"] ?? false : false;
                var isTapered = boolObj != null ? (bool?)boolObj["isTapered"] ?? false : false;

                // The constructor takes only the axis point, axis, start point and the three
                // scalars; the range and both flags are assigned after the object exists.
                Data = new DXHelix(axisPt.Data, axis.Data, startPt.Data, pitch, turns, taper)
                {
                    Range = pRange.Data,
                };
                Data.IsSpiral = isSpiral;
                Data.IsTapered = isTapered;
            }
            catch (Exception e)
            {
                throw new JSONParseException($"Error parsing helix JSON.", e);
            }
        }
        else
        {
            throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
        }
    }

    /// <summary>
    /// Parse a JToken in over the APS geometry JSON format.  
    /// </summary>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
        try
        {
            var pRange = new ParamRange();
            pRange.ParseAPSJSON(jsonToken["range"]);

            var axisPt = new Point3d();
            axisPt.ParseAPSJSON(jsonToken["axisPoint"]);

            var startPt = new Point3d();
            startPt.ParseAPSJSON(jsonToken["startPoint"]);

            var axis = new Vector3d();
            axis.ParseAPSJSON(jsonToken["axis"]);

            // Here pitch, turns and taper have no defaults: a missing or null value makes the
            // double cast throw, and the catch reports it as a parse error. The flags, by
            // contrast, still default to false.
            var pitch = (double)jsonToken["pitch"];
            var turns = (double)jsonToken["turns"];
            var taper = (double)jsonToken["taper"];

            var isSpiral = (bool?)jsonToken["isSpiral"] ?? false;
            var isTapered = (bool?)jsonToken["isTapered"] ?? false;

            Data = new DXHelix(axisPt.Data, axis.Data, startPt.Data, pitch, turns, taper)
            {
                Range = pRange.Data,
            };
            Data.IsSpiral = isSpiral;
            Data.IsTapered = isTapered;
        }
        catch (Exception e)
        {
            throw new JSONParseException($"Error parsing helix JSON.", e);
        }
    }

    /// <summary>
    /// Serialize a JToken reference in over the changeset format.
    /// </summary>  
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        // Serialization cannot proceed without Data, so the method fails early with
        // JSONSerializeException.
        if (Data == null) { throw new JSONSerializeException($"Null data object on serialization."); }

        var pRange = new ParamRange() { Data = Data.Range };
        var axisPt = new Point3d() { Data = Data.AxisPoint };
        var startPt = new Point3d() { Data = Data.StartPoint };
        var axis = new Vector3d() { Data = Data.Axis };
        // Every group and key is written unconditionally, with no schema branch. The output
        // therefore carries every value the changeset parser reads, and none of its defaults are
        // needed when reading it back.
        var result = new JObject()
        {
            [DXTypes.Ids.ParamRange.FullId] = new JObject()
            {
                ["range"] = pRange.ToChangeSetJSON(),
            },
            [DXTypes.Ids.Point3d.FullId] = new JObject()
            {
                ["axisPoint"] = axisPt.ToChangeSetJSON(),
                ["startPoint"] = startPt.ToChangeSetJSON(),
            },
            [DXTypes.Ids.Vector3d.FullId] = new JObject()
            {
                ["axis"] = axis.ToChangeSetJSON(),
            },
            [DXTypes.Ids.Float64.FullId] = new JObject()
            {
                ["pitch"] = Data.Pitch,
                ["turns"] = Data.Turns,
                ["taper"] = Data.Taper,
            },
            [DXTypes.Ids.Bool.FullId] = new JObject()
            {
                ["isSpiral"] = Data.IsSpiral,
                ["isTapered"] = Data.IsTapered,
            }
        };

        return result.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Serialize a JToken reference in over the APS geometry JSON format.  
    /// </summary>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        if (Data == null) { throw new JSONSerializeException($"Null data object on serialization."); }

        var pRange = new ParamRange() { Data = Data.Range };
        var axisPt = new Point3d() { Data = Data.AxisPoint };
        var startPt = new Point3d() { Data = Data.StartPoint };
        var axis = new Vector3d() { Data = Data.Axis };
        // This is the flat counterpart, with exactly the keys the APS parser reads, including the
        // flags it treats as optional.
        var result = new JObject()
        {
            ["range"] = pRange.ToAPSJSON(),
            ["axisPoint"] = axisPt.ToAPSJSON(),
            ["startPoint"] = startPt.ToAPSJSON(),
            ["axis"] = axis.ToAPSJSON(),
            ["pitch"] = Data.Pitch,
            ["turns"] = Data.Turns,
            ["taper"] = Data.Taper,
            ["isSpiral"] = Data.IsSpiral,
            ["isTapered"] = Data.IsTapered,
        };

        return result.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Test helices for equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        // A null or any other type fails the pattern and yields false. Otherwise equality follows
        // the == operator of the core helix type applied to the two Data values.
        if (obj is not Helix o) { return false; }
        return this.Data == o.Data;
    }

    public override void Validate()
    {
        // Delegates entirely to the core helix, so Data must be set before this is called.
        Data.Validate();
    }
}
