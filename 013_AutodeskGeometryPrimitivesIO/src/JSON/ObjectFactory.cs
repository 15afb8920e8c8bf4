/*
 * Turns parsed JSON objects into IO wrapper objects, and wraps in-memory geometry data in the
 * matching IO type. A static map from type id to constructor is built when the class is first
 * used. BaseFromTypeId looks a TypeId up in that map and passes the id's version to the
 * constructor. BaseFromObjectTypeId, FromObjectTypeId and ParseGeometry first pull the id out of
 * the JSON and then build from it. The shared DefaultJSONFormatSpec decides which property name
 * holds the id, so changing it alters how every later object is read, while ToIOObject works the
 * other way, choosing a wrapper by the runtime type of a data object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.Components;
using Autodesk.GeometryPrimitives.IO.Design;
using Autodesk.GeometryPrimitives.IO.Geometry;
using Autodesk.GeometryPrimitives.IO.Math;

namespace Autodesk.GeometryPrimitives.IO.JSON
{
    public static partial class ObjectFactory
    {
        /// <summary>
        /// Specifies which description file to use when reading and writing JSON.
        /// </summary>
        public enum JSONFormatSpecification
        {
            /// <summary>
            /// Under ChangeSet, TypeIds.TypeIdKey reads "typeid"; under any other value, APSJSON
            /// included, it reads "$typeid".
            /// </summary>
            ChangeSet = 1,
            APSJSON = 2
        }

        /// <summary>
        /// Keys compare by TypeId.Type alone, so a lookup for "Line-7" finds the Line entry
        /// whatever its version, and the version is only handed to the constructor. CurveSet and
        /// GeometryContainer both build a Design.GeometryContainer.
        /// </summary>
        private static Dictionary<TypeId, Func<string, JObject, Components.Base>> typeIdMap;

        static ObjectFactory()
        {
            // The format is set before the map is built, because TypeIds.TypeIdKey reads it and an
            // unset enum would be 0, which is not a member.
            DefaultJSONFormatSpec = JSONFormatSpecification.ChangeSet;
            InitMap();
        }

        /// <summary>
        /// Each call replaces the whole map with a fresh one holding only these built-in entries.
        /// </summary>
        public static void InitMap()
        {
            typeIdMap = new Dictionary<TypeId, Func<string, JObject, Components.Base>>() {
                {DXTypes.Ids.BaseComponent, (version, jsonObj) => new Components.BaseComponent(version, jsonObj) },
                {DXTypes.Ids.BCurve, (version, jsonObj) => new Geometry.BCurve(version, jsonObj) },
                {DXTypes.Ids.BinaryReferenceComponent, (version, jsonObj) => new Components.BinaryReferenceComponent(version, jsonObj) },
                {DXTypes.Ids.BoundingBox3d, (version, jsonObj) => new Geometry.BoundingBox3d(version, jsonObj) },
                {DXTypes.Ids.BRep, (version, jsonObj) => new Design.BRep(version, jsonObj) },
                {DXTypes.Ids.BSurface, (version, jsonObj) => new Geometry.BSurface(version, jsonObj) },
                {DXTypes.Ids.Circle, (version, jsonObj) => new Geometry.Circle(version, jsonObj) },
                {DXTypes.Ids.CompositeCurve, (version, jsonObj) => new Geometry.CompositeCurve(version, jsonObj) },
                {DXTypes.Ids.CurveSet, (version, jsonObj) => new Design.GeometryContainer(version, jsonObj) },
                {DXTypes.Ids.DesignPoint, (version, jsonObj) => new Design.DesignPoint(version, jsonObj) },
                {DXTypes.Ids.Ellipse, (version, jsonObj) => new Geometry.Ellipse(version, jsonObj) },
                {DXTypes.Ids.GeometryComponent, (version, jsonObj) => new Components.GeometryComponent(version, jsonObj) },
                {DXTypes.Ids.GeometryContainer, (version, jsonObj) => new Design.GeometryContainer(version, jsonObj) },
                {DXTypes.Ids.GeometryData, (version, jsonObj) => new Geometry.GeometryData(version, jsonObj) },
                {DXTypes.Ids.Line, (version, jsonObj) => new Geometry.Line(version, jsonObj) },
                {DXTypes.Ids.Matrix3d, (version, jsonObj) => new Math.Matrix3d(version, jsonObj) },
                {DXTypes.Ids.Mesh, (version, jsonObj) => new Design.Mesh(version, jsonObj) },
                {DXTypes.Ids.ParamRange, (version, jsonObj) => new Geometry.ParamRange(version, jsonObj) },
                {DXTypes.Ids.Plane, (version, jsonObj) => new Geometry.Plane(version, jsonObj) },
                {DXTypes.Ids.Point, (version, jsonObj) => new Geometry.Point(version, jsonObj) },
                {DXTypes.Ids.Point3d, (version, jsonObj) => new Math.Point3d(version, jsonObj) },
                {DXTypes.Ids.Polyline, (version, jsonObj) => new Geometry.Polyline(version, jsonObj) },
                {DXTypes.Ids.TransformationComponent, (version, jsonObj) => new Components.TransformationComponent(version, jsonObj) },
                {DXTypes.Ids.UnitComponent, (version, jsonObj) => new Components.UnitComponent(version, jsonObj) },
                {DXTypes.Ids.Vector3d, (version, jsonObj) => new Math.Vector3d(version, jsonObj) },
            };
        }


        public static Components.Base BaseFromTypeId(this JObject jsonObj, TypeId typeId)
        {
            // TypeId.ToString returns only Type, so an id read as "Foo-2" reports Unknown type:
            // "Foo".
            if (!typeIdMap.ContainsKey(typeId))
            {
                throw new JSONUnknownTypeException($"Unknown type: \"{typeId}\"");
            }

            // For "Line-3" the Line constructor receives version "3". An id with no hyphen, or
            // with more than one, passes an empty version and keeps the whole text as Type.
            return typeIdMap[typeId](typeId.Version, jsonObj);
        }

        public static Components.Base BaseFromObjectTypeId(this JToken jsonToken)
        {
            // This is an explicit cast, so a token that is not a JSON object throws
            // InvalidCastException here.
            var jsonObj = (JObject)jsonToken;
            // The key follows DefaultJSONFormatSpec, so the same JSON can fail under one format
            // and parse under the other.
            if (!jsonObj.ContainsKey(TypeIds.TypeIdKey))
            {
                throw new JSONParseException("Object does not contain a \"typeid\" property");
            }

            // The TypeId constructor unwraps an "array<...>" value, so "array<Point3d-1>" builds a
            // Point3d.
            var typeId = new TypeId((string)jsonObj[TypeIds.TypeIdKey]);
            var obj = jsonObj.BaseFromTypeId(typeId);
            return obj;
        }

        public static T FromObjectTypeId<T>(this JToken jsonToken) where T: Components.Base
        {
            // The as operator yields null when the built object is not a T, which turns a type
            // mismatch into the parse exception below instead of a cast error.
            var obj = BaseFromObjectTypeId(jsonToken) as T;
            if (obj == null)
            {
                throw new JSONParseException("Object is not a \"" + typeof(T).Name + "\"");
            }

            return obj;
        }

        public static Geometry.Geometry ParseGeometry(this JToken jsonToken)
        {
            // Geometry is written as an object whose first property name is the type id and whose
            // value is the body, e.g. {"Circle-1": {...}}. Only that first property is read; any
            // later ones are ignored.
            var jsonProp = (JProperty)((JObject)jsonToken).First;
            var typeId = new TypeId(jsonProp.Name);
            // The inner body object, not the outer wrapper, is what gets built for the parsed id.
            var geometry = ((JObject)jsonProp.Value).FromTypeId<Geometry.Geometry>(typeId);
            return geometry;
        }

        /// <summary>
        /// The wrapper is chosen by the runtime type of data, and the first matching case wins.
        /// Null, or a type with no case, returns null, so callers must check the result.
        /// </summary>
        public static Components.Base ToIOObject(this Data.Base data)
        {
            switch (data)
            {
                case Data.BCurve data_BCurve:
                    return new Geometry.BCurve { Data = data_BCurve };
                case Data.DX.BinaryReferenceComponent data_BinaryReferenceComponent:
                    return new Components.BinaryReferenceComponent { Data = data_BinaryReferenceComponent };
                case Data.BoundingBox3d data_BoundingBox3d:
                    return new Geometry.BoundingBox3d { Data = data_BoundingBox3d };
                case Data.DX.BRep data_BRep:
                    return new Design.BRep { Data = data_BRep };
                case Data.BSurface data_BSurface:
                    return new Geometry.BSurface { Data = data_BSurface };
                case Data.Circle data_Circle:
                    return new Geometry.Circle { Data = data_Circle };
                case Data.CompositeCurve data_CompositeCurve:
                    return new Geometry.CompositeCurve { Data = data_CompositeCurve };
                case Data.Ellipse data_Ellipse:
                    return new Geometry.Ellipse { Data = data_Ellipse };
                case Data.DX.DesignPoint data_DesignPoint:
                    return new Design.DesignPoint { Data = data_DesignPoint };
                case Data.DX.GeometryContainer data_GeometryContainer:
                    return new Design.GeometryContainer { Data = data_GeometryContainer };
                case Data.Line data_Line:
                    return new Geometry.Line { Data = data_Line };
                case Data.Matrix3d data_Matrix3d:
                    return new Math.Matrix3d { Data = data_Matrix3d };
                case Data.DX.Mesh data_Mesh:
                    return new Design.Mesh { Data = data_Mesh };
                case Data.ParamRange data_ParamRange:
                    return new Geometry.ParamRange { Data = data_ParamRange };
                case Data.Plane data_Plane:
                    return new Geometry.Plane { Data = data_Plane };
                case Data.Point data_Point:
                    return new Geometry.Point { Data = data_Point };
                case Data.Point3d data_Point3d:
                    return new Math.Point3d { Data = data_Point3d };
                case Data.Polyline data_Polyline:
                    return new Geometry.Polyline { Data = data_Polyline };
                case Data.Vector3d data_Vector3d:
                    return new Math.Vector3d { Data = data_Vector3d };
            }

            return null;
        }

        /// <summary>
        /// This value is shared by all callers, so setting it switches the id key for every later
        /// read in the process.
        /// </summary>
        public static JSONFormatSpecification DefaultJSONFormatSpec { get; set; }
    }
}
