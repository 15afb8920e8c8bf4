using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryToolkit;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Conversion source specification for single file input defining the conversion input path
    /// and its associated body information. This input can serve as the starting point in the 
    /// conversion pipeline and can serve as the main conversion item (e.g. file to file conversion).
    /// File sources do not allow for sub-entity styling or polygon based styling. The source specification
    /// does allow for external styling originating from a separate file or database since no geometry data
    /// (neither BRep nor Mesh) is directly input with the specification.
    /// </summary>
    public class FileSourceSpec : SourceSpec
    {
        /// <summary>
        /// A (valid) path to the file containing geometry data to be converted.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                // Changing the path drops both body lists, so bodies read from an earlier file are
                // never paired with the new one.
                _path = value;
                SourceBodyInfoList = null;
                TargetBodyInfoList = null;
            }
        }

        /// <summary>
        /// A custom set of body styles to use in the conversion. These will be applied
        /// to conversions where the target file format supports body level styling.
        /// Otherwise, they are ignored.
        /// </summary>
        public List<StyleInfo> Styles { get; set; }

        /// <summary>
        /// A custom set of sub-entity styles to use in the source specification.
        /// </summary>
        public SubEntityStyles SubEntStyles { get; set; }

        /// <summary>
        /// A custom map of Mesh polygon ids to their assigned Body StyleIds
        /// </summary>
        public Dictionary<ulong, ulong> PolygonStyleIndex { get; set; }

        /// <summary>
        /// Zero when no body list has been set, so this never throws before the source has been
        /// read.
        /// </summary>
        internal int SourceBodyCount {  get { return SourceBodyInfoList == null ? 0 : SourceBodyInfoList.Count; } }

        internal BodyType BodyType 
        { 
            get
            {
                // The first body decides the type for the whole file; with no bodies the default
                // is BRep.
                if (SourceBodyInfoList != null && SourceBodyInfoList.Count > 0)
                    return SourceBodyInfoList[0].Type;

                return BodyType.BRep;
            } 
        }

        internal List<BodyInfo> SourceBodyInfoList { get; set; }
        internal List<BodyInfo> TargetBodyInfoList { get; set; }

        internal override JObject ToJSON()
        {
            var jSource = base.ToJSON();

            jSource["type"] = (int)SourceSpecType.File;
            jSource["path"] = Path;
            // The "style" key is written only for a non-empty list, so an empty list and null both
            // give JSON without it.
            if(Styles != null && Styles.Count() > 0)
            {
                jSource["style"] = JArray.FromObject(Styles.Select(s =>s.ToJSON()));
            }
            if (SubEntStyles != null)
                jSource["sub-entity-styles-map"] = SubEntStyles.ToJSON();
            if (PolygonStyleIndex != null)
                jSource["polygon-index-styles-map"] = JObject.FromObject(PolygonStyleIndex);
            return jSource;
        }

        internal override void FromJSON(JObject? jObj)
        {
            base.FromJSON(jObj);
            if (jObj == null)
                return;

            // Only the path is restored; styles, sub-entity styles and the polygon map are written
            // by ToJSON but not read back here. A missing "path" becomes an empty string, which
            // then fails the File.Exists check in Validate.
            Path = jObj["path"]?.ToString() ?? string.Empty;
        }

        internal override void Validate(FullContext context, DataFormat targetFormat, bool isMulti, SourceSpecSet idSet)
        {
            base.Validate(context, targetFormat, isMulti, idSet);
            // Existence is checked first because SourceFormat is derived from the path.
            if (!File.Exists(Path))
                throw new Exceptions.SourceNotFoundException("File not found.");

            var sourceFormat = SourceFormat;
            // Multi-source jobs accept only SMB or TTMESH files, whatever the target; single jobs
            // defer to the format's conversion table.
            if (isMulti)
            {
                if (sourceFormat != DataFormat.TTMESH && sourceFormat != DataFormat.SMB)
                    throw new Exceptions.UnsupportedConversionException("Multi-source conversion only allowed from SMB and/or TTMESH files.");
            }
            else
            {
                if (!sourceFormat.SupportsConversionTo(targetFormat))
                    throw new Exceptions.UnsupportedConversionException($"File conversion from {sourceFormat} to {targetFormat} are not supported.");
            }

            // Registration happens only after every other check has passed, so a spec that fails
            // validation is never added to the set.
            if (isMulti && !idSet.Add(this))
                throw new Exceptions.DuplicateIdException("Duplicate id or re-used item detected in multi-source conversion.");
        }

        /// <summary>
        /// Returns the format of the input file to be converted.
        /// </summary>
        public override DataFormat SourceFormat
        {
            // Worked out from the path on every read, so it follows any later change to Path.
            get => Path.FormatFromFile();
        }

        private string _path;
    }
}
