/*
 * Holds the settings for reading an exchange from a URL and turns them into a JSON object, added
 * after the fields ProducerOptions writes. ToJSON and Validate check separately: ToJSON needs only
 * a non-blank Url, while Validate needs Url to pass Utilities.IsUrl and also a non-blank
 * AccessToken.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Producer options for an exchange read from its URL.
    /// </summary>
    public class DXProducerOptions : ProducerOptions
    {
        /// <summary>
        /// The exchange's http(s) address.
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Access token to provide AUTH credentials.
        /// </summary>
        public string AccessToken { get; set; }
        public string ProxyUrl { get; set; }
        /// <summary>
        /// Null leaves the key out of the JSON entirely; false is written as false.
        /// </summary>
        public bool? WantParameters { get; set; }
        public bool? WantAssetIdAsLabel { get; set; }
        public bool? UseDefaultCategoryMappingTable { get; set; }

        public DXProducerOptions() : base()
        {
            // Runs after the base constructor, so this sets the format type whatever that
            // constructor left there.
            Type = FormatType.DX;
        }

        /// <summary>
        /// Serialize options as a JSON object.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            // start with base
            var options = base.ToJSON();
            // Throwing here means the caller gets no object at all, not one missing its url.
            if (string.IsNullOrWhiteSpace(Url))
            {
                throw new JSONSerializeException("Url is required in DX producer options.");
            }
            options["url"] = Url;
            // IsNullOrEmpty lets a whitespace-only token through to the JSON, though Validate
            // rejects such a token.
            if (!string.IsNullOrEmpty(AccessToken))
            {
                options["access-token"] = AccessToken;
            }
            if (!string.IsNullOrEmpty(ProxyUrl))
            {
                options["proxy-url"] = ProxyUrl;
            }
            if (WantParameters != null)
            {
                options["want-parameters"] = WantParameters;
            }
            if (WantAssetIdAsLabel != null)
            {
                options["want-asset-id-as-label"] = WantAssetIdAsLabel;
            }
            if (UseDefaultCategoryMappingTable != null)
            {
                options["use-default-category-mapping-table"] = UseDefaultCategoryMappingTable;
            }
            return options;
        }

        /// <summary>
        /// Validate required options.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public override void Validate()
        {
            if (!Utilities.IsUrl(Url))
            {
                throw new ValidationException($"{nameof(DXProducerOptions)}: property \"Url\" must be an http(s) address.");
            }
            // A blank token fails here even when Url is well formed, since both checks must pass.
            if (string.IsNullOrWhiteSpace(AccessToken))
            {
                throw new ValidationException($"{nameof(DXProducerOptions)}: property \"AccessToken\" is required.");
            }
        }
    }
}
