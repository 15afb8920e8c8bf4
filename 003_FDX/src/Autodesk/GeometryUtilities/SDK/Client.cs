using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.GeometryUtilities.ConversionAPI;
using Autodesk.GeometryUtilities.MeshAPI;

namespace Autodesk.GeometryUtilities.SDK
{
    /// <summary>
    /// Translates assets between outside formats and the internal ones (.ttmesh, .smb) with the
    /// conversion library's client, one batch per call.
    /// </summary>
    public class Client
    {
        private readonly ConversionAPI.Client _client = new ConversionAPI.Client();

        /// <summary>
        /// The settings of the translations: output directory, options, timeouts.
        /// </summary>
        public Context Context => _client.Context;

        /// <summary>
        /// Translates each asset's mesh to .ttmesh, or its file to .ttmesh (mesh formats) or
        /// .smb (B-rep formats), in the output directory. Returns the given assets with their
        /// results set.
        /// </summary>
        public IEnumerable<AssetInfo> GeometriesToInternal(List<AssetInfo> assets)
        {
            return Translate(assets, asset => asset.Geometry is Mesh mesh
                ? new AssetConversionSpec { Source = new GeometrySourceSpec { ID = asset.Id, GeometryData = mesh }, TargetFormat = DataFormat.Ttmesh }
                : FileConversion(asset, format => format.InferTargetFormat()));
        }

        /// <summary>
        /// Translates each asset's .ttmesh or .smb file to an outside format (.ttmesh to OBJ,
        /// .smb to STEP) in the output directory; an asset whose Geometry holds a Mesh gets that
        /// mesh filled from the file instead.
        /// </summary>
        public IEnumerable<AssetInfo> InternalToGeometries(List<AssetInfo> assets)
        {
            return Translate(assets, asset => FileConversion(asset, format =>
                asset.Geometry is Mesh ? DataFormat.Mesh
                : format == DataFormat.Smb ? DataFormat.Step
                : DataFormat.Obj));
        }

        /// <summary>
        /// The bodies of a file.
        /// </summary>
        public IEnumerable<BodyInfo> GetSourceFileInfo(string path)
        {
            return BodiesOf(new FileSourceSpec { Path = path });
        }

        private List<BodyInfo> TryBodiesOf(FileSourceSpec spec)
        {
            try
            {
                return BodiesOf(spec);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private List<BodyInfo> BodiesOf(FileSourceSpec spec)
        {
            return _client.SourceBodyInfo(spec)
                .Select(body => new BodyInfo
                {
                    BodyId = body.BodyId,
                    Type = body.Type switch
                    {
                        ConversionAPI.BodyType.BRep => BodyType.Solid,
                        ConversionAPI.BodyType.Mesh => BodyType.RenderBody,
                        _ => BodyType.DataExchangeBody
                    }
                })
                .ToList();
        }

        private static AssetConversionSpec FileConversion(AssetInfo asset, Func<DataFormat, DataFormat> targetOf)
        {
            var source = new FileSourceSpec { ID = asset.Id, Path = asset.Path, Styles = asset.Styles };
            if (asset.PolygonStyleIndex != null)
            {
                source.PolygonStyleIndex = new Dictionary<ulong, ulong>(asset.PolygonStyleIndex);
            }
            if (Enum.TryParse(asset.LengthUnits, true, out UnitType units))
            {
                source.LengthUnits = units;
            }
            return new AssetConversionSpec { Source = source, TargetFormat = targetOf(source.SourceFormat) };
        }

        /// <summary>
        /// Runs one conversion per asset in a single batch and copies each target onto its asset.
        /// </summary>
        private List<AssetInfo> Translate(List<AssetInfo> assets, Func<AssetInfo, AssetConversionSpec> specOf)
        {
            var specs = assets.Select(specOf).ToList();
            var targets = _client.ConvertSources(specs.Cast<ConversionSpec>().ToList())
                .ToDictionary(t => t.ConversionSpec);
            for (int i = 0; i < assets.Count; i++)
            {
                var asset = assets[i];
                if (!targets.TryGetValue(specs[i], out var target))
                {
                    asset.IsSuccessfullyTranslated = false;
                    asset.TranslationErrorMessage = "No result for asset " + asset.Id;
                    continue;
                }
                asset.IsSuccessfullyTranslated = target.Status == ConversionStatus.Succeeded;
                asset.TranslationErrorMessage = asset.IsSuccessfullyTranslated ? null : "Translation of asset " + asset.Id + " failed";
                if (target is FileTargetSpec file)
                {
                    asset.OutputPath = file.Path;
                    if (asset.IsSuccessfullyTranslated)
                    {
                        // The bodies of the source (read by the run) and of the output file; a
                        // file the translator can't read leaves its list null.
                        asset.BodyInfoList = specs[i].Source is FileSourceSpec source ? TryBodiesOf(source) : null;
                        asset.BodyInfoListFromTarget = TryBodiesOf(new FileSourceSpec { Path = file.Path });
                    }
                }
                else if (target is GeometryTargetSpec geometry && geometry.GeometryData is Mesh read && asset.Geometry is Mesh given)
                {
                    given.ID = read.ID;
                    given.MeshColor = read.MeshColor;
                    given.Vertices = read.Vertices;
                    given.Faces = read.Faces;
                }
            }
            return assets;
        }
    }
}
