using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Provides output options for generating bounding box representations in GeometryToolkit.
    /// </summary>
    /// <remarks>Use this class to specify how bounding boxes should be generated and output, including
    /// setting a unique identifier and choosing the type of bounding box. After configuring the options, call the
    /// ToJSON method to serialize them for use in downstream processing. Validation logic can be extended to ensure
    /// options are correct before processing.</remarks>
    public class BoundingBoxOutputOptions : OutputOptions
    {
        /// <summary>
        /// Sets the format type so the base serializer tags this object as bounding box output; the
        /// other properties keep their defaults until assigned.
        /// </summary>
        public BoundingBoxOutputOptions()
        {
            this.Type = FormatType.BOUNDINGBOX;
        }

        /// <summary>
        /// Gets or sets the unique identifier for the bounding box.
        /// </summary>
        /// <remarks>The identifier can be used to distinguish this bounding box from others in geometry or
        /// spatial queries. Ensure the value is unique within the relevant context to avoid conflicts or ambiguity.
        /// </remarks>
        public string BoundingBoxId { get; set; }

        /// <summary>
        /// Gets or sets the type of bounding box, which must be specified to generate either an axis-aligned or
        /// oriented bounding box.
        /// </summary>
        /// <remarks>Both input and output options must specify the same BoundingBoxType. The bounding boxes
        /// are derived from the input geometry, and the relationship between input and output
        /// bounding boxes can be deduced. When calculating a C_ALIGNED bounding box, the oriented bounding box of the input
        /// can be used as a reference. Similarly, a C_ORIENTED bounding box can be derived from an input C_ALIGNED bounding box by applying
        /// rotation while keeping the same center.</remarks>
        public BoundingBox3d.BoundingBoxType BoundingBoxType { get; set; }

        /// <summary>
        /// Serializes the configured output options to a JSON object.
        /// </summary>
        /// <returns>A JObject containing the serialized options, including any required identifiers.</returns>
        public override JObject ToJSON()
        {
            JObject json = base.ToJSON();
            // A missing or blank identifier is replaced with a fresh GUID and written back to the
            // property, so calling ToJSON again reuses the same ID rather than making a new one.
            if (string.IsNullOrWhiteSpace(BoundingBoxId))
            {
                BoundingBoxId = Guid.NewGuid().ToString();
            }
            json["boundingbox-id"] = BoundingBoxId;
            // The enum is written by name rather than by number, so renaming a BoundingBoxType
            // member changes the serialized value.
            json["boundingbox-type"] = BoundingBoxType.ToString();
            return json;
        }

        /// <summary>
        /// Validates the current output options for bounding box calculation.
        /// </summary>
        public override void Validate()
        {
        }
    }
}
