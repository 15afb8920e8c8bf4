using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class SourceSpecUtil
    {
        /// <summary>
        /// Load a MultiSourceSpec from a JSON file.
        /// </summary>
        public static MultiSourceSpec ReadFromJsonFile (string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new GeometryConversionException("File path must not be null or empty.");

            if (!System.IO.File.Exists(filePath))
                throw new GeometryConversionException($"File not found: {filePath}.");

            string json;

            try
            {
                json = System.IO.File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
                throw new GeometryConversionException($"Error occurred while reading JSON file.", e);
            }

            JObject? root;

            try
            {
                root = JObject.Parse(json);
            }
            catch (Exception e)
            {
                throw new GeometryConversionException("Invalid JSON in file.", e);
            }

            JToken? sourcesToken = root?["sources"];
            if (sourcesToken is null || sourcesToken.Type != JTokenType.Array)
                throw new GeometryConversionException("JSON root must contain a \"sources\" array.");

            JArray sourcesArray = (JArray)sourcesToken;
            if (sourcesArray.Count == 0)
                throw new GeometryConversionException("Sources array must not be empty.");

            // Ids must be unique across the array. A repeated id silently replaces the earlier
            // spec, so the last object with that id wins.
            var specById = new Dictionary<string, SourceSpec>();
            foreach (JToken srcToken in sourcesArray)
            {
                // Non-object entries such as numbers or strings are skipped, so they never need an
                // id or a type.
                if (srcToken.Type != JTokenType.Object)
                    continue; // skip invalid entries

                var srcObj = (JObject)srcToken;
                string? id = srcObj["id"]?.ToString();
                if (string.IsNullOrWhiteSpace(id))
                    throw new GeometryConversionException("Each source object must have an \"id\".");

                var spec = SourceSpec.CreateFromJSON(srcObj);
                specById[id!] = spec;
            }

            // Links run only after every spec is created, so a reference may point to an entry
            // that appears later in the array.
            CollectAndResolveReferences(specById);

            // The root is taken to be the last entry in the array. This matches the writer, which
            // emits children before the specs that use them.
            JObject? rootObj = sourcesArray[sourcesArray.Count - 1] as JObject;
            string? rootId = rootObj?["id"]?.ToString();

            if (string.IsNullOrWhiteSpace(rootId) || !specById.TryGetValue(rootId!, out SourceSpec? rootSpec))
                throw new GeometryConversionException("Could not determine root from sources array.");

            // The last entry may resolve to a spec of another type. Only a multi-source root is
            // accepted.
            if (rootSpec is not MultiSourceSpec multi)
                throw new GeometryConversionException("Root of the sources array must be a MultiSourceSpec.");

            return multi;
        }


        /// <summary>
        /// Resolve cross references of specifiers
        /// </summary>
        /// <param name="specById">Dictionary contains all spec and their ids</param>
        private static void CollectAndResolveReferences(Dictionary<string, SourceSpec> specById)
        {
            // Ids are gathered first and specs are linked in a second pass, so forward references
            // and any order of entries both resolve.
            var instanceRefs = new Dictionary<string, string>();
            var multiSourceRefLists = new Dictionary<string, List<string>>();
            var groupItemRefLists = new Dictionary<string, List<string>>();

            foreach (SourceSpec? spec in specById.Values)
            {
                if (spec is InstanceSpec instSpec && !string.IsNullOrWhiteSpace(instSpec.InstanceOfId))
                    instanceRefs[instSpec.ID] = instSpec.InstanceOfId!;

                if (spec is MultiSourceSpec multiSpec && multiSpec.SourceIds != null)
                    multiSourceRefLists[multiSpec.ID] = multiSpec.SourceIds;

                if (spec is GroupSpec groupSpec && groupSpec.ItemIds != null)
                    groupItemRefLists[groupSpec.ID] = groupSpec.ItemIds;
            }

            foreach (var kvp in instanceRefs)
            {
                string instanceId = kvp.Key;
                string parentId = kvp.Value;
                // A missing parent raises an error here instead of leaving InstanceOf null. The
                // writer later requires InstanceOf to be non-null.
                if (!specById.TryGetValue(parentId, out SourceSpec? parent))
                    throw new GeometryConversionException($"Instance \"{instanceId}\" references missing source-id \"{parentId}\".");

                ((InstanceSpec)specById[instanceId]!).InstanceOf = parent!;
            }

            foreach (var kvp in multiSourceRefLists)
            {
                MultiSourceSpec multi = (MultiSourceSpec)specById[kvp.Key]!;
                foreach (string srcId in kvp.Value)
                {
                    if (!specById.TryGetValue(srcId, out SourceSpec? src))
                        throw new GeometryConversionException($"MultiSourceSpec \"{kvp.Key}\" references missing source \"{srcId}\".");

                    // Sources is appended to and never cleared, so calling this twice on the same
                    // specs would duplicate entries.
                    multi.Sources.Add(src!);
                }
            }

            foreach (var kvp in groupItemRefLists)
            {
                GroupSpec group = (GroupSpec)specById[kvp.Key]!;
                foreach (string itemId in kvp.Value)
                {
                    if (!specById.TryGetValue(itemId, out SourceSpec? item))
                        throw new GeometryConversionException($"GroupSpec \"{kvp.Key}\" references missing item \"{itemId}\".");

                    group.Items.Add(item!);
                }
            }
        }

        /// <summary>
        /// Write a SourceSpec to a JSON file.
        /// This function will stream the output to the file, so it can handle large spec graphs without running out of memory.
        /// </summary>
        /// <param name="inSourceSpec">Source spec of any kind, but typically a MultiSourceSpec</param>
        /// <param name="filePath">Path to output file</param>
        /// <param name="originatingSystem">Optional string identifying the system that generated this file</param>
        /// <param name="indented">If true, all array and object elements will be properly indented</param>
        public static void WriteToJsonFile(SourceSpec inSourceSpec, string filePath, string? originatingSystem = null, bool indented = false)
        {
            try
            {
                if (inSourceSpec == null)
                {
                    throw new GeometryConversionException("SourceSpec must not be null.");
                }

                // Sort the spec tree. This will also de-duplicate spec that are used multiple times.
                List<SourceSpec>? sortedList = SortSpecToList(inSourceSpec);

                // The file is opened only after validation and sorting, so a null spec leaves any
                // existing file untouched.
                using (var sw = new StreamWriter(filePath))
                using (var jw = new JsonTextWriter(sw))
                {
                    jw.Formatting = indented ? Formatting.Indented : Formatting.None;

                    // Stream the output to the file. Do not construct the entire output in memory.
                    jw.WriteStartObject();

                    if (!string.IsNullOrWhiteSpace(originatingSystem))
                    {
                        jw.WritePropertyName("originatingSystem");
                        jw.WriteValue(originatingSystem);
                    }

                    jw.WritePropertyName("sources");
                    jw.WriteStartArray();

                    foreach (SourceSpec spec in sortedList)
                    {
                        // Stream the spec to the file.
                        spec.ToJSON().WriteTo(jw);
                    }

                    jw.WriteEndArray();
                    jw.WriteEndObject();

                    jw.Flush();
                }
            }
            catch (Exception e)
            {
                throw new GeometryConversionException($"Error occurred while streaming SourceSpec to JSON file.", e);
            }
        }

        /// <summary>
        /// Perform a post-order depth-first search of the spec tree, storing the results in a list.
        /// </summary>
        /// <param name="inSourceSpec">Source spec, typically a MultiSourceSpec</param>
        /// <returns>List of sorted specs</returns>
        internal static List<SourceSpec> SortSpecToList(SourceSpec inSourceSpec)
        {
            // Instances are collected in their own list so they can later be placed directly after
            // their parents instead of in plain depth-first order.
            var NonInstanceList = new List<SourceSpec>();
            var InstanceList = new List<SourceSpec>();

            var nonInstanceIdSet = new HashSet<string>();
            var instanceIdSet = new HashSet<string>();

            AddSpecsToList(inSourceSpec, NonInstanceList, InstanceList, nonInstanceIdSet, instanceIdSet);

            // The result is null if the merge count does not add up. An example of a correct
            // count: 3 non-instances plus 2 instances plus 1 added parent gives 6.
            return CombineSortedLists(NonInstanceList, InstanceList) ? NonInstanceList : null;
        }

        /// <summary>
        /// Add the input spec sibling objects to the lists using a recursive depth-first search
        /// </summary>
        internal static void AddSpecsToList(SourceSpec? inSourceSpec, List<SourceSpec> NonInstanceList, List<SourceSpec> InstanceList, HashSet<string> nonInstanceIdSet, HashSet<string> instanceIdSet)
        {
            // A null spec maps to the empty id. The first null is added to the non-instance list
            // and any later null is skipped as a duplicate.
            string id = inSourceSpec?.ID ?? string.Empty;

            // Each id is visited once, so a spec shared by several parents is written once. A spec
            // already in a set also returns early, which stops a cycle from recursing forever.
            if (nonInstanceIdSet.Contains(id) || instanceIdSet.Contains(id))
                return;

            // The id is marked before the children are visited, so a spec already on the path is not entered again.
            if (inSourceSpec is InstanceSpec)
                instanceIdSet.Add(id);
            else
                nonInstanceIdSet.Add(id);

            // Children are visited before the spec itself is added (post-order), so every
            // referenced spec appears earlier in the output than the spec that uses it.
            if (inSourceSpec is MultiSourceSpec multiSource)
            {
                foreach (var tempInSpec in multiSource.Sources)
                {
                    AddSpecsToList(tempInSpec, NonInstanceList, InstanceList, nonInstanceIdSet, instanceIdSet);
                }
            }
            else if (inSourceSpec is InstanceSpec inst)
            {
                if (inst.InstanceOf is not null)
                {
                    // An instance's parent is visited first. If the parent is itself an instance,
                    // it goes to InstanceList before this one.
                    AddSpecsToList(inst.InstanceOf, NonInstanceList, InstanceList, nonInstanceIdSet, instanceIdSet);
                }
            }
            else if (inSourceSpec is GroupSpec group)
            {
                foreach (var groupItem in group.Items)
                {
                    AddSpecsToList(groupItem, NonInstanceList, InstanceList, nonInstanceIdSet, instanceIdSet);
                }
            }

            if (inSourceSpec is InstanceSpec)
            {
                InstanceList.Add(inSourceSpec);
            }
            else
            {
                NonInstanceList.Add(inSourceSpec);
            }
        }

        /// <summary>
        /// Insert the elements of InstanceList into NonInstanceList.
        /// Each InstanceSpec must follow its parent in the list.
        /// Missing parents will be inserted and their order preserved.
        /// </summary>
        internal static bool CombineSortedLists(List<SourceSpec> sortedNonInstanceList, List<SourceSpec> sortedInstanceList)
        {
            int originalNonInstanceCount = sortedNonInstanceList.Count;
            int missingInstanceParentCount = 0;

            // With no instances, the non-instance list is already in its final order.
            if (sortedInstanceList.Count == 0)
                return true;

            // Build a dictionary of the instance-of specs for fast lookup
            var inSpecById = new Dictionary<string, SourceSpec>();
            foreach (var spec in sortedNonInstanceList)
            {
                inSpecById[spec.ID] = spec;
            }

            // Build a dictionary of InstanceSpec object lists, keyed by instance-of id
            var instanceByInstanceOfId = new Dictionary<string, List<InstanceSpec>>();
            foreach (SourceSpec spec in sortedInstanceList)
            {
                // Only InstanceSpec objects are expected here. Anything else makes the merge
                // report failure.
                if (spec is not InstanceSpec instSpec)
                    return false;

                SourceSpec? instanceOf = instSpec.InstanceOf;
                if (instanceOf == null)
                    throw new InvalidInstanceSpecException($"InstanceSpec must always reference a non-null parent.");

                // The "instanceOf" spec may not be in the list
                // We need to add it so that each instance immediately follows its parent
                if (instanceOf is not InstanceSpec && !inSpecById.ContainsKey(instanceOf.ID))
                {
                    // A parent that is itself an instance is already in the instance list and is
                    // written there. Any other missing parent is appended here, and the count
                    // check below compensates using missingInstanceParentCount.
                    sortedNonInstanceList.Add(instanceOf);
                    inSpecById[instanceOf.ID] = instanceOf;
                    missingInstanceParentCount++;
                }

                if (!instanceByInstanceOfId.TryGetValue(instanceOf.ID, out List<InstanceSpec>? instanceList))
                {
                    instanceList = new List<InstanceSpec>();
                    instanceByInstanceOfId[instanceOf.ID] = instanceList;
                }

                instanceList.Add(instSpec);
            }

            var combined = new List<SourceSpec>(sortedNonInstanceList.Count + sortedInstanceList.Count + missingInstanceParentCount);

            // Iterate all specs and insert any associated instances
            foreach (var spec in sortedNonInstanceList)
            {
                // Instances sharing a parent keep their depth-first order and follow that parent
                // immediately.
                AddWithInstances(spec, instanceByInstanceOfId, combined);
            }

            sortedNonInstanceList.Clear();
            sortedNonInstanceList.AddRange(combined);

            // The check passes only when every instance found a parent in the final list. An
            // instance whose parent is never output makes the merge return false.
            return sortedNonInstanceList.Count == originalNonInstanceCount + sortedInstanceList.Count + missingInstanceParentCount;
        }

        private static void AddWithInstances(SourceSpec spec, Dictionary<string, List<InstanceSpec>> instanceByInstanceOfId, List<SourceSpec> combined)
        {
            combined.Add(spec);
            if (instanceByInstanceOfId.TryGetValue(spec.ID, out List<InstanceSpec>? instanceList))
            {
                foreach (var inst in instanceList!)
                    AddWithInstances(inst, instanceByInstanceOfId, combined);
            }
        }
    }
}
