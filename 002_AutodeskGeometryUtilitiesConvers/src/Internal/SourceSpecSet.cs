using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    /// <summary>
    /// The specs met while validating one source tree, by id. The first multi-source spec added
    /// is the top of the tree, whose property database the instances refer to.
    /// </summary>
    internal class SourceSpecSet
    {
        private readonly HashSet<SourceSpec> _specs = new HashSet<SourceSpec>();

        internal MultiSourceSpec TopSpec { get; private set; }

        /// <summary>
        /// Adds the spec; false when a spec with its id is already in the set.
        /// </summary>
        internal bool Add(SourceSpec spec)
        {
            if (!_specs.Add(spec))
                return false;
            if (TopSpec == null && spec is MultiSourceSpec multi)
                TopSpec = multi;
            return true;
        }

        internal bool TryGetValue(SourceSpec spec, out SourceSpec actual)
        {
            return _specs.TryGetValue(spec, out actual);
        }
    }
}
