/*
 * Keeps a unit name and maps it to and from change-set JSON, where the name is an object key
 * rather than a value. Parsing accepts only the two listed version constants and wraps any failure
 * in JSONParseException, while APS conversion is not implemented.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using System;
using System.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components
{
    public class UnitSpec : Base
    {
        public string Units { get; set; } = string.Empty;

        public UnitSpec()
        {
        }

        public UnitSpec(string json)
        {
            Parse(json);
        }

        public UnitSpec(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        /// <summary>
        /// Type identity follows the unit name.
        /// </summary>
        public override TypeId TypeId => new(Units);

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // A non-object token fails the cast and an object with no properties makes
                    // First throw, and both become JSONParseException. For {"mm":{"unit":{}}},
                    // Units becomes "mm".
                    var j = (JObject)jsonToken;
                    // No "unit" member in the data, !!! Doing it hackey way here.
                    Units = j.Properties().First().Name;
                }
                catch (Exception e)
                {
                    throw new JSONParseException($"Error parsing \"{GetType().Name}\" JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            var j = new JObject();
            // Writes the inverse of parsing: Units "mm" gives {"mm":{"unit":{}}}, and
            // includeTypeId has no effect.
            j[Units] = new JObject
            {
                ["unit"] = new JObject()
            };
            return j;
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
}
