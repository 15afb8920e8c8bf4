/*
 * Base for all property values. Each subclass writes itself to a JObject tagged with a "type"
 * string and reads itself back, and CreateFromJSON is the single factory that maps that tag to the
 * matching subclass. Nested values, as in bounded values and property sets, go back through the
 * same factory.
 */
using System;

using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Abstract base class for a value.
    /// </summary>
    public abstract class ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        internal ValueBase()
        {
        }

        // ======= SERIALIZATION FUNCTIONS =========
        internal abstract JObject ToJSON();

        internal abstract void FromJSON(JObject jObj);

        /// <summary>
        /// Returns null for a null object, a missing or blank "type", or an unrecognized type, so
        /// callers must handle null.
        /// </summary>
        internal static ValueBase CreateFromJSON(JObject jObj)
        {
            if (jObj == null)
                return null;

            var type = jObj["type"]?.ToString();
            if (string.IsNullOrWhiteSpace(type))
                return null;

            // Matching ignores case, so "Double", "double" and "DOUBLE" all produce a ValueDouble.
            // Each constructor below takes the whole JObject and reads its own fields from it.
            switch (type.ToUpperInvariant())
            {
                case "STRING":
                    return new ValueString(jObj);
                case "DOUBLE":
                    return new ValueDouble(jObj);
                case "INT":
                    return new ValueInt(jObj);
                case "LONG":
                    return new ValueLong(jObj);
                case "UINT":
                    return new ValueUInt(jObj);
                case "BOOL":
                    return new ValueBool(jObj);
                case "NULL":
                    return new ValueNull(jObj);
                case "VALUEID":
                    return new ValueId(jObj);
                case "VALUEIDSET":
                    return new ValueIdSet(jObj);
                case "ENUM":
                    return new ValueEnum(jObj);
                case "MEASURE":
                    return new ValueMeasure(jObj);
                case "MEASUREWITHUNIT":
                    return new ValueMeasureWithUnit(jObj);
                case "BOUNDED":
                    return new ValueBounded(jObj);
                case "POINT3D":
                    return new ValuePoint3d(jObj);
                case "POINT2D":
                    return new ValuePoint2d(jObj);
                case "TIME":
                    return new ValueTime(jObj);
                case "JSON":
                    return new ValueJSON(jObj);
                case "BINARY":
                    return new ValueBinary(jObj);
                default:
                    return null;
            }
        }
    }
}
