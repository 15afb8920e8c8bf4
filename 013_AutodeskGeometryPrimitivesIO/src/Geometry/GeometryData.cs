/*
 * Holds only a geometry type id, which it reads from and writes to change-set JSON. In that JSON,
 * a geometry object has two keys: the platform change-set id and the id of the geometry's type.
 * Parsing looks only at the key names and keeps the one that is not the platform id; serializing
 * rebuilds both keys with empty nested objects. The APS form is not supported in either direction.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public class GeometryData : Geometry
    {
        #region Constructors

        public GeometryData():
        base()
        {
        }

        /// <summary>
        /// Parse the JSON to initialize the object
        /// </summary>
        /// <param name="json">A JSON string representation of an object</param>
        public GeometryData(String json):
        this()
        {
            Parse(json);
        }

        public GeometryData(string version, JToken jsonToken):
        this()
        {
            Parse(version, jsonToken);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by ParseChangeSetJSON. It must be non-null before ToChangeSetJSON is called, which
        /// otherwise throws JSONSerializeException.
        /// </summary>
        public TypeId? GeometryTypeId { get; set; }

        public override TypeId TypeId {  get { return DXTypes.Ids.GeometryData; } }

        #endregion

        #region Methods
        internal override void ParseChangeSetJSON(String version, JToken jsonToken)
        {
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    JObject? geometry = jsonToken["geometry"] as JObject;
                    if (geometry == null) { throw new JSONParseException("Error parsing geometry type from \"" + GetType().Name + "\"."); }

                    // Exactly two properties are required, so one key or three keys fail here.
                    // This exception, like any other in the block, is wrapped again in a further
                    // JSONParseException by the catch below.
                    if (geometry.Properties().Count() != 2) { throw new JSONParseException("Error parsing geometry type from \"" + GetType().Name + "\"."); }

                    var jsonTokenkey = geometry.Properties().ElementAt(0);
                    var jsonTokenvalue = geometry.Properties().ElementAt(1);

                    // Example: if the keys come in the order platform id, then geometry id, the
                    // first name matches and the second name becomes the type id; in the reverse
                    // order the first name is taken. The values under both keys are never read.
                    GeometryTypeId = DXTypes.Ids.JalranixPlatformChangeset == jsonTokenkey.Name? new TypeId(jsonTokenvalue.Name) : new TypeId(jsonTokenkey.Name);
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing \"" + GetType().Name + "\" JSON.", ex); }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        internal override JObject ToChangeSetJSON(Boolean includeTypeId = false)
        {
            if (GeometryTypeId == null) { throw new JSONSerializeException("No geometry type id specified for the component."); }

            // Both nested values are empty objects, so the geometry type is carried solely by the
            // second key's name.
            JObject output = new JObject() 
            {
                ["geometry"] = new JObject() 
                {
                    [DXTypes.Ids.JalranixPlatformChangeset.FullId] = new JObject() { ["binaryFormat"] = new JObject() },
                    [GeometryTypeId.FullId] = new JObject() { ["geometryTypeId"] = new JObject() }
                }
            };

            return output.ConditionallyType(TypeId, includeTypeId);
        }

        #endregion

        #region Overrides
        public override bool Equals(object? obj)
        {
            GeometryData? gd = obj as GeometryData;
            if (gd == null) { return false; }

            // Equality looks at nothing but GeometryTypeId. Any object that is not a GeometryData,
            // including null, is unequal.
            bool equal = this.GeometryTypeId == gd.GeometryTypeId ;
            return equal;
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
        }

        internal override JObject ToAPSJSON(Boolean includeTypeId = false)
        {
            throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
        }
        #endregion
    }
}
