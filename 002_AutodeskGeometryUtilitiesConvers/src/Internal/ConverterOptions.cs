using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DesignTranslator;
using Autodesk.GeometryToolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TranslatorUnitType = Autodesk.DesignTranslator.UnitType;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    /// <summary>
    /// The translator's producer and consumer options for one translator run, filled from the
    /// conversion specs, the context's options and its schema file.
    /// </summary>
    internal class ConverterOptions
    {
        internal FullContext Context { get; }

        internal ProducerOptions ProducerOptions { get; }

        internal ConsumerOptions ConsumerOptions { get; }

        /// <summary>
        /// Options for a batch of asset conversions. A batch shares its source and target formats
        /// (see AssetBuckets), so the first conversion decides both.
        /// </summary>
        internal ConverterOptions(FullContext context, List<AssetConversionSpec> conversions)
        {
            Context = context;
            var sources = new List<Source>();
            foreach (var conversion in conversions)
            {
                sources.Add(MakeSource(context, conversion.Source));
            }

            FileProducerOptions producer;
            switch (conversions[0].Source.SourceFormat)
            {
                case DataFormat.STEP: producer = new STEPProducerOptions(sources); break;
                case DataFormat.IFC: producer = new IFCProducerOptions(sources); break;
                case DataFormat.OBJ: producer = new OBJProducerOptions(sources); break;
                case DataFormat.SMB: producer = new SATProducerOptions(sources); break;
                case DataFormat.TTMESH: producer = new TTMESHProducerOptions(sources); break;
                case DataFormat.MULTI: producer = new MULTIProducerOptions(sources); break;
                default:
                    throw new Exceptions.UnsupportedConversionException($"The translator cannot read {conversions[0].Source.SourceFormat} sources.");
            }
            producer.SchemaFile = context.Schemas.SchemaFile;
            ProducerOptions = producer;
            ConsumerOptions = MakeConsumerOptions(context, conversions[0].TargetFormat);
        }

        /// <summary>
        /// Options for an exchange conversion: the exchange is read from its address.
        /// </summary>
        internal ConverterOptions(FullContext context, ExchangeConversionSpec conversion)
        {
            Context = context;
            ExchangeOptions exchange = context.Options.Exchange;
            ProducerOptions = new DXProducerOptions
            {
                Url = conversion.Exchange.Url,
                AccessToken = conversion.Exchange.AccessToken,
                ProxyUrl = exchange.ProxyUrl,
                WantParameters = exchange.WantParameters,
                WantAssetIdAsLabel = exchange.WantAssetIdAsLabel,
                UseDefaultCategoryMappingTable = exchange.UseDefaultCategoryMappingTable,
                SchemaFile = context.Schemas.SchemaFile,
            };
            ConsumerOptions = MakeConsumerOptions(context, conversion.TargetFormat);
        }

        /// <summary>
        /// The translator source of a spec: a file with its units and styles, or a multi-source
        /// spec written to "&lt;id&gt;.json" in the output directory (so its output is named after
        /// its id); the producer deletes that file after the run.
        /// </summary>
        private static Source MakeSource(FullContext context, SourceSpec spec)
        {
            var source = new Source();
            if (spec is MultiSourceSpec multi)
            {
                multi.TempJSONFilePath = Path.Combine(context.OutputDirectory, multi.ID + DataFormat.MULTI.FileSuffixFromFormat());
                if (!string.IsNullOrEmpty(context.MultiSourceJson))
                    File.Copy(context.MultiSourceJson, multi.TempJSONFilePath, true);
                else
                    SourceSpecUtil.WriteToJsonFile(multi, multi.TempJSONFilePath, context.Options.MULTISOURCE.OriginatingSystem);
                source.Name = multi.TempJSONFilePath;
            }
            else if (spec is FileSourceSpec file)
            {
                source.Name = file.Path;
                // The styles in the JSON forms FileSourceSpec.ToJSON writes them in.
                if (file.Styles != null && file.Styles.Count > 0)
                    source.Style = new JArray(file.Styles.Select(s => s.ToJSON())).ToString(Formatting.None);
                source.SubEntStylesMap = file.SubEntStyles?.ToJSON().ToString(Formatting.None);
                if (file.PolygonStyleIndex != null)
                    source.PolygonIndexStylesMap = JObject.FromObject(file.PolygonStyleIndex).ToString(Formatting.None);
            }

            // The unit members carry the translator's numbers; AUTO, Unknown and Undefined leave
            // the unit to the translator.
            if ((int)spec.LengthUnits > 0)
            {
                source.Units = (TranslatorUnitType)(int)spec.LengthUnits;
                source.OverrideSourceUnits = true;
            }
            return source;
        }

        /// <summary>
        /// The consumer of a target format, writing to the output directory with the context's
        /// options for that format.
        /// </summary>
        private static ConsumerOptions MakeConsumerOptions(FullContext context, DataFormat targetFormat)
        {
            Options options = context.Options;
            FileConsumerOptions consumer;
            switch (targetFormat)
            {
                case DataFormat.STEP:
                    consumer = new STEPConsumerOptions
                    {
                        Protocol = (STEPConsumerOptions.ProtocolEnum)(int)options.STEP.Protocol,
                        FlattenAssembly = options.STEP.FlattenAssembly,
                        Tolerance = options.STEP.Tolerance,
                    };
                    break;
                case DataFormat.IFC:
                    consumer = new IFCConsumerOptions
                    {
                        WantOpeningsInHierarchy = options.IFC.WantOpeningsInHierarchy,
                        UseParameterMapping = options.IFC.UseRevitToIFCParameterMapping,
                        GeometryConversion = (IFCConsumerOptions.GeometryConversionEnum)(int)options.IFC.GeometryConversion,
                    };
                    break;
                case DataFormat.SMB:
                    consumer = new SATConsumerOptions
                    {
                        Version = (int)options.SMB.Version,
                        WantOverrideStyleWithMaterialStyle = options.SMB.WantOverrideStyleWithMaterialStyle,
                    };
                    break;
                case DataFormat.SVF:
                    consumer = new SVFConsumerOptions { ViewData = options.SVF.ViewData };
                    break;
                case DataFormat.TTMESH:
                    consumer = new TTMESHConsumerOptions { AddColor = options.TTMESH.AddColorToTritonMesh };
                    break;
                case DataFormat.OBJ:
                    consumer = new OBJConsumerOptions();
                    break;
                default:
                    throw new Exceptions.UnsupportedConversionException($"The translator cannot write {targetFormat} targets.");
            }
            consumer.OutputFolder = context.OutputDirectory;
            return consumer;
        }
    }
}
