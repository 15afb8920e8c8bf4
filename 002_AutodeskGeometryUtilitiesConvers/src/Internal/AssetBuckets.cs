/*
 * Splits asset conversion specs into buckets sized from the processor count, so that each ordinary
 * bucket holds specs of one target format and one source format. Specs are sorted by source kind
 * into geometry, multi-source and file sources; an instance source throws
 * GeometryConversionException. File specs whose file names collide are pulled out and placed
 * together in one bucket marked ContainsDuplicates. The remaining file specs are bucketed first,
 * then the duplicates, then multi-source specs and then geometry specs. Each spec reuses the first
 * bucket with room and matching formats, or a new bucket is appended.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal;

internal class AssetBuckets : List<AssetBucket>
{
    public AssetBuckets(IEnumerable<AssetConversionSpec> conversions)
    {
        var nameHash = new Hashtable();
        var nameAssetSpecs = new List<AssetConversionSpec>();

        var duplicateAssets = new List<AssetConversionSpec>();

        var geometryConversions = new List<AssetConversionSpec>();
        var multiSourceConversions = new List<AssetConversionSpec>();
        var duplicateNameIndices = new HashSet<int>();
        // The specs are materialized once so they can be addressed by index, since nameHash stores
        // the index of the first spec for each file name.
        var list = conversions as IList<AssetConversionSpec> ?? conversions.ToList();
        var conversionCount = list.Count;
        for (int i = 0; i < conversionCount; i++)
        {
            var conversion = list[i];
            // Geometry is tested first, so a multi-source spec flagged as a geometry conversion is
            // bucketed with the geometry specs.
            if (conversion.Source is GeometrySourceSpec || conversion.IsGeometryConversion)
            {
                geometryConversions.Add(conversion);
            }
            else if (conversion.Source is MultiSourceSpec )
            {
                multiSourceConversions.Add(conversion);
            }
            else
            {
                if (conversion.Source is InstanceSpec )
                    throw new GeometryConversionException("Instance source spec not valid at this level.");

                // Every remaining source kind is cast to FileSourceSpec, and the cast throws
                // InvalidCastException for any other type.
                var fileSource = (FileSourceSpec)conversion.Source;
                try
                {
                    // Keys are bare file names, so dir1/a.obj and dir2/a.obj collide.
                    // Hashtable.Add throws on the second one, and the catch treats that as a
                    // duplicate.
                    nameHash.Add(Path.GetFileName(fileSource.Path), i);
                    nameAssetSpecs.Add(conversion);
                }
                catch
                {
                    duplicateAssets.Add(conversion);
                    // Records the index of the first spec with that name. The HashSet keeps the
                    // index once even when three or more specs share the name.
                    duplicateNameIndices.Add((int)nameHash[Path.GetFileName(fileSource.Path)]);
                }
            }
        }

        // Remove offending specs with duplicate names. 
        var duplicateNameIndexList = duplicateNameIndices.ToList();
        // The first spec of each clashing name joins duplicateAssets and leaves nameAssetSpecs, so
        // every spec that shares a name ends up in the duplicates bucket. Example: for names a, b,
        // a, duplicateAssets becomes [spec 2, spec 0] and only b is bucketed normally.
        for (var index = duplicateNameIndexList.Count - 1; index >= 0; index--)
        {
            var duplicateNameIdx = duplicateNameIndexList[index];
            duplicateAssets.Add(list[duplicateNameIdx]);
            nameAssetSpecs.Remove(list[duplicateNameIdx]);
        }

        // Example: 200 conversions on 8 processors gives 8*7/8 = 7 and 200/7 + 1 = 29. On 1
        // processor, 7/8 is 0 and Math.Max makes it 1, giving 201. Any result below 10 is raised
        // to 10.
        var bucketSize = conversionCount / Math.Max(1, (Environment.ProcessorCount * 7 / 8)) + 1;
        if (bucketSize < 10)
            bucketSize = 10;

        // Put nameAssetSpecs into buckets of approximately suitable size
        // which all have the same output format and also AssetSource format.
        foreach (var conversion in nameAssetSpecs)
        {
            // Because && binds tighter than ||, an empty bucket is taken whatever its formats.
            // Otherwise the bucket must be under bucketSize and match both formats.
            var foundBucket = Find(b => b.Count == 0
                                              || (b.Count < bucketSize 
                                                  && b.TargetFormat == conversion.TargetFormat 
                                                  && b.SourceFormat == conversion.Source.SourceFormat));
            if (foundBucket == null)
            {
                foundBucket = new AssetBucket();
                Add(foundBucket);
            }
            foundBucket.Add(conversion);
        }

        // Place the items with duplicate names together in a single bucket.
        if (duplicateAssets.Count > 0)
        {
            // The bucket size to skip might not always the best, but it will
            // always function and is done for performance reasons.
            var foundBucket = Find(b => b.Count == 0
                                              || (bucketSize-b.Count >= duplicateAssets.Count
                                                  && b.ContainsDuplicates));
            // A new bucket is made when no empty bucket or existing duplicates bucket has room for
            // all of them. It takes every duplicate, even past bucketSize.
            if (foundBucket == null)
            {
                // ContainsDuplicates is set before any Add, so the bucket's format checks are
                // skipped and specs of mixed formats can share it.
                foundBucket = new()
                {
                    ContainsDuplicates = true
                };
                Add(foundBucket);
            }

            foreach (var conversion in duplicateAssets)
            {
                foundBucket.Add(conversion);
            }
        }

        // Handle multi-source conversions
        if (multiSourceConversions.Count > 0)
        {
            foreach (var conversion in multiSourceConversions)
            {
                AssetBucket foundBucket = null;
                for (var i = 0; i < Count; i++)
                {
                    var b = this[i];
                    // This is the same test as the Find above. A bucket marked ContainsDuplicates
                    // reports Unknown for both formats, so it matches only specs whose two formats
                    // are both Unknown.
                    if (b.Count == 0 || b.Count < bucketSize
                        && b.TargetFormat == conversion.TargetFormat
                        && b.SourceFormat == conversion.Source.SourceFormat)
                    {
                        foundBucket = b;
                        break;
                    }
                }
                if (foundBucket == null)
                {
                    foundBucket = new AssetBucket();
                    Add(foundBucket);
                }
                foundBucket.Add(conversion);
            }
        }

        // Process the rest.
        if (geometryConversions.Count > 0)
        {
            foreach (var conversion in geometryConversions)
            {
                AssetBucket foundBucket = null;
                // Count is read once before the scan. New buckets are only added after the scan
                // ends, so this behaves like the multi-source loop.
                for (int count = Count, i = 0; i < count; i++)
                {
                    var b = this[i];
                    if (b.Count == 0 || b.Count < bucketSize
                        && b.TargetFormat == conversion.TargetFormat
                        && b.SourceFormat == conversion.Source.SourceFormat)
                    {
                        foundBucket = b;
                        break;
                    }
                }
                if (foundBucket == null)
                {
                    foundBucket = new AssetBucket();
                    Add(foundBucket);
                }
                foundBucket.Add(conversion);
            }
        }
    }
}
