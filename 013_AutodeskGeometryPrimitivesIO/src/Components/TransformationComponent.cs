/*
 * Wraps a Data.Matrix3d and converts it to and from change-set JSON, where the matrix sits under a
 * "transformation" object keyed by the Matrix3d type id, with its values in
 * "matrixRepresentation". Parsing accepts versions 1.0.0 and 2.0.0 and hands the matrix body to
 * Math.Matrix3d. Any failure while parsing is rethrown as JSONParseException. The APS-format
 * methods throw NotImplementedException.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Autodesk.GeometryPrimitives.IO.Math;
using Autodesk.GeometryPrimitives.Data;
using Newtonsoft.Json.Linq;
using System;

namespace Autodesk.GeometryPrimitives.IO.Components;
public class TransformationComponent : Base
{
    public Data.Matrix3d Matrix { get; private set; } = new Data.Matrix3d();
    public override TypeId TypeId => DXTypes.Ids.TransformationComponent;

    public TransformationComponent() { }
    public TransformationComponent(Data.Matrix3d matrix)
    {
        // A null matrix falls back to Identity, whereas the parameterless constructor keeps a
        // default-constructed Matrix3d.
        Matrix = matrix ?? Data.Matrix3d.Identity;
    }
    public TransformationComponent(string json)
    {
        Parse(json);
    }
    public TransformationComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == "1.0.0" || version == "2.0.0")
        {
            try
            {
                // The matrix is looked up by its Matrix3d type id, and the returned version is
                // passed on so the matrix is read with its own schema version; a missing key or
                // non-object token throws inside the try.
                var (matrixVersion, matrixObj) = ((JObject)jsonToken["transformation"]!).LookupTypedProperty(DXTypes.Ids.Matrix3d);
                var mtx = new Math.Matrix3d(matrixVersion, matrixObj["matrixRepresentation"]!);
                Matrix = mtx.Data;
            }
            catch (Exception ex)
            {
                throw new JSONParseException($"Error parsing \"{GetType().Name}\" JSON.", ex);
            }
        }
        else
        {
            throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
        }
    }
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        var mtx = new Math.Matrix3d() { Data = Matrix };
        return new JObject()
        {
            ["transformation"] = new JObject()
            {
                [DXTypes.Ids.Matrix3d.FullId] = new JObject()
                {
                    ["matrixRepresentation"] = mtx.ToChangeSetJSON()
                }
            }
        }.ConditionallyType(TypeId, includeTypeId);
    }
    public override bool Equals(object? obj)
    {
        // Equality depends only on the matrix; a non-TransformationComponent or null argument is
        // never equal.
        if (obj is not TransformationComponent other) return false;
        return Matrix.Equals(other.Matrix);
    }
    internal override void ParseAPSJSON(JToken jsonToken)
    {
        throw new NotImplementedException();
    }
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        throw new NotImplementedException();
    }
}
