/*
 * Holds a list of geometry objects and moves it to and from an HFDM array in JSON. Each element is
 * written with its type id and read back through ObjectFactory by that object type id.
 */
using System.Collections.Generic;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design
{
    public class GeometryArray<T> : List<T> where T : Geometry.Geometry
    {
        #region Constructors

        public GeometryArray() { }

        public GeometryArray(JToken jsonToken, string propName)
        {
            FromHFDMArray(jsonToken, propName);
        }
        #endregion

        #region HFDM Array Transport
        internal JObject ToHFDMArray(string propName)
        {
            var objectArray = new JArray();
            ForEach(obj => objectArray.Add(obj.ToChangeSetJSON(true)));
            return objectArray.ToHFDMArray(propName);
        }

        internal void FromHFDMArray(JToken jsonToken, string propName)
        {
            // Clears first, so reading replaces the list contents rather than appending to them.
            Clear();
            foreach (var objToken in jsonToken.FromHFDMArray(propName))
            {
                try
                {
                    // Elements whose type the factory reports as unknown are skipped silently, but
                    // a known type that is not a T still throws from the cast.
                    Add((T)ObjectFactory.BaseFromObjectTypeId(objToken));
                }
                catch (JSONUnknownTypeException) { }
            }
        }

        #endregion

        #region Overrriden Object Methods

        public override bool Equals(object obj)
        {
            if (!(obj is GeometryArray<T> that))
                return false;

            // After the count check, order does not matter: each item only needs some equal item
            // somewhere in the other list.
            if (Count != that.Count)
                return false;

            foreach (var item in this)
                if (that.Find(it => it.Equals(item)) == null)
                    return false;

            return true;
        }
        #endregion

        #region Validation

        public void Validate()
        {
            foreach (var item in this)
                item.Validate();
        }
        #endregion
    }
}
