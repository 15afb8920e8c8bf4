/*
 * Holds the process-wide schema version and answers every serialization type id through it. The
 * static Schema starts at V1. Each Ids property looks up the TypeIds instance for the current
 * Schema on every read, so a schema change redirects all ids at once without any cached copy to
 * refresh. Setting Schema also calls ObjectFactory.InitMap after the new value is stored. Because
 * this state is static, one schema applies to every caller in the process at the same time.
 */
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    public static class DXTypes
    {
        private static SchemaVersion schema = SchemaVersion.V1;
        /// <summary>
        /// The setter calls ObjectFactory.InitMap on every assignment, even when the value is
        /// unchanged. The field is written first, so that call sees the new version if it reads
        /// Schema.
        /// </summary>
        public static SchemaVersion Schema
        {
            get => schema;
            set
            {
                schema = value;
                ObjectFactory.InitMap();
            }
        }

        /// <summary>
        /// Only V1 and V2 have entries. A Schema holding any other value makes every Ids property
        /// throw KeyNotFoundException from the dictionary indexer. Both TypeIds instances are
        /// created once, when the class is initialized.
        /// </summary>
        private static readonly Dictionary<SchemaVersion, TypeIds> typesMap = new Dictionary<SchemaVersion, TypeIds>()
        {
            [SchemaVersion.V1] = new TypeIdsV1(),
            [SchemaVersion.V2] = new TypeIdsV2(),
        };
        /// <summary>
        /// Every type id used in serialization comes from here, so changing Schema changes the keys
        /// of all later output.
        /// </summary>
        public static class Ids
        {
            /// <summary>
            /// Each property indexes typesMap with Schema at the moment of the call. After a switch
            /// from V1 to V2, the next read returns the V2 instance's id, while a TypeId read
            /// earlier still refers to the V1 one.
            /// </summary>
            public static TypeId AdskPlatformChangeset => typesMap[Schema].AdskPlatformChangeset;
            public static TypeId BaseComponent => typesMap[Schema].BaseComponent;
            public static TypeId BCurve => typesMap[Schema].BCurve;
            public static TypeId BSurface => typesMap[Schema].BSurface;
            public static TypeId BinaryReferenceComponent => typesMap[Schema].BinaryReferenceComponent;
            public static TypeId Bool => typesMap[Schema].Bool;
            public static TypeId BoundingBox3d => typesMap[Schema].BoundingBox3d;
            public static TypeId BRep => typesMap[Schema].BRep;
            public static TypeId Circle => typesMap[Schema].Circle;
            public static TypeId CompositeCurve => typesMap[Schema].CompositeCurve;
            public static TypeId Cone => typesMap[Schema].Cone;
            public static TypeId Curve => typesMap[Schema].Curve;
            public static TypeId CurveSet => typesMap[Schema].CurveSet;
            public static TypeId Cylinder => typesMap[Schema].Cylinder;
            public static TypeId DesignPoint => typesMap[Schema].DesignPoint;
            public static TypeId Ellipse => typesMap[Schema].Ellipse;
            public static TypeId EllipticalCone => typesMap[Schema].EllipticalCone;
            public static TypeId EllipticalCylinder => typesMap[Schema].EllipticalCylinder;
            public static TypeId Float64 => typesMap[Schema].Float64;
            public static TypeId GeometryComponent => typesMap[Schema].GeometryComponent;
            public static TypeId GeometryContainer => typesMap[Schema].GeometryContainer;
            public static TypeId GeometryData => typesMap[Schema].GeometryData;
            public static TypeId Helix => typesMap[Schema].Helix;
            public static TypeId Line => typesMap[Schema].Line;
            public static TypeId Matrix3d => typesMap[Schema].Matrix3d;
            public static TypeId Mesh => typesMap[Schema].Mesh;
            public static TypeId ParamRange => typesMap[Schema].ParamRange;
            public static TypeId ParamRangeType => typesMap[Schema].ParamRangeType;
            public static TypeId Plane => typesMap[Schema].Plane;
            public static TypeId Point => typesMap[Schema].Point;
            public static TypeId Point2d => typesMap[Schema].Point2d;
            public static TypeId Point3d => typesMap[Schema].Point3d;
            public static TypeId Polyline => typesMap[Schema].Polyline;
            public static TypeId Sphere => typesMap[Schema].Sphere;
            public static TypeId String => typesMap[Schema].String;
            public static TypeId Surface => typesMap[Schema].Surface;
            public static TypeId Torus => typesMap[Schema].Torus;
            public static TypeId TransformationComponent => typesMap[Schema].TransformationComponent;
            public static TypeId Uint32 => typesMap[Schema].Uint32;
            public static TypeId UnitCentimeters => typesMap[Schema].UnitCentimeters;
            public static TypeId UnitComponent => typesMap[Schema].UnitComponent;
            public static TypeId UnitRadians => typesMap[Schema].UnitRadians;
            public static TypeId Vector2d => typesMap[Schema].Vector2d;
            public static TypeId Vector3d => typesMap[Schema].Vector3d;
        }
    }
}
