using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Autodesk.GeometryUtilities.PrimitivesAPI.DX;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    /// <summary>
    /// ObjectFactory provide static methods files for creating and parsing broparately formatted Primitive objects files.
    /// </summary>
    public static partial class ObjectFactory
    {
        /// <summary>
        /// type of possible JSON formats.
        /// </summary>
        public enum JSONFormatSpecification
        {
            /// <summary>
            /// Autodesk Design Transactions.
            /// </summary>            
            ChangeSet = 1,
            /// <summary>
            /// Autodesk Platform Services JSON.
            /// </summary>
            APSJSON = 2
        }

        /// <summary>
        /// Maps a type tag to a constructor that takes the tag's version string and the JSON body.
        /// Lookups rely on TypeId equality, so two tags that compare equal share one entry.
        /// </summary>
        private static Dictionary<TypeId, Func<string, JObject, Components.Base>> typeIdMap;

        static ObjectFactory()
        {
            // The default format is set before the map is built. The static constructor runs once,
            // before any member of this class is first used, so both are ready by the first parse.
            DefaultJSONFormatSpec = JSONFormatSpecification.ChangeSet;
            InitMap();
        }

        /// <summary>
        /// Initializes factory method creation map.
        /// </summary>
        public static void InitMap()
        {
            // This assigns a new dictionary, so calling InitMap again discards any entries added
            // to the previous map since it was built. CurveSet and GeometryContainer both build a
            // Design.GeometryContainer, so a CurveSet tag reads back as that type.
            typeIdMap = new Dictionary<TypeId, Func<string, JObject, Components.Base>>()
            {
                // Components
                [DXTypes.Ids.BaseComponent] = (version, jsonObj) => new Components.BaseComponent(version, jsonObj),
                [DXTypes.Ids.BCurve] = (version, jsonObj) => new Geometry.BCurve(version, jsonObj),
                [DXTypes.Ids.BinaryReferenceComponent] = (version, jsonObj) => new Components.BinaryReferenceComponent(version, jsonObj),
                [DXTypes.Ids.BoundingBox3d] = (version, jsonObj) => new Geometry.BoundingBox3d(version, jsonObj),
                [DXTypes.Ids.BRep] = (version, jsonObj) => new Design.BRep(version, jsonObj),
                [DXTypes.Ids.BSurface] = (version, jsonObj) => new Geometry.BSurface(version, jsonObj),
                [DXTypes.Ids.Circle] = (version, jsonObj) => new Geometry.Circle(version, jsonObj),
                [DXTypes.Ids.CompositeCurve] = (version, jsonObj) => new Geometry.CompositeCurve(version, jsonObj),
                [DXTypes.Ids.Cone] = (version, jsonObj) => new Geometry.Cone(version, jsonObj),
                [DXTypes.Ids.CurveSet] = (version, jsonObj) => new Design.GeometryContainer(version, jsonObj),
                [DXTypes.Ids.Cylinder] = (version, jsonObj) => new Geometry.Cylinder(version, jsonObj),
                [DXTypes.Ids.DesignPoint] = (version, jsonObj) => new Design.DesignPoint(version, jsonObj),
                [DXTypes.Ids.Ellipse] = (version, jsonObj) => new Geometry.Ellipse(version, jsonObj),
                [DXTypes.Ids.EllipticalCone] = (version, jsonObj) => new Geometry.EllipticalCone(version, jsonObj),
                [DXTypes.Ids.EllipticalCylinder] = (version, jsonObj) => new Geometry.EllipticalCylinder(version, jsonObj),
                [DXTypes.Ids.GeometryComponent] = (version, jsonObj) => new Components.GeometryComponent(version, jsonObj),
                [DXTypes.Ids.GeometryContainer] = (version, jsonObj) => new Design.GeometryContainer(version, jsonObj),
                [DXTypes.Ids.GeometryData] = (version, jsonObj) => new Geometry.GeometryData(version, jsonObj),
                [DXTypes.Ids.Helix] = (version, jsonObj) => new Geometry.Helix(version, jsonObj),
                [DXTypes.Ids.Line] = (version, jsonObj) => new Geometry.Line(version, jsonObj),
                [DXTypes.Ids.Matrix3d] = (version, jsonObj) => new Math.Matrix3d(version, jsonObj),
                [DXTypes.Ids.Mesh] = (version, jsonObj) => new Design.Mesh(version, jsonObj),
                [DXTypes.Ids.ParamRange] = (version, jsonObj) => new Geometry.ParamRange(version, jsonObj),
                [DXTypes.Ids.Plane] = (version, jsonObj) => new Geometry.Plane(version, jsonObj),
                [DXTypes.Ids.Point] = (version, jsonObj) => new Geometry.Point(version, jsonObj),
                [DXTypes.Ids.Point2d] = (version, jsonObj) => new Math.Point2d(version, jsonObj),
                [DXTypes.Ids.Point3d] = (version, jsonObj) => new Math.Point3d(version, jsonObj),
                [DXTypes.Ids.Polyline] = (version, jsonObj) => new Geometry.Polyline(version, jsonObj),
                [DXTypes.Ids.Sphere] = (version, jsonObj) => new Geometry.Sphere(version, jsonObj),
                [DXTypes.Ids.Torus] = (version, jsonObj) => new Geometry.Torus(version, jsonObj),
                [DXTypes.Ids.TransformationComponent] = (version, jsonObj) => new Components.TransformationComponent(version, jsonObj),
                [DXTypes.Ids.UnitComponent] = (version, jsonObj) => new Components.UnitComponent(version, jsonObj),
                [DXTypes.Ids.Vector2d] = (version, jsonObj) => new Math.Vector2d(version, jsonObj),
                [DXTypes.Ids.Vector3d] = (version, jsonObj) => new Math.Vector3d(version, jsonObj),
            };
        }

        /// <summary>
        /// Helper for creating object given TypeId of the object.
        /// </summary>
        /// <param name="jsonObj">JSON object to create object.</param>
        /// <param name="typeId">TypeId of the object.</param>
        /// <returns>Object given TypeId of the object.</returns>
        public static Components.Base BaseFromTypeId(this JObject jsonObj, TypeId typeId)
        {
            // An unknown tag throws JSONUnknownTypeException instead of returning null, so this
            // method never returns null for an unmapped tag.
            if (!typeIdMap.ContainsKey(typeId))
            {
                throw new JSONUnknownTypeException($@"Unknown type: ""{typeId}""");
            }
            // The version is taken from the TypeId, not from the JSON body. All versions of one
            // tag reach the same constructor, and that constructor must handle each version it may
            // receive.
            return typeIdMap[typeId].Invoke(typeId.Version, jsonObj);
        }

        /// <summary>
        /// Helper for creating object given TypeId of the object.
        /// </summary>
        /// <param name="jsonToken">JSON token to create object.</param>
        /// <returns>Object given TypeId of the object.</returns>
        public static Components.Base BaseFromObjectTypeId(this JToken jsonToken)
        {
            // This is a direct cast, so a token that is not a JSON object, such as an array or a
            // value, throws InvalidCastException rather than JSONParseException.
            var jsonObj = (JObject)jsonToken;
            // A missing "typeid" key throws JSONParseException. Its string value is parsed into a
            // TypeId, which carries both the type name and the version used for construction.
            return jsonObj.ContainsKey(TypeIds.TypeIdKey) ? 
                jsonObj.BaseFromTypeId(new TypeId((string)jsonObj[TypeIds.TypeIdKey])) : 
                throw new JSONParseException("Object does not contain a \"typeid\" property");
        }

        /// <summary>
        /// Helper for creating object given TypeId of the object.
        /// </summary>
        /// <tparam name="T">Type of the object to create.</tparam>
        /// <param name="jsonToken">JSON token to create object.</param>
        /// <returns>Object given TypeId of the object.</returns>
        public static T FromObjectTypeId<T>(this JToken jsonToken) where T : Components.Base
        {
            // The object is fully constructed before its type is checked. If it is not a T, the
            // "as" cast yields null and a JSONParseException naming T is thrown, so callers never
            // receive null from here.
            var obj = jsonToken.BaseFromObjectTypeId() as T;
            return (obj != null) ? obj : throw new JSONParseException("Object is not a \"" + typeof(T).Name + "\"");
        }

        /// <summary>
        /// Helper for creating an object of type T given the TypeId of the object.
        /// </summary>
        /// <tparam name="T">Type of the object to create.</tparam>
        /// <param name="jsonObj">JSON object to create object.</param>
        /// <param name="typeId">TypeId of the object.</param>
        /// <returns>Object given TypeId of the object.</returns>
        public static T FromTypeId<T>(this JObject jsonObj, TypeId typeId) where T : Components.Base
        {
            var obj = jsonObj.BaseFromTypeId(typeId) as T;
            return (obj != null) ? obj : throw new JSONParseException("Object is not a \"" + typeof(T).Name + "\"");
        }

        /// <summary>
        /// Helper for creating a Geometry object.  This first token must be the name of the geometry and only parses that geometry type.
        /// </summary>
        /// <param name="jsonToken">JSON object to create object.</param>
        /// <returns>Geometry parsed from Json token.</returns>
        public static Geometry.Geometry ParseGeometry(this JToken jsonToken)
        {
            // Only the first property is read and any later ones are ignored. For example, in
            // {"Circle": {...}} the property name is the type tag and its value is the body. An
            // empty object makes First null and throws NullReferenceException. A first value that
            // is not an object fails the cast.
            var firstChild = (JProperty)((JObject)jsonToken).First;
            return FromTypeId<Geometry.Geometry>((JObject)firstChild.Value, new TypeId(firstChild.Name));
        }

        /// <summary>
        /// Helper for creating a IOComponent object from design geometry.
        /// </summary>
        /// <param name="data">Design geometry to be converted to IOComponent.</param>
        /// <returns>Object that derrives from IOComponent.</returns>
        public static Components.Base ToIOObject(this Base data)
        {
            // Each case is tested in order, and the first type that matches wins. A derived type
            // listed after one of its base types would never reach its own case, so keep more
            // specific types above their bases. The DX-qualified names are resolved against the DX
            // namespace, while the IO wrappers are qualified with Geometry, Design, Math or
            // Components.
            switch (data)
            {
                case BCurve bcurveValue:
                    // Each wrapper holds the passed instance by reference through Data, so later
                    // changes to that instance are seen when the wrapper is written.
                    return new Geometry.BCurve() { Data = bcurveValue };
                case DX.BinaryReferenceComponent binaryReferenceValue:
                    return new Components.BinaryReferenceComponent() { Data = binaryReferenceValue };
                case BoundingBox3d boundingBox3dValue:
                    return new Geometry.BoundingBox3d() { Data = boundingBox3dValue };
                case DX.BRep bRepValue:
                    return new Design.BRep() { Data = bRepValue };
                case BSurface bsurfaceValue:
                    return new Geometry.BSurface() { Data = bsurfaceValue };
                case Circle circleValue:
                    return new Geometry.Circle() { Data = circleValue };
                case CompositeCurve compositeCurveValue:
                    return new Geometry.CompositeCurve() { Data = compositeCurveValue };
                case Cone coneValue:
                    return new Geometry.Cone() { Data = coneValue };
                case Cylinder cylinderValue:
                    return new Geometry.Cylinder() { Data = cylinderValue };
                case Ellipse ellipseValue:
                    return new Geometry.Ellipse() { Data = ellipseValue };
                case EllipticalCone ellipticalConeValue:
                    return new Geometry.EllipticalCone() { Data = ellipticalConeValue };
                case EllipticalCylinder ellipticalCylinderValue:
                    return new Geometry.EllipticalCylinder() { Data = ellipticalCylinderValue };
                case DX.DesignPoint designPointValue:
                    return new Design.DesignPoint() { Data = designPointValue };
                case DX.GeometryContainer geometryContainerValue:
                    return new Design.GeometryContainer() { Data = geometryContainerValue };
                case Helix helixValue:
                    return new Geometry.Helix() { Data = helixValue };
                case Line lineValue:
                    return new Geometry.Line() { Data = lineValue };
                case Matrix3d matrix3dValue:
                    return new Math.Matrix3d() { Data = matrix3dValue };
                case DX.Mesh meshValue:
                    return new Design.Mesh() { Data = meshValue };
                case ParamRange paramRangeValue:
                    return new Geometry.ParamRange() { Data = paramRangeValue };
                case Plane planeValue:
                    return new Geometry.Plane() { Data = planeValue };
                case Point pointValue:
                    return new Geometry.Point() { Data = pointValue };
                case Point3d point3dValue:
                    return new Math.Point3d() { Data = point3dValue };
                case Polyline polylineValue:
                    return new Geometry.Polyline() { Data = polylineValue };
                case Sphere sphereValue:
                    return new Geometry.Sphere() { Data = sphereValue };
                case Torus torusValue:
                    return new Geometry.Torus() { Data = torusValue };
                case Vector3d vector3dValue:
                    return new Math.Vector3d() { Data = vector3dValue };
            }
            // Null input, and any type not listed above, falls through to here, so callers must
            // check for null.
            return null;
        }

        /// <summary>
        /// Get/Set default JSON format specification to determine parsing and reader/writer options. 
        /// </summary>
        public static JSONFormatSpecification DefaultJSONFormatSpec { get; set; }
    }
}
