using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Supports identifying TransformationComponent objects.
/// "Contained" by a design element, but never a design object as it
///  is always embedded in a design element.
/// </summary>
public class TransformationComponent : Base
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public TransformationComponent()
    {
    }

    /// <summary>
    /// Constructor setting the matrix.
    /// </summary>
    /// <param name="matrix">Matrix representation.</param>
    public TransformationComponent(Matrix3d? matrix)
    {
        // A null matrix falls back to the identity, so a component built this way always holds a
        // real transform.
        Matrix = matrix ?? Matrix3d.Identity;
    }

    /// <summary>
    /// Constructor with initial JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public TransformationComponent(string json)
    {
        Parse(json);
    }

    /// <summary>
    /// Constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public TransformationComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }

    #endregion Constructors

    /// <summary>
    /// Gets matrix.
    /// </summary>
    public Matrix3d Matrix { get; private set; } = new Matrix3d();

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.TransformationComponent;

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            try
            {
                // Finds the property whose type key matches Matrix3d and returns the actual type
                // id, which may carry a different version, and its value.
                var (typeId, transformation) = ((JObject)jsonToken["transformation"]).LookupTypedProperty(DXTypes.Ids.Matrix3d);
                // The matrix values live under "matrixRepresentation" inside the typed property.
                Math.Matrix3d m = new(typeId, transformation["matrixRepresentation"]);
                Matrix = m.Data;
            }
            catch (Exception ex)
            {
                throw new JSONParseException("Error parsing \"" + GetType().Name + "\" JSON.", ex);
            }
        }
        else
        {
            throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
        }
    }

    ///<inheritdoc/>
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        Math.Matrix3d m = new() { Data = Matrix };

        return new JObject()
        {
            ["transformation"] =
            new JObject()
            {
                [DXTypes.Ids.Matrix3d.FullId] =
                new JObject()
                {
                    ["matrixRepresentation"] = m.ToChangeSetJSON(false),
                }
            }
        }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion JSON parsing overrides

    #region Object identity overrides

    ///<inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj is not TransformationComponent other)
        {
            return false;
        }

        return Matrix.Equals(other.Matrix);
    }
    #endregion

    #region APS Serialization overrides

    ///<inheritdoc/>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
        throw new NotImplementedException();
    }

    ///<inheritdoc/>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        throw new NotImplementedException();
    }
    #endregion
}
