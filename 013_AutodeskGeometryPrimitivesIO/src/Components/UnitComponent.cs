/*
 * Holds a component's length, display-length and display-angle units, each in a UnitSpec whose
 * Units string is a unit type id. Defaults are centimeters for both lengths and radians for the
 * angle. The constructor and the change-set parser overwrite a spec only when a value is present,
 * so omitted units keep their defaults. Each UnitSpec is written as an object with one property
 * named by its id, and parsing reads that property name back.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Autodesk.GeometryPrimitives.IO.Components;
public class UnitComponent : Base
{
    /// <summary>
    /// The specs are get-only, so parsing and the constructor change their Units in place rather
    /// than replacing them.
    /// </summary>
    public UnitSpec LengthUnit { get; } = new UnitSpec() { Units = DXTypes.Ids.UnitCentimeters.FullId };
    public UnitSpec DisplayLengthUnit { get; } = new UnitSpec() { Units = DXTypes.Ids.UnitCentimeters.FullId };
    public UnitSpec DisplayAngleUnit { get; } = new UnitSpec() { Units = DXTypes.Ids.UnitRadians.FullId };
    public override TypeId TypeId => DXTypes.Ids.UnitComponent;

    public UnitComponent() { }
    /// <summary>
    /// Arguments come in display-length, display-angle, length order, which differs from the
    /// property order; null, empty or whitespace-only values are skipped.
    /// </summary>
    public UnitComponent(string dispLengthUnits, string dispAngleUnits, string lengthUnits)
    {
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

        // If not specified, keep default value.
    }
    public UnitComponent(string json)
    {
        Parse(json);
    }
    public UnitComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == "1.0.0" || version == "2.0.0")
        {
            try
            {
                // A token that is not an object fails this cast and is reported as
                // JSONParseException; absent keys leave the matching spec unchanged.
                var obj = (JObject)jsonToken;
                if (obj.ContainsKey("lengthUnit"))
                {
                    LengthUnit.ParseChangeSetJSON(version, obj["lengthUnit"]!);
                }

                if (obj.ContainsKey("displayLengthUnit"))
                {
                    DisplayLengthUnit.ParseChangeSetJSON(version, obj["displayLengthUnit"]!);
                }

                if (obj.ContainsKey("displayAngleUnit"))
                {
                    DisplayAngleUnit.ParseChangeSetJSON(version, obj["displayAngleUnit"]!);
                }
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
        // All three units are always written, so input that omitted a unit serializes back with
        // its default.
        var translationJSON = new JObject()
        {
            ["lengthUnit"] = LengthUnit.ToChangeSetJSON(),
            ["displayLengthUnit"] = DisplayLengthUnit.ToChangeSetJSON(),
            ["displayAngleUnit"] = DisplayAngleUnit.ToChangeSetJSON()
        };
        return translationJSON.ConditionallyType(TypeId, includeTypeId);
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

public class UnitSpec : Base
{
    public string Units { get; set; } = string.Empty;
    /// <summary>
    /// The type id is built from Units each time it is read, so it follows any later change to
    /// Units.
    /// </summary>
    public override TypeId TypeId => new TypeId(Units);

    public UnitSpec() { }
    public UnitSpec(string json)
    {
        Parse(json);
    }
    public UnitSpec(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == "1.0.0" || version == "2.0.0")
        {
            // An empty object makes First() throw, which surfaces as JSONParseException; any extra
            // properties after the first are ignored.
            try
            {
                // NOTE: Currently, there's only 1 member, whose key is the actual Unit ID.
                Units = ((JObject)jsonToken).Properties().First().Name;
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
    /// <summary>
    /// A Units value u is written as { u: { "unit": {} } }, and includeTypeId has no effect here.
    /// </summary>
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        return new JObject()
        {
            [Units] = new JObject()
            {
                ["unit"] = new JObject()
            }
        };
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
