using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Supports identifying UnitComponent objects.
/// "Contained" by a design element, but never a design object as it
///  is always embedded in a design element.
/// </summary>
public class UnitComponent : Base
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public UnitComponent()
    {
    }

    /// <summary>
    /// Constructor setting all three unit specifications.
    /// </summary>
    /// <param name="dispLengthUnits">Display length units.</param>
    /// <param name="dispAngleUnits">Display angle units.</param>
    /// <param name="lengthUnits">Standard length units.</param>
    public UnitComponent(string dispLengthUnits, string dispAngleUnits, string lengthUnits)
    {
        // Blank or whitespace arguments keep the default units (centimetres for length, radians
        // for angles) instead of clearing them.
        if (!string.IsNullOrWhiteSpace(dispLengthUnits))
        {
            DisplayLengthUnit.Units = dispLengthUnits;
        }

        if (!string.IsNullOrWhiteSpace(dispAngleUnits))
        {
            DisplayAngleUnit.Units = dispAngleUnits;
        }

        if (!string.IsNullOrWhiteSpace(lengthUnits))
        {
            LengthUnit.Units = lengthUnits;
        }
    }

    /// <summary>
    /// Constructor with initial JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public UnitComponent(string json)
    {
        Parse(json);
    }

    /// <summary>
    /// Constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public UnitComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }

    #endregion Constructors

    #region Unit specification properties

    /// <summary>
    /// Gets length unit.
    /// </summary>
    public UnitSpec LengthUnit { get; } = new()
    {
        Units = DXTypes.Ids.UnitCentimeters.FullId
    };
    /// <summary>
    /// Gets display length unit.
    /// </summary>
    public UnitSpec DisplayLengthUnit { get; } = new()
    {
        Units = DXTypes.Ids.UnitCentimeters.FullId
    };
    /// <summary>
    /// Gets display angle unit.
    /// </summary>
    public UnitSpec DisplayAngleUnit { get; } = new()
    {
        Units = DXTypes.Ids.UnitRadians.FullId
    };
    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.UnitComponent;
    #endregion

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            try
            {
                // The token itself holds the three unit keys, with no wrapper property; a token
                // that is not an object fails the cast and is wrapped below.
                var unitsJObj = (JObject)jsonToken;
                // A missing key keeps that unit's current value, so partial JSON overlays the
                // defaults or earlier settings rather than resetting them.
                if (unitsJObj.ContainsKey("lengthUnit"))
                {
                    LengthUnit.ParseChangeSetJSON(version, unitsJObj["lengthUnit"]);
                }

                if (unitsJObj.ContainsKey("displayLengthUnit"))
                {
                    DisplayLengthUnit.ParseChangeSetJSON(version, unitsJObj["displayLengthUnit"]);
                }

                if (unitsJObj.ContainsKey("displayAngleUnit"))
                {
                    DisplayAngleUnit.ParseChangeSetJSON(version, unitsJObj["displayAngleUnit"]);
                }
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
        // All three units are always written, so the output holds the defaults too, even when the
        // input left some out.
        return new JObject()
        {
            ["lengthUnit"] = LengthUnit.ToChangeSetJSON(false),
            ["displayLengthUnit"] = DisplayLengthUnit.ToChangeSetJSON(false),
            ["displayAngleUnit"] = DisplayAngleUnit.ToChangeSetJSON(false)
        }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion JSON parsing overrides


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
