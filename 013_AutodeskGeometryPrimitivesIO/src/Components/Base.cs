using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.IO.JSON;
using static Autodesk.GeometryPrimitives.IO.JSON.ObjectFactory;

namespace Autodesk.GeometryPrimitives.IO.Components
{
    /// <summary>
    /// Base class for all DX objects.
    /// </summary>
    public abstract class Base
    {
        /// <summary>
        /// Untyped storage; derived classes hide it with a typed property that casts it.
        /// </summary>
        public Autodesk.GeometryPrimitives.Data.Base? Data { get; set; }

        /// <summary>
        /// Strongly typed property of the object.
        /// </summary>
        public abstract TypeId TypeId { get; }

        /// <summary>
        /// Equivalent to calling Parse(string json, JSONFormatSpecificaton formatSpec = JSONFormatSpecication.ChangeSetJSON);
        /// </summary>
        /// <param name="json">See Parse(string json, JSONFormatSpecificaton formatSpec = JSONFormatSpecication.ChangeSetJSON).</param>
        public virtual void Parse(string json)
        {
            JObject travOJson;

            // Malformed text is reported as a parse exception naming the type; the version used is
            // the one from this type's own id, not one read from the JSON.
            try { travOJson = JObject.Parse(json); }
            catch (Exception e) { throw new JSONParseException($"Error parsing JSON string for \"{GetType().Name}\"", e); }

            Parse(TypeId.Version, travOJson);
        }

        /// <summary>
        /// See <see cref="IO.JSON.ObjectFactory.Parse(string, JToken)"/>
        /// </summary>
        /// <param name="version"><see cref="IO.JSON.ObjectFactory.Parse(string, JToken)"/></param>
        /// <param name="jsonToken"><see cref="IO.JSON.ObjectFactory.Parse(string, JToken)"/></param>
        /// <exception cref="JSONParseException">Invalid JSON for an instance of the derived type.</exception>
        /// <exception cref="JSONUnknownTypeException">Unrecognized type name "{type}".</exception>
        /// <exception cref="JSONVersionException">Version string "{version}" error for "{GetType().Name}"</exception>
        public virtual void Parse(string version, JToken jsonToken)
        {
            Parse(version, jsonToken, ObjectFactory.DefaultJSONFormatSpec);
        }

        /// <summary>
        /// Convenience interface for version specific operations.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="jsonToken">JSON JObject.</param>
        /// <param name="formatSpec">Indicates which JSON format is used.</param>
        public virtual void Parse(string version, JToken jsonToken, IO.JSON.ObjectFactory.JSONFormatSpecification formatSpec)
        {
            // An unknown format value falls through to change-set parsing.
            switch (formatSpec)
            {
                case IO.JSON.ObjectFactory.JSONFormatSpecification.APSJSON:
                    ParseAPSJSON(jsonToken);
                    break;
                case IO.JSON.ObjectFactory.JSONFormatSpecification.ChangeSet:
                default:
                    ParseChangeSetJSON(version, jsonToken);
                    break;
            }
        }

        /// <summary>
        /// Equivalent to calling ToChangeSetJSON(bool includeTypeId = false);
        /// </summary>
        public virtual JObject ToJSON(bool includeTypeId = false) { return ToJSON(IO.JSON.ObjectFactory.DefaultJSONFormatSpec, includeTypeId); }

        /// <summary>
        /// Convenient interface for version specific operations.
        /// </summary>
        /// <param name="version">JSON version string.</param>
        /// <param name="includeTypeId">If true, include the type id in the JSON otherwise don't.</param>
        /// <returns>The JSON string representation of the object as JObject.</returns>
        public JObject ToJSON(IO.JSON.ObjectFactory.JSONFormatSpecification version, bool includeTypeId = false)
        {
            // As with parsing, any format other than APS gives change-set JSON.
            switch (version)
            {
                case IO.JSON.ObjectFactory.JSONFormatSpecification.APSJSON:
                    return ToAPSJSON(includeTypeId);
                case IO.JSON.ObjectFactory.JSONFormatSpecification.ChangeSet:
                default:
                    return ToChangeSetJSON(includeTypeId);
            }
        }

        /// <summary>
        /// <see cref="ToString(bool)"/>
        /// </summary>
        /// <returns><see cref="ToString(bool)"/></returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// A JSON string representation of the points.
        /// </summary>
        /// <param name="includeTypeId">If true, include the type id in the JSON.</param>
        /// <returns>the JSON string representation of the points.</returns>
        public string ToString(bool includeTypeId)
        {
            var obj = this.ToJSON(includeTypeId);

            // Serializing can throw for an instance that is not ready, such as one with null data.
            return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Overridden in derived classes to do version specific JSON property parsing.
        /// </summary>
        /// <param name="version">The encoded JSON version string.</param>
        /// <param name="jsonToken">A JSON JToken encoding the Data.</param>
        internal abstract void ParseChangeSetJSON(string version, JToken jsonToken);

        /// <summary>
        /// Overridden in derived classes to do APS JSON property parsing.
        /// </summary>
        /// <param name="jsonToken">JSON JToken encoding the Data.</param>
        internal abstract void ParseAPSJSON(JToken jsonToken);

        /// <summary>
        /// Abstract interface required to be implemented in derived classes.
        /// </summary>
        /// <param name="includeTypeId">If true add type ID to the JSON.</param>
        /// <returns>A JSON JObject encoding for the instance.</returns>
        internal abstract JObject ToChangeSetJSON(bool includeTypeId = false);

        /// <summary>
        /// Abstract interface required to be implemented in derived classes.
        /// </summary>
        /// <param name="includeTypeId">If true add type ID to the JSON.</param>
        /// <returns>A JSON JObject encoding for the instance.</returns>
        internal abstract JObject ToAPSJSON(bool includeTypeId = false);
    }
}
