/*
 * Data types describing render styles: SubEntityStyles maps a sub-entity id to a set of style ids,
 * and StyleInfo carries one style's id, color source, diffuse color and transparency. StyleInfo
 * equality and hashing use only the render style id, so sets and dictionaries treat two styles
 * whose ids differ only by letter case or surrounding whitespace as the same style.
 */
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class SubEntityStyles
    {
        // return a map from sub entity id to list of style id
        public Dictionary<string, StyleIdSet> SubEntityStylesMap
        {
            get { return _subEntityStylesMap; }
            // Assigning null installs an empty map, so Count and lookups never see a null map.
            set { _subEntityStylesMap = value ?? new Dictionary<string, StyleIdSet>(); }
        }

        public int Count
        {
            get { return SubEntityStylesMap.Count; }
        }

        private Dictionary<string, StyleIdSet> _subEntityStylesMap = new Dictionary<string, StyleIdSet>();
    }

    /// <summary>
    /// Wraps a set so each style id appears at most once per sub-entity.
    /// </summary>
    public class StyleIdSet
    {
        public HashSet<string> StyleIds = new HashSet<string>();
    }

    public enum ColorSourceType
    {
        BODY_COLOR,
        FACE_COLOR
    }

    public class StyleInfo : System.IEquatable<StyleInfo>
    {
        public string RenderStyleId { get; set; }
        public ColorSourceType UsedFor { get; set; }
        public Autodesk.GeometryUtilities.MeshAPI.Color DiffuseColor { get; set; }

        // transparency [0,1], 1 is fully transparent, -1 is invalid value
        public float Transparency { get; set; } = -1.0f;

        public bool Equals(StyleInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (System.Object.ReferenceEquals(this, other))
            {
                return true;
            }
            
            // Only the render style id is compared, trimmed and lower-cased, so " Red" equals
            // "red"; UsedFor, DiffuseColor and Transparency play no part.
            return (this.RenderStyleId.Trim().ToLower() == other.RenderStyleId.Trim().ToLower());
        }

        public override bool Equals(object obj)
        {
            StyleInfo styleInfo = obj as StyleInfo;
            return styleInfo != null && Equals(styleInfo);
        }

        public override int GetHashCode()
        {
            // Normalizes the id exactly as Equals does, so styles that compare equal also hash
            // alike.
            return this.RenderStyleId.Trim().ToLower().GetHashCode();
        }
    }
}
