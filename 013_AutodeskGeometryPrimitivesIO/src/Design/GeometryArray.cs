/*
 * A list of geometry objects that converts to and from an array form in JSON, with one subclass
 * per element kind fixing the key under which a container stores it. Writing serializes each
 * element with its type id; reading clears the list and rebuilds each element from that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.Geometry;
using Autodesk.GeometryPrimitives.IO.JSON;
using JSON = Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    public class GeometryArray<T> : List<T>
        where T : Autodesk.GeometryPrimitives.IO.Geometry.Geometry
    {
        public GeometryArray() : base() { }

        public GeometryArray(JToken jsonToken, string propName)
        {
            this.FromHFDMArray(jsonToken, propName);
        }

        internal JObject ToHFDMArray(string propName)
        {
            var objectArray = new JArray();

            // Passing true writes each element's type id, which FromHFDMArray needs to pick the
            // concrete type back.
            ForEach(obj => objectArray.Add(obj.ToChangeSetJSON(true)));

            return objectArray.ToHFDMArray(propName);
        }

        internal void FromHFDMArray(JToken jsonToken, string propName)
        {
            // Clearing first makes a re-read replace the contents instead of appending to them.
            Clear();

            var objects = jsonToken.FromHFDMArray(propName);

            foreach (var obj in objects)
            {
                try
                {
                    // Elements with an unrecognized type id are dropped silently; a recognized
                    // type that is not a T fails the cast with InvalidCastException, which is not
                    // caught here.
                    Add((T)JSON.ObjectFactory.BaseFromObjectTypeId(obj));
                }
                catch(JSONUnknownTypeException) { }
            }
        }

        public override bool Equals(object obj)
        {
            var that = obj as GeometryArray<T>;

            if (that == null)
                return false;

            if (this.Count != that.Count)
                return false;

            // Order is ignored and matches are not paired one to one: with equal counts, [a, a, b]
            // equals [a, b, b], since each item only needs some equal item in that.
            foreach (var item in this)
            {
                if (that.Find(it => it.Equals(item)) == null)
                    return false;
            }

            return true;
        }

        public void Validate()
        {
            foreach (var item in this)
            {
                item.Validate();
            }
        }
    }

    internal class MeshArray : GeometryArray<Mesh>
    {
        /// <summary>
        /// Key of the mesh array inside a container's geometry object, taken from the Mesh type
        /// id's FullArrayId.
        /// </summary>
        public static string PropertyName { get { return JSON.DXTypes.Ids.Mesh.FullArrayId; } }

        public MeshArray() : base() { }

        public MeshArray(JToken jsonToken, string propName) : base(jsonToken, propName)
        { }
    }

    internal class PointArray : GeometryArray<Autodesk.GeometryPrimitives.IO.Geometry.Point>
    {
        public static string PropertyName { get { return JSON.DXTypes.Ids.Point.FullArrayId; } }

        public PointArray() : base() { }

        public PointArray(JToken jsonToken, string propName) : base(jsonToken, propName)
        { }
    }

    internal class SurfaceArray : GeometryArray<Autodesk.GeometryPrimitives.IO.Geometry.Surface>
    {
        public static string PropertyName { get { return JSON.DXTypes.Ids.Surface.FullArrayId; }  }

        public SurfaceArray() : base() { }

        public SurfaceArray(JToken jsonToken, string propName) : base(jsonToken, propName)
        { }
    }
}
