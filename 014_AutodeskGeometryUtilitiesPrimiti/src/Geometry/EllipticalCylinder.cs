/*
 * Converts an elliptical cylinder surface between its core geometry object and two JSON layouts.
 * The changeset layout groups fields under their value type's id, and the APS layout is flat and
 * keyed by field name. Parsing builds the u and v ranges, center, axis and major radius through
 * the IO math components, constructs the core object from them and then sets its ranges.
 * Serializing runs the same path backwards from Data, which both directions share, so Data must be
 * parsed or assigned before serializing. Parse failures surface as JSONParseException wrapping the
 * cause.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json.Linq;

using DXEllipticalCylinder = Autodesk.GeometryUtilities.PrimitivesAPI.EllipticalCylinder;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;

// Declared here to win over the core type of this name in the enclosing namespace.
using Point3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Point3d;

using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

/// <summary>
/// Class for serializing/deserializing elliptical cylinders.
/// </summary>
public class EllipticalCylinder : Surface
{
    /// <summary>
    /// Constructor for serializing an elliptical cylinder.
    /// </summary>
    public EllipticalCylinder() : base() { }

    /// <summary>
    /// Constructor for deserializing a elliptical cylinder.
    /// </summary>
    public EllipticalCylinder(string json) : base() => Parse(json);

    /// <summary>
    /// Constructor for deserializing a elliptical cylinder.
    /// </summary>
    public EllipticalCylinder(string version, JToken jsonToken) : base() => Parse(version, jsonToken);

    /// <summary>
    /// Elliptical cylinder object.
    /// </summary>
    public new DXEllipticalCylinder Data
    {
        get
        {
            // Casts the base storage, so base.Data must hold a DXEllipticalCylinder or be null;
            // any other geometry stored there makes this getter throw InvalidCastException.
            return (DXEllipticalCylinder)base.Data;
        }
        set
        {
            base.Data = value;
        }
    }
    /// <summary>
    /// TypeId for an EllipticalCylinder component.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.EllipticalCylinder;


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
                // Each typed group is looked up first, and its type name is passed into the
                // component, which reads its named member; for example the ParamRange group
                // supplies both uRange and vRange.
                var obj = (JObject)jsonToken;
                (string typeName, JToken jToken) rangeObj = obj.LookupTypedProperty(DXTypes.Ids.ParamRange);
                var uRange = new ParamRange(rangeObj.typeName, rangeObj.jToken["uRange"]);
                var vRange = new ParamRange(rangeObj.typeName, rangeObj.jToken["vRange"]);

                (string typeName, JToken jToken) ptObj = obj.LookupTypedProperty(DXTypes.Ids.Point3d);
                var center = new Point3d(ptObj.typeName, ptObj.jToken["center"]);

                (string typeName, JToken jToken) vecObj = obj.LookupTypedProperty(DXTypes.Ids.Vector3d);
                var axis = new Vector3d(vecObj.typeName, vecObj.jToken["axis"]);
                var major = new Vector3d(vecObj.typeName, vecObj.jToken["majorRadius"]);

                // The Float64 group is indexed directly by its full id. The scale key differs by
                // version: uCoordScale in 1.0.0 and genCoordScale in 2.0.0. A missing or null
                // value makes the double cast throw, and the catch below reports that as a parse
                // error.
                double ratio = (double)jsonToken[DXTypes.Ids.Float64.FullId]["radiusRatio"];
                double scale = version == VERSION_1_0_0 ?
                    (double)jsonToken[DXTypes.Ids.Float64.FullId]["uCoordScale"] :
                    (double)jsonToken[DXTypes.Ids.Float64.FullId]["genCoordScale"];

                // The ranges are not constructor arguments, so they are set on the new object
                // afterwards through the initializer.
                Data = new DXEllipticalCylinder(center.Data, axis.Data, major.Data, ratio, scale)
                {
                    URange = uRange.Data,
                    VRange = vRange.Data,
                };
            }
            catch (Exception e)
            {
                // Wraps every failure, including missing keys and wrong token types, and keeps the
                // original as the inner exception.
                throw new JSONParseException($"Error parsing elliptical cylinder JSON.", e);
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
            // Each nested component parses its own subtree, and any exception it raises is wrapped
            // below.
            var uRange = new ParamRange();
            uRange.ParseAPSJSON(jsonToken["uRange"]);
            var vRange = new ParamRange();
            vRange.ParseAPSJSON(jsonToken["vRange"]);

            var center = new Point3d();
            center.ParseAPSJSON(jsonToken["center"]);

            var axis = new Vector3d();
            axis.ParseAPSJSON(jsonToken["axis"]);

            var major = new Vector3d();
            major.ParseAPSJSON(jsonToken["majorRadius"]);

            var ratio = (double)jsonToken["radiusRatio"];

            // The APS layout always uses genCoordScale, whatever schema the changeset side
            // follows.
            var scale = (double)jsonToken["genCoordScale"];


            Data = new DXEllipticalCylinder(center.Data, axis.Data, major.Data, ratio, scale)
            {
                URange = uRange.Data,
                VRange = vRange.Data,
            };
        }
        catch (Exception e)
        {
            throw new JSONParseException($"Error parsing elliptical cylinder JSON.", e);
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

        // Each core value is wrapped in its IO component so that the component's own serializer
        // produces the nested JSON, mirroring how parsing builds them.
        var uRange = new ParamRange() { Data = Data.URange };
        var vRange = new ParamRange() { Data = Data.VRange };
        var center = new Point3d() { Data = Data.Center };
        var axis = new Vector3d() { Data = Data.Axis };
        var major = new Vector3d() { Data = Data.MajorRadius };
        var ratio = Data.RadiusRatio;
        var scale = Data.GenCoordScale;
        var result = new JObject();
        result[DXTypes.Ids.ParamRange.FullId] = new JObject()
        {
            ["uRange"] = uRange.ToChangeSetJSON(),
            ["vRange"] = vRange.ToChangeSetJSON()
        };

        result[DXTypes.Ids.Point3d.FullId] = new JObject()
        {
            ["center"] = center.ToChangeSetJSON()
        };

        result[DXTypes.Ids.Vector3d.FullId] = new JObject()
        {
            ["axis"] = axis.ToChangeSetJSON(),
            ["majorRadius"] = major.ToChangeSetJSON(),
        };

        var doubleData = new JObject()
        {
            ["radiusRatio"] = ratio,
        };
        result[DXTypes.Ids.Float64.FullId] = doubleData;
        // The scale key follows the global schema setting, not a version argument. V1 writes
        // uCoordScale and V2 writes genCoordScale. Any other schema value leaves the scale out, so
        // the Float64 group then holds only radiusRatio.
        if (DXTypes.Schema == SchemaVersion.V1)
        {
            result[DXTypes.Ids.Float64.FullId]["uCoordScale"] = scale;
        }
        else if (DXTypes.Schema == SchemaVersion.V2)
        {
            result[DXTypes.Ids.Float64.FullId]["genCoordScale"] = scale;
        }

        return result.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Serialize a JToken reference in over the APS geometry format.
    /// </summary>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        if (Data == null) { throw new JSONSerializeException($"Null data object on serialization."); }

        var uRange = new ParamRange() { Data = Data.URange };
        var vRange = new ParamRange() { Data = Data.VRange };
        var center = new Point3d() { Data = Data.Center };
        var axis = new Vector3d() { Data = Data.Axis };
        var major = new Vector3d() { Data = Data.MajorRadius };
        var ratio = Data.RadiusRatio;
        var scale = Data.GenCoordScale;

        // Holds the same values as the changeset output, but flat, with the scale always under
        // genCoordScale so that ParseAPSJSON can read it back.
        var result = new JObject()
        {
            ["uRange"] = uRange.ToAPSJSON(),
            ["vRange"] = vRange.ToAPSJSON(),
            ["center"] = center.ToAPSJSON(),
            ["axis"] = axis.ToAPSJSON(),
            ["majorRadius"] = major.ToAPSJSON(),
            ["radiusRatio"] = ratio,
            ["genCoordScale"] = scale,
        };

        return result.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Test elliptical Cylinders for equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        // A null or any other type fails the pattern and yields false. Otherwise equality follows
        // the == operator of the core type applied to the two Data values.
        if (obj is not EllipticalCylinder o) { return false; }
        return this.Data == o.Data;
    }

    /// <summary>
    /// Hashes Data itself so the hash tracks the value Equals compares; null Data gives 0.
    /// </summary>
    public override int GetHashCode() => this.Data?.GetHashCode() ?? 0;


    public override void Validate()
    {
        // Delegates entirely to the core object, so Data must be set before this is called.
        Data.Validate();
    }
}
