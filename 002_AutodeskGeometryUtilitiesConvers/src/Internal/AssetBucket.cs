/*
 * Groups conversion specs that share one target format and one source format, both read from the
 * first item. Add throws ArgumentException on a mismatch. When ContainsDuplicates is set, the
 * checks are skipped and both format properties report Unknown.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal;

internal class AssetBucket : List<AssetConversionSpec>
{
    /// <summary>
    /// This must be set before the second Add for specs with mixed formats to be accepted.
    /// </summary>
    public bool ContainsDuplicates;

    public new void Add(AssetConversionSpec conversion)
    {
        if (Count > 0 && !ContainsDuplicates)
        {
            // Example: if the first item targets X, a later item that targets Y throws here.
            if (conversion.TargetFormat != TargetFormat)
                throw new ArgumentException("Output formats in a single bucket must match.");
            if (conversion.Source.SourceFormat != SourceFormat)
                throw new ArgumentException("Source formats in a single bucket must match.");
        }

        base.Add(conversion);
    }

    public DataFormat TargetFormat
    {
        get
        {
            if (Count == 0 || ContainsDuplicates)
                return DataFormat.Unknown;

            return this[0].TargetFormat;
        }
    }

    public DataFormat SourceFormat
    {
        get
        {
            if (Count == 0 || ContainsDuplicates)
                return DataFormat.Unknown;

            return this[0].Source.SourceFormat;
        }
    }
}
