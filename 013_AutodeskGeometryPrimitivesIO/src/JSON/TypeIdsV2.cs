namespace Autodesk.GeometryPrimitives.IO.JSON
{
    /// <summary>
    /// Schema identifiers for the second type-id version. Geometry ids move to the 2.0.0 suffix,
    /// and design-namespace ids move under the data exchange namespace. Both changes alter the full
    /// id string, so JSON typed with one set does not match lookups made with the other.
    /// </summary>
    public class TypeIdsV2 : TypeIds
    {
        /// <summary>
        /// adskPlatformChangeset TypeId.
        /// </summary>
        public override TypeId AdskPlatformChangeset { get { return new TypeId("autodesk.data:binaryFormat.adskPlatformChangeset-1.0.0"); } }

        /// <summary>
        /// baseComponent TypeId.
        /// </summary>
        public override TypeId BaseComponent { get { return new TypeId("autodesk.data:exchange.component.base-1.0.0"); } }

        /// <summary>
        /// bcurve TypeId.
        /// </summary>
        public override TypeId BCurve { get { return new TypeId("autodesk.geometry.curve:bcurve-2.0.0"); } }

        /// <summary>
        /// bsurface TypeId.
        /// </summary>
        public override TypeId BSurface { get { return new TypeId("autodesk.geometry.surface:bsurface-2.0.0"); } }

        /// <summary>
        /// binaryReferenceComponent TypeId.
        /// </summary>
        public override TypeId BinaryReferenceComponent { get { return new TypeId("autodesk.data:binary.reference.component-1.0.0"); } }

        /// <summary>
        /// bool TypeId.
        /// </summary>
        public override TypeId Bool { get { return new TypeId("Bool"); } }

        /// <summary>
        /// boundingbox3d TypeId.
        /// </summary>
        public override TypeId BoundingBox3d { get { return new TypeId("autodesk.geometry:boundingbox3d-2.0.0"); } }

        /// <summary>
        /// brep TypeId.
        /// </summary>
        public override TypeId BRep { get { return new TypeId("autodesk.data:exchange.geometry.brep-1.0.0"); } }

        /// <summary>
        /// circle TypeId.
        /// </summary>
        public override TypeId Circle { get { return new TypeId("autodesk.geometry.curve:circle-2.0.0"); } }

        /// <summary>
        /// compositecurve TypeId.
        /// </summary>
        public override TypeId CompositeCurve { get { return new TypeId("autodesk.geometry.curve:compositecurve-2.0.0"); } }

        /// <summary>
        /// curve TypeId.
        /// </summary>
        public override TypeId Curve { get { return new TypeId("autodesk.geometry.curve:curve-2.0.0"); } }

        /// <summary>
        /// curveset TypeId.
        /// </summary>
        public override TypeId CurveSet { get { return new TypeId("autodesk.data:exchange.geometry.curveSet-1.0.0"); } }

        /// <summary>
        /// point TypeId.
        /// </summary>
        public override TypeId DesignPoint { get { return new TypeId("autodesk.data:exchange.geometry.point-1.0.0"); } }

        /// <summary>
        /// ellipse TypeId.
        /// </summary>
        public override TypeId Ellipse { get { return new TypeId("autodesk.geometry.curve:ellipse-2.0.0"); } }

        /// <summary>
        /// fdxAccHost TypeId.
        /// </summary>
        public override TypeId FdxAccHost { get { return new TypeId("autodesk.data:exchange.host.acc-2.0.0"); } }

        /// <summary>
        /// fdxExchangeContainer TypeId.
        /// </summary>
        public override TypeId FdxExchangeContainer { get { return new TypeId("autodesk.fdx:space.exchangecontainer-1.0.0"); } }

        /// <summary>
        /// float64 TypeId.
        /// </summary>
        public override TypeId Float64 { get { return new TypeId("Float64"); } }

        /// <summary>
        /// geometry TypeId.
        /// </summary>
        public override TypeId Geometry { get { return new TypeId("autodesk.geometry:geometry-2.0.0"); } }

        /// <summary>
        /// geometryAsset TypeId.
        /// </summary>
        public override TypeId GeometryAsset { get { return new TypeId("autodesk.data:exchange.asset.geometry-1.0.0"); } }

        /// <summary>
        /// geometryComponent TypeId.
        /// </summary>
        public override TypeId GeometryComponent { get { return new TypeId("autodesk.data:exchange.component.geometry-1.0.0"); } }

        /// <summary>
        /// geometryContainer TypeId.
        /// </summary>
        public override TypeId GeometryContainer { get { return new TypeId("autodesk.data:exchange.geometry.geometryContainer-1.0.0"); } }

        /// <summary>
        /// geometryData TypeId.
        /// </summary>
        public override TypeId GeometryData { get { return new TypeId("autodesk.data:exchange.geometry.geometryData-2.0.0"); } }

        /// <summary>
        /// line TypeId.
        /// </summary>
        public override TypeId Line { get { return new TypeId("autodesk.geometry.curve:line-2.0.0"); } }

        /// <summary>
        /// matrix44d TypeId.
        /// </summary>
        public override TypeId Matrix3d { get { return new TypeId("autodesk.math:matrix44d-2.0.0"); } }

        /// <summary>
        /// tritonMesh TypeId.
        /// </summary>
        public override TypeId Mesh { get { return new TypeId("autodesk.data:exchange.geometry.tritonMesh-1.0.0"); } }

        /// <summary>
        /// paramrange TypeId.
        /// </summary>
        public override TypeId ParamRange { get { return new TypeId("autodesk.geometry:paramrange-2.0.0"); } }

        /// <summary>
        /// paramrange type TypeId.
        /// </summary>
        public override TypeId ParamRangeType { get { return new TypeId("autodesk.geometry:paramrange.type-1.0.0"); } }

        /// <summary>
        /// plane TypeId.
        /// </summary>
        public override TypeId Plane { get { return new TypeId("autodesk.geometry.surface:plane-2.0.0"); } }

        /// <summary>
        /// point TypeId.
        /// </summary>
        public override TypeId Point { get { return new TypeId("autodesk.geometry:point-2.0.0"); } }

        /// <summary>
        /// point3d TypeId.
        /// </summary>
        public override TypeId Point3d { get { return new TypeId("autodesk.math:point3d-2.0.0"); } }

        /// <summary>
        /// polyline TypeId.
        /// </summary>
        public override TypeId Polyline { get { return new TypeId("autodesk.geometry.curve:polyline-2.0.0"); } }

        /// <summary>
        /// String TypeId.
        /// </summary>
        public override TypeId String { get { return new TypeId("String"); } }

        /// <summary>
        /// surface TypeId.
        /// </summary>
        public override TypeId Surface { get { return new TypeId("autodesk.geometry.surface:surface-2.0.0"); } }

        /// <summary>
        /// transformationComponent TypeId.
        /// </summary>
        public override TypeId TransformationComponent { get { return new TypeId("autodesk.data:exchange.component.transformation-1.0.0"); } }

        /// <summary>
        /// uint32 TypeId.
        /// </summary>
        public override TypeId Uint32 { get { return new TypeId("Uint32"); } }

        /// <summary>
        /// centimeters unit TypeId.
        /// </summary>
        public override TypeId UnitCentimeters { get { return new TypeId("autodesk.unit.unit:centimeters-2.0.0"); } }

        /// <summary>
        /// unitComponent TypeId.
        /// </summary>
        public override TypeId UnitComponent { get { return new TypeId("autodesk.data:exchange.component.unit-1.0.0"); } }

        /// <summary>
        /// radians unit TypeId.
        /// </summary>
        public override TypeId UnitRadians { get { return new TypeId("autodesk.unit.unit:radians-2.0.0"); } }

        /// <summary>
        /// vector3d TypeId.
        /// </summary>
        public override TypeId Vector3d { get { return new TypeId("autodesk.math:vector3d-2.0.0"); } }
    }
}
