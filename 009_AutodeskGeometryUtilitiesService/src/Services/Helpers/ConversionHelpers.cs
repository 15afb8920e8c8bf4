using Autodesk.GeometryUtilitiesService.Grpc;
using Context = Autodesk.GeometryUtilities.ConversionAPI.Context;
using ConversionContext = Autodesk.GeometryUtilitiesService.Grpc.ConversionContext;
using IFCOptions = Autodesk.GeometryUtilities.ConversionAPI.IFCOptions;
using STEPOptions = Autodesk.GeometryUtilities.ConversionAPI.STEPOptions;

namespace Autodesk.GeometryUtilitiesService.Services.Helpers
{
    /// <summary>
    /// Applies a request's <see cref="ConversionContext"/> to the clients the service keeps.
    /// </summary>
    /// <remarks>
    /// The clients are shared between calls, so every setting is written each time and a null
    /// context puts back the client's defaults rather than keeping what an earlier call set.
    /// A timeout of 0 (not given) means the default timeout.
    /// </remarks>
    public static class ConversionHelpers
    {
        private static readonly Context Defaults = new Context();
        /// <summary>
        /// The settings a null context stands for: the client's defaults, and the temporary folder
        /// as output directory, which the translator requires even for a query that writes nothing.
        /// </summary>
        private static readonly ConversionContext DefaultContext = new ConversionContext
        {
            OutputDirectory = System.IO.Path.GetTempPath(),
            RunInParallel = Defaults.RunInParallel,
            StepFlattenAssembly = Defaults.Options.STEP.FlattenAssembly,
            ExchangeWantAssetIdAsLabel = Defaults.Options.Exchange.WantAssetIdAsLabel,
            ExchangeWantParameters = Defaults.Options.Exchange.WantParameters
        };

        public static void Configure(Autodesk.GeometryUtilities.ConversionAPI.Client client, ConversionContext? context)
        {
            Configure(client.Context, context);
        }

        public static void Configure(Autodesk.GeometryUtilities.SDK.Client client, ConversionContext? context)
        {
            Configure(client.Context, context);
        }

        private static void Configure(Context target, ConversionContext? context)
        {
            var c = context ?? DefaultContext;
            target.OutputDirectory = NullIfEmpty(c.OutputDirectory);
            target.Logger.LogFile = NullIfEmpty(c.LogFilePath);
            target.RunInParallel = c.RunInParallel;
            target.TranslatorFileTimeoutPeriod = c.TranslatorFileTimeoutPeriod > 0
                ? c.TranslatorFileTimeoutPeriod : Defaults.TranslatorFileTimeoutPeriod;

            var options = target.Options;
            options.STEP.FlattenAssembly = c.StepFlattenAssembly;
            options.STEP.Protocol = c.StepProtocol switch
            {
                STEPProtocol.Ap203 => STEPOptions.ProtocolEnum.AP203,
                STEPProtocol.Ap242 => STEPOptions.ProtocolEnum.AP242,
                _ => STEPOptions.ProtocolEnum.AP214
            };
            options.Exchange.WantAssetIdAsLabel = c.ExchangeWantAssetIdAsLabel;
            options.Exchange.WantParameters = c.ExchangeWantParameters;
            options.Exchange.ProxyUrl = NullIfEmpty(c.ProxyUrl);
            options.IFC.GeometryConversion = c.IfcGeometryConversion == IFCGeometryConversion.AllToFacetedBrep
                ? IFCOptions.GeometryConversionEnum.AllToFacetedBRep
                : IFCOptions.GeometryConversionEnum.NoConversion;
        }

        private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;
    }
}
