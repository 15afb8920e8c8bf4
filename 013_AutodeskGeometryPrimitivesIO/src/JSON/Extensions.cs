using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    /// <summary>
    /// Extension methods for the JSON serialization
    /// </summary>
    public static class Extensions
    {
        #region JObject -> JToken Type Helper Methods
        /// <summary>
        /// Indicates whether the specified type appears within the type request name space of the JSON.
        /// </summary>
        /// <param name="jsonObj">JSON object to be checked for data of type</param>
        /// <param name="typeId">Target type id</param>
        /// <returns>True indicates the specified JSON node contains data of the specified type. False indicates otherwise.</returns>
        public static bool ContainsKeyOfType(this JObject jsonObj, TypeId typeId) 
        {
            foreach (JProperty prop in jsonObj.Properties())
                if (typeId == prop.Name)
                    return true;
            return false;
        }

        /// <summary>
        /// Indicates whether the specified type appears within the type request name space of the JSON.
        /// </summary>
        /// <param name="entries">JElement dictionary entries to be checked for data of type</param>
        /// <param name="typeId">Target type id</param>
        /// <returns>True indicates the specified JSON node contains data of the specified type. False indicates otherwise.</returns>
        public static bool ContainsKeyOfType(this Dictionary<string, object> entries, TypeId typeId)
        {
            foreach (KeyValuePair<string, object> kvp in entries)
                if (typeId == kvp.Key)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the associated type value.
        /// </summary>
        /// <param name="entries">Dictionary entries to be checked for data of type</param>
        /// <param name="typeId">Target type id</param>
        /// <returns>Associated property</returns>
        public static object GetValueOfType(this Dictionary<string, object> entries, TypeId typeId)
        {
            foreach (KeyValuePair<string, object> entry in entries)
                if (typeId == entry.Key)
                    return entry.Value;
            return null;
        }

        /// <summary>
        /// Recursively looks up a type structure inside an elements containing object.
        /// </summary>
        /// <param name="jsonObj">JSON object to lookup value within</param>
        /// <param name="typeId">Target type identifier</param>
        /// <returns>Tuple containing the version id of the lookup and its JSON node</returns>
        public static (string version, JToken jsonToken) LookupTypedProperty(this JObject jsonObj, TypeId typeId)
        {
            foreach (JProperty prop in jsonObj.Properties())
            {
                // Every property name is parsed as a TypeId, so a name that TypeId cannot parse
                // may throw here.
                TypeId propTypeId = new TypeId(prop.Name);
                if (typeId == propTypeId)
                    return (propTypeId.Version, prop.Value);
            }
            // The null pair means no match; callers that read jsonToken without checking it get
            // null.
            return (null, null);
        }

        /// <summary>
        /// Lookup the Array of typeId, if any, as a value for a key property whose key is of the form array<*> where this 
        /// string is a valid TypeId specified when calling ToArrayObject. This is not the same as HFDM array type  which also 
        /// contains an insert and types properties. Can throw if the array key string is formed improperly.
        /// </summary>
        /// <param name="jsonObj">JSON object to lookup value within</param>
        /// <param name="typeId">Target type identifier</param>
        /// <returns>Tuple containing the version id of the lookup and its JSON node</returns>
        public static (string version, JToken jsonToken) LookupTypedArrayProperty(this JObject jsonObj, TypeId typeId)
        {
            foreach (JProperty prop in jsonObj.Properties())
            {
                if (prop.Name.StartsWith("array<"))
                {
                    // StartsWith has already ensured a '<', so only a missing '>' triggers this
                    // error.
                    int openBrace = prop.Name.IndexOf('<');
                    int closeBrace = prop.Name.IndexOf('>');
                    if (openBrace == -1 || closeBrace == -1) throw new ArgumentException("Badly formed array property.");

                    TypeId propTypeId = new TypeId(prop.Name);
                    if (typeId == propTypeId) return (propTypeId.Version, prop.Value);
                }
            }
            return (null, null);
        }
        #endregion

        #region JSON Generation Methods
        /// <summary>
        /// Conditional adds the inbound typeId to the object and returns it. Used in the ToJSON methods for serialization.
        /// </summary>
        /// <param name="jsonObj">JSON object to add type string to if type requested</param>
        /// <param name="typeId">Type id of the JSON node</param>
        /// <param name="includeTypeId">Wheter or not the JSON version as a TypeJToken should be added to the JSON node</param>
        /// <returns>JSON node with included type string</returns>
        public static JObject ConditionallyType(this JObject jsonObj, TypeId typeId, bool includeTypeId)
        {
            // Adding the type key mutates jsonObj in place and returns the same instance.
            if (includeTypeId) jsonObj[TypeIds.TypeIdKey] = typeId.FullId;
            return jsonObj;
        }
        #endregion

        #region JToken -> JArray Type Helper Methods
        /// <summary>
        /// Parses the JSON token inbound as an array as proscribed by the HDFM array structure from Cloud Native Geometry (CNG) for the change set server. Returns an empty array rather than null.
        /// </summary>
        /// <param name="jsonToken">JSON token to extract an array object from</param>
        /// <param name="propertyName">Property name of the array being returned (e.g. "element")</param>
        /// <param name="typeId">Type of the array (e.g. TypeId(Float64))</param>
        /// <returns>An array object, empty if none found</returns>
        public static JArray FromArrayObject(this JToken jsonToken, string propertyName, TypeId typeId) =>
            ((JObject)jsonToken).LookupTypedArrayProperty(typeId).jsonToken?.FromHFDMArray(propertyName) ?? new JArray();

        /// <summary>
        /// Transforms the inbound JArray into the HDFM Cloud Native Geometry (CNG) form required by the change set server. Note: HDFM is discontinued but the array structure is preserved.
        /// </summary>
        /// <param name="jsonArray">Array to package into HDFM structure</param>
        /// <param name="propertyName">Property name of the array being serialized (e.g. "element")</param>
        /// <param name="typeId">Type of the array being serialized (e.g TypeId.Get(Float64))</param>
        /// <returns>HDFM formatted array with property name as type bearing object property</returns>
        public static JObject ToArrayObject(this JArray jsonArray, string propertyName, TypeId typeId) =>
            new JObject() { [typeId.FullArrayId] = jsonArray.ToHFDMArray(propertyName) };

        /// <summary>
        /// Puts the inbound array as a value by the inbound property name in a similarly HDFM formed object JToken. Used to serialize HDFM CNG array metadata when serializing HFDM arrays
        /// embedded in JSON objects.
        /// </summary>
        /// <param name="jsonArray">Array to package into HDFM structure</param>
        /// <param name="propertyName">Property name of the array being returned (e.g. "element")</param>
        /// <returns>JObject with array embedded in HFDM form</returns>
        public static JObject ToHFDMArray(this JArray jsonArray, string propertyName) => new JObject() { [propertyName] = jsonArray.ToHFDMArray() };

        /// <summary>
        /// Creates the HDFM structure embedded within an object like ToArrayObj but with null propertyName.
        /// </summary>
        /// <param name="jsonArray">JSON array to package into HDFM array structure</param>
        /// <returns>JObject in HDFM array structure</returns>
        public static JObject ToHFDMArray(this JArray jsonArray)
        {
            // The layout is {"insert": [[0, values]]}; FromHFDMArray reads values back from
            // insert[0][1].
            JObject typedObj = new JObject();
            typedObj["insert"] = new JArray()
            {
                new JArray()
                {
                    0,
                    jsonArray
                }
            };
            return typedObj;
        }

        /// <summary>
        /// Lookup HDFM array structure typed data in a JToken object assumed to have a proper HDFM array
        /// structure as serialized in ToArrayObj().
        /// </summary>
        /// <param name="jsonToken">Wrapped array</param>
        /// <param name="propertyName">Typed array</param>
        /// <returns>
        /// An empty array if the insert entry is not found.
        /// </returns>
        public static JArray FromHFDMArray(this JToken jsonToken, string propertyName)
        {
            // this can still be null because of the infinite extensibility of our JSON representation.
            // null is considered an empty array.
            JArray arr = (JArray)jsonToken[propertyName]["insert"];
            // Only a missing insert entry yields an empty array; a missing propertyName entry
            // throws because of the null indexing.
            return arr is null ? new JArray() : (JArray)((JArray)arr[0])[1];
        }
        #endregion

        #region Asset Helper Methods
        /// <summary>
        /// Obtains the design geometry object from the CNG-formatted feature asset.
        /// </summary>
        /// <param name="insert">JSON object asset component in CNG form</param>
        /// <returns></returns>
        static public JObject GetDesignGeometry(this JObject insert) =>
            (JObject)insert.LookupTypedProperty(DXTypes.Ids.GeometryComponent).jsonToken["geometry"];

        /// <summary>
        /// Obtains the name of the first property of the design geometry under the assets component, which is the geometry type.
        /// </summary>
        /// <param name="insert">JSON object in CNG form</param>
        /// <returns>Geometry type string</returns>
        static public string GetGeometryType(this JObject insert) => ((JProperty)insert.GetDesignGeometry().First).Name;

        /// <summary>
        /// Obtains the geometry type from the insert data of the asset's components.
        /// </summary>
        /// <param name="asset">JSON object in CNG asset form</param>
        /// <returns>Geometry type string</returns>
        static public string GetGeometryTypeFromAsset(this JObject asset) => ((JObject)asset["components"]["data"]["insert"]).GetGeometryType();
        #endregion

        #region General JToken Helper Methods
        /// <summary>
        /// Determines if a token object is null or empty
        /// </summary>
        /// <param name="token">JToken to be tested</param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(this JToken token) => (token is null) || (token is JContainer && !token.HasValues) || (token.ToString() == string.Empty) || (token.Type == JTokenType.Null);
        #endregion
    }
}
