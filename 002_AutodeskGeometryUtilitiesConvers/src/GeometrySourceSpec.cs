/*
 * Carries in-memory geometry as a conversion source and round-trips it through JSON. ToJSON writes
 * the geometry under "primitive-geometry" with its lowercased class name as "type". FromJSON uses
 * that name to look up a constructor in primitiveTypeMap and rebuild the data. Validate enforces
 * the Mesh-or-BRep rule for single conversions and registers the spec in the id set for
 * multi-source ones. SourceFormat is derived from the runtime type of GeometryData.
 */
using Autodesk.GeometryUtilities.BRepAPI;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using IOBase = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;
using IOGeometry = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Conversion source specification for mesh and brep geometric data input defining the data struture.
    /// Only a single input structure should exist in a specification item.
    /// </summary>
    public class GeometrySourceSpec : SourceSpec
    {
        /// <summary>
        /// Container of Mesh or BRep (and its styles) for conversion input source data.
        /// </summary>
        public Geometry GeometryData { get; set; } = null;

        /// <summary>
        /// Map from Json jGeom["type"] value to the constructor of the matching primitive IO object.
        /// </summary>
        private static Dictionary<string, Func<string, IOBase>> primitiveTypeMap = new Dictionary<string, Func<string, IOBase>>()
        {
            { "point", (s) => new IOGeometry.Point(s) },
            { "line", (s) => new IOGeometry.Line(s) },
            { "plane", (s) => new IOGeometry.Plane(s) },
            { "circle", (s) => new IOGeometry.Circle(s) },
            { "ellipse", (s) => new IOGeometry.Ellipse(s) },
            { "sphere", (s) => new IOGeometry.Sphere(s) },
            { "polyline", (s) => new IOGeometry.Polyline(s) },
            { "bcurve", (s) => new IOGeometry.BCurve(s) },
            { "compositecurve", (s) => new IOGeometry.CompositeCurve(s) },
        };

        internal override JObject ToJSON()
        {
            // The using block disposes the format changer on every exit, including the early
            // return in FromJSON, so both directions share the same scope.
            using (new APSJSONFormatChanger())
            {
                var jSource = base.ToJSON();

                jSource["type"] = (int)SourceSpecType.Geometry;
                // When the factory returns null, no "primitive-geometry" key is written and only
                // the base fields and type are serialized.
                var primitiveObj = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.ObjectFactory.ToIOObject(GeometryData);
                if (primitiveObj != null)
                {
                    // The "type" value is the class name in lower case, so a Sphere is written as
                    // "sphere", which matches a primitiveTypeMap key on read.
                    jSource["primitive-geometry"] = new JObject()
                    {
                        ["type"] = GeometryData.GetType().Name.ToLower(),
                        ["geometry"] = primitiveObj.ToJSON(false)
                    };
                }
                return jSource;
            }
        }

        internal override void FromJSON(JObject? jObj)
        {
            using (new APSJSONFormatChanger())
            {
                base.FromJSON(jObj);
                // A null object keeps whatever the base call set and leaves GeometryData
                // untouched.
                if (jObj == null)
                    return;

                JObject? primitiveData = jObj["primitive-geometry"] as JObject;
                // A missing or non-object "primitive-geometry" or "geometry" entry is skipped
                // silently rather than raising an error.
                if (primitiveData != null)
                {
                    JObject? geomObj = primitiveData["geometry"] as JObject;
                    if (geomObj != null)
                    {
                        string typeName = primitiveData["type"].ToString();
                        // An unknown type name is ignored and leaves GeometryData as it was, so
                        // Validate will later reject a spec whose data is still null.
                        if (primitiveTypeMap.ContainsKey(typeName))
                        {
                            // The constructor is given the geometry object re-serialized as a
                            // string, and its Data is cast back to Geometry.
                            var primitiveIOObj = primitiveTypeMap[typeName](geomObj.ToString());
                            GeometryData = (Geometry)primitiveIOObj.Data;
                        }
                    }
                }
            }
        }

        internal override void Validate(FullContext context, DataFormat targetFormat, bool isMulti, SourceSpecSet idSet)
        {
            base.Validate(context, targetFormat, isMulti, idSet);
            // This check runs before any type test, so a spec with no geometry fails whether or
            // not it is multi-source.
            if (GeometryData == null)
                throw new Exceptions.SourceDataException("No geometry data specified in the geometry source spec.");

            // Only single conversions restrict the type. In a multi-source conversion, any
            // Geometry subtype passes this point.
            if (!isMulti)
            {
                bool isMesh = GeometryData is MeshAPI.Mesh;
                bool isBRep = GeometryData is BRepAPI.Body;
                if (!isMesh && !isBRep)
                    throw new Exceptions.SourceDataException("For single geometry based conversions, the geometry data must be a Mesh or BRep Body.");

                var sourceFormat = SourceFormat;
                // For a Mesh, SourceFormat is DataFormat.Mesh, and that format must support
                // conversion to the requested target.
                if (!sourceFormat.SupportsConversionTo(targetFormat))
                    throw new Exceptions.UnsupportedConversionException($"Geometry conversion from {sourceFormat} to {targetFormat} are not supported.");
            }

            // Ids are registered only in multi-source mode. A second Add of an equal spec returns
            // false and raises the duplicate error.
            if (isMulti && !idSet.Add(this))
                throw new Exceptions.DuplicateIdException("Duplicate id or circular reference detected in multi-source conversion.");
        }

        /// <summary>
        /// Returns the format of the associated Geometry data. If the
        /// Geometry is of unknown type, returns Unknown
        /// </summary>
        public override DataFormat SourceFormat
        {
            get
            {
                // The null test comes first, so a spec without data reports Unknown rather than
                // failing on the type checks.
                if (GeometryData == null)
                    return DataFormat.Unknown;
                else if (GeometryData is MeshAPI.Mesh)
                    return DataFormat.Mesh;
                else if (GeometryData is BRepAPI.Body)
                    return DataFormat.BRep;
                else 
                    return DataFormat.Unknown;
            }
        }
    }
}
