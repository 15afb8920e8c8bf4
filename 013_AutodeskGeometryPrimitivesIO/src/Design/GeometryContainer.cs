/*
 * Holds lists of curves, points, surfaces, breps and meshes in a Data.DX.GeometryContainer and
 * converts it to and from change-set JSON. Under the geometry key each kind is stored as a
 * separate array, keyed by the PropertyName of its typed array class and given an inner name
 * (curves, points, surfaces, breps, polygonmeshes) that reading and writing must use alike.
 * Writing wraps each stored item in its IO type and omits kinds with no items; reading fills a
 * fresh Data from whichever kinds are present.
 */
using Newtonsoft.Json.Linq;
using Autodesk.GeometryPrimitives.IO.Uncategorized;
using Autodesk.GeometryPrimitives.Data;
using Autodesk.GeometryPrimitives.IO.JSON;
using Autodesk.GeometryPrimitives.IO.Geometry;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    /// <summary>
    /// This class holds collections of curves, points, surfaces, breps and meshes.
    /// </summary>
    public class GeometryContainer : BinaryGeometry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GeometryContainer() : base() { }

        /// <summary>
        /// Constructor creates an instance by parsing provided JSON string.
        /// </summary>
        /// <param name="json">A JSON string.</param>
        public GeometryContainer(string json) { Parse(json); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">A JSON version string.</param>
        /// <param name="jsonObj">A JSON object.</param>
        public GeometryContainer(string version, Newtonsoft.Json.Linq.JObject jsonObj) { Parse(version, jsonObj); }

        /// <summary>
        /// Convenience property accessor for data as internal type.
        /// </summary>
        public new Autodesk.GeometryPrimitives.Data.DX.GeometryContainer Data
        {
            get { return (Autodesk.GeometryPrimitives.Data.DX.GeometryContainer)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// See <see cref="Base.TypeId"/>.
        /// </summary>
        public override TypeId TypeId
        {
            get { return JSON.DXTypes.Ids.GeometryContainer; }
        }

        /// <summary>
        /// <see cref="Geometry.ParseChangeSetJSON(string, JToken)"/>.
        /// </summary>
        /// <param name="version">JSON version.</param>
        /// <param name="jsonToken"><see cref="Geometry.ParseChangeSetJSON(string, JToken)"/>.</param>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // This read happens before the version check and outside the try: a missing geometry
            // key gives null here and a NullReferenceException at the first ContainsKey, wrapped
            // as JSONParseException, while a geometry value that is not an object throws
            // InvalidCastException unwrapped.
            JObject geometryProp = (JObject)jsonToken["geometry"];

            // Only 1.0.0 and 2.0.0 are accepted; other versions throw JSONVersionException without
            // being wrapped.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // Data is replaced before any array is read, so earlier contents are dropped,
                    // and if a later step throws, Data is left holding the kinds read so far.
                    Data = new Data.DX.GeometryContainer();

                    // Each kind is optional; an absent key leaves that list as the new container
                    // created it. Elements with unknown type ids are skipped by the array
                    // constructor.
                    if (geometryProp.ContainsKey(CurveArray.PropertyName))
                    {
                        foreach (var curve in new CurveArray(geometryProp[CurveArray.PropertyName], "curves"))
                        {
                            Data.Curves.Add(curve.Data);
                        }
                    }

                    if (geometryProp.ContainsKey(PointArray.PropertyName))
                    {
                        foreach (var pt in new PointArray(geometryProp[PointArray.PropertyName], "points"))
                        {
                            Data.Points.Add(pt.Data);
                        }
                    }

                    if (geometryProp.ContainsKey(SurfaceArray.PropertyName))
                    {
                        foreach (var surface in new SurfaceArray(geometryProp[SurfaceArray.PropertyName], "surfaces"))
                        {
                            Data.Surfaces.Add(surface.Data);
                        }
                    }

                    if (geometryProp.ContainsKey(BRepArray.PropertyName))
                    {
                        foreach (var brep in new BRepArray(geometryProp[BRepArray.PropertyName], "breps"))
                        {
                            Data.BReps.Add(brep.Data);
                        }
                    }

                    if (geometryProp.ContainsKey(MeshArray.PropertyName))
                    {
                        // The inner name polygonmeshes must match the one ToChangeSetJSON passes
                        // for meshes.
                        foreach (var polyMesh in new MeshArray(geometryProp[MeshArray.PropertyName], "polygonmeshes"))
                        {
                            Data.Meshes.Add(polyMesh.Data);
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw new JSONParseException("Error parsing point JSON." , ex);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + this.GetType().Name + "\" JSON.");
            }
        }

        /// <summary>
        /// <see cref="Geometry.ToChangeSetJSON(bool)"/>.
        /// </summary>
        /// <param name="includeTypeId"><see cref="Geometry.ToChangeSetJSON(bool)"/>.</param>
        /// <returns><see cref="Geometry.ToChangeSetJSON(bool)"/>.</returns>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (this.Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            JObject geoProp = new JObject();

            #region Populate actual geometry List(s).
            var curves = new CurveArray();
            foreach (var c in this.Data.Curves)
            {
                // Curves and surfaces go through ToIOObject and a cast, which throws
                // InvalidCastException if the result is not of the expected IO type; points, breps
                // and meshes are wrapped directly by setting Data.
                curves.Add((Autodesk.GeometryPrimitives.IO.Geometry.Curve)c.ToIOObject());
            }
            // Empty kinds are left out, so an empty container serializes as a geometry object with
            // no properties. For example, two points and nothing else yield one key,
            // PointArray.PropertyName, holding both points.
            if( curves.Count != 0 )
            {
                geoProp[CurveArray.PropertyName] = curves.ToHFDMArray("curves");
            }

            var pts = new PointArray();
            foreach (var p in this.Data.Points)
            {
                pts.Add(new Autodesk.GeometryPrimitives.IO.Geometry.Point() { Data = p });
            }
            if(pts.Count != 0)
            {
                geoProp[PointArray.PropertyName] = pts.ToHFDMArray("points");
            }

            var surfaces = new SurfaceArray();
            foreach(var s in this.Data.Surfaces)
            {
                surfaces.Add((Autodesk.GeometryPrimitives.IO.Geometry.Surface)s.ToIOObject());
            }
            if(surfaces.Count != 0)
            {
                geoProp[SurfaceArray.PropertyName] = surfaces.ToHFDMArray("surfaces");
            }

            var bReps = new BRepArray();
            foreach (var br in this.Data.BReps)
            {
                bReps.Add(new BRep() { Data = br });
            }
            if (bReps.Count != 0)
            {
                geoProp[BRepArray.PropertyName] = bReps.ToHFDMArray("breps");
            }

            var meshes = new MeshArray();
            foreach (var pgon in this.Data.Meshes)
            {
                meshes.Add(new Mesh() { Data = pgon });
            }
            if (meshes.Count != 0)
            {
                geoProp[MeshArray.PropertyName] = meshes.ToHFDMArray("polygonmeshes");
            }
            #endregion

            return new JObject()
            {
                ["geometry"] = geoProp
            }.ConditionallyType(this.TypeId, includeTypeId);
        }
        /// <summary>
        /// Equality compares Data with ==; null or any object that is not a GeometryContainer is
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as GeometryContainer;

            if (that == null)
                return false;

            return this.Data == that.Data;
        }

        /// <summary>
        /// Validation is delegated to Data, so Data must be set first.
        /// </summary>
        public override void Validate()
        {
            this.Data.Validate();
        }
    }
}
