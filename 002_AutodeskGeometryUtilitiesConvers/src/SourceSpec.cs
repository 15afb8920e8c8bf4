/*
 * Base type for every conversion source: it carries an ID, optional label, length units, a
 * transform and attached domain data, and converts them to and from JSON. Equality and hashing use
 * only the ID, so distinct objects sharing an ID count as equal in sets and dictionaries.
 * CreateFromJSON reads the integer "type" field to choose the concrete subclass, then calls that
 * subclass's FromJSON, whose override calls this base version for the shared fields. Validate
 * checks the domain data here, and subclasses extend it.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using IOMath = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public abstract class SourceSpec : IEquatable<SourceSpec>
    {
        /// <summary>
        /// Each new instance gets a fresh GUID, so specs built in code have distinct IDs without
        /// setting one.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        public Matrix3d Transform { get; set; } = Matrix3d.Identity;
        public List<DomainData> DomainDataList { get; } = new List<DomainData>();

        public SourceSpec() {}

        public string ID
        {
            get => _id;
            // A null, empty or whitespace value is replaced by a new GUID, so ID is never blank;
            // assigning " " produces a generated ID.
            set => _id = string.IsNullOrWhiteSpace(value) ? Guid.NewGuid().ToString() : value;
        }
        public string? Label { get; set; }
        public UnitType LengthUnits { get; set; } = UnitType.AUTO;

        public abstract DataFormat SourceFormat { get; }

        public void AttachDomainData(DomainData domainData)
        {
            if (domainData == null)
                throw new ArgumentNullException(nameof(domainData), "Domain data cannot be null.");

            DomainDataList.Add(domainData);
        }

        /// <summary>
        /// Specs are compared by ID only, so a spec with ID "A" equals any other spec with ID "A"
        /// whatever its type or content.
        /// </summary>
        public bool Equals(SourceSpec? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return ID == other.ID;
        }

        public override bool Equals(object? obj)
        {
            return obj is SourceSpec other && Equals(other);
        }

        /// <summary>
        /// The hash comes from the ID to match Equals, so changing ID after a spec is placed in a
        /// hash set or dictionary breaks its lookup.
        /// </summary>
        public override int GetHashCode() => ID.GetHashCode();

        /// <summary>
        /// Integer codes stored in the JSON "type" field; the mixed-case names are aliases with the
        /// same values, e.g. File equals FILE (0).
        /// </summary>
        internal enum SourceSpecType
        {
            FILE=0,
            GEOMETRY=1,
            INSTANCE=2,
            MULTI_SOURCE=3,
            GROUP=4,

            File = FILE,
            Geometry = GEOMETRY,
            Instance = INSTANCE,
            Group = GROUP
        }

        internal virtual JObject ToJSON()
        {
            // The scope object is held by using for the whole method, so whatever it sets up lasts
            // until ToJSON returns.
            using var settingsScope = new APSJSONFormatChanger();

            JObject jObj = new JObject();

            jObj["id"] = ID;

            if (Label != null)
            {
                jObj["label"] = Label;
            }
            // AUTO is the default and is not written, so reading the output back leaves
            // LengthUnits as AUTO.
            if (LengthUnits != UnitType.AUTO)
            {
                jObj["units"] = (int)LengthUnits;
            }

            // An identity transform is not written; reading the output back keeps the identity
            // default.
            if (Transform != Matrix3d.Identity)
            {
                var mat3 = new IOMath.Matrix3d();
                mat3.Data = Transform;
                jObj["transform"] = mat3.ToJSON(false);
            }

            if (DomainDataList.Count > 0)
            {
                var list = new JArray();
                foreach (var domainData in DomainDataList)
                {
                    // Null entries are left out of the output here, whereas Validate throws on
                    // them.
                    if (domainData != null)
                    {
                        list.Add(domainData.ToJSON());
                    }
                }
                jObj["domain-data-list"] = list;
            }

            return jObj;
        }

        internal virtual void FromJSON(JObject? jObj)
        {
            using var settingsScope = new APSJSONFormatChanger();

            if (jObj is null)
                return;

            JToken? idValue = jObj["id"];
            // A missing or blank id keeps the current ID, which is a generated GUID for a new
            // spec.
            if (idValue is not null && !string.IsNullOrWhiteSpace(idValue.ToString()))
                ID = idValue.ToString();

            if (jObj["label"] is not null)
                Label = jObj["label"]!.ToString();

            JToken? unitValue = jObj["units"];
            // Value<int> throws if units is not an integer; any integer is cast to UnitType as is.
            if (unitValue is not null)
                LengthUnits = (UnitType)unitValue.Value<int>();

            JToken? transformToken = jObj["transform"];
            // A transform that is not a JSON object is ignored; an object that fails to parse sets
            // the transform to identity instead of failing the read.
            if (transformToken is not null && transformToken.Type == JTokenType.Object)
            {
                try
                {
                    var mat3 = new IOMath.Matrix3d(transformToken.ToString());
                    if(mat3?.Data is not null)
                        Transform = mat3.Data;
                }
                catch
                {
                    Transform = Matrix3d.Identity;
                }
            }

            // Optional array of domain data objects
            JArray? ddArray = jObj["domain-data-list"] as JArray;
            if (ddArray is not null)
            {
                // Entries that are not objects are skipped, and entries whose domain type is
                // unknown come back null and are dropped.
                foreach (JObject? obj in ddArray.OfType<JObject>())
                {
                    var dd = DomainDataFromJSON(obj);
                    if (dd != null)
                        DomainDataList.Add(dd);
                }
            }
            return;
        }

        /// <summary>
        /// Create a domain data instance of the proper type, using the "type" value from the input JSON.
        /// </summary>
        /// <param name="jObj">Data from JSON specification</param>
        /// <returns>DomainData instance</returns>
        internal static DomainData? DomainDataFromJSON(JObject? jObj)
        {
            if (jObj is null)
                return null;

            JToken? typeToken = jObj["type"];
            if (typeToken is null)
                return null;

            // Only three type codes are recognised; any other number leaves dd null, and the
            // caller then drops the entry.
            DomainDataType t = (DomainDataType)typeToken.Value<int>();
            DomainData? dd = null;

            if (t == DomainDataType.AEC_OBJECT_DATA)
                dd = new AECObjectData();
            else if (t == DomainDataType.AEC_GUID_TAG_DATA)
                dd = new AECGuidTagData();
            else if (t == DomainDataType.AEC_TYPE_OBJECT_DATA)
                dd = new AECTypeObjectData();

            if(dd is not null)
                dd.FromJSON(jObj);

            return dd;
        }

        internal static SourceSpec CreateFromJSON(JObject jObj)
        {
            if (jObj is null)
                throw new GeometryConversionException("JSON object must not be null.");

            JToken? typeToken = jObj["type"];
            if (typeToken is null)
                throw new GeometryConversionException("JSON source object must have a \"type\" field.");

            SourceSpecType specType = (SourceSpecType)typeToken.Value<int>();
            SourceSpec spec;

            // For example, a type of 3 yields a MultiSourceSpec, while a code with no case here
            // throws.
            switch (specType)
            {
                case SourceSpecType.FILE:
                    spec = new FileSourceSpec();
                    break;
                case SourceSpecType.INSTANCE:
                    spec = new InstanceSpec();
                    break;
                case SourceSpecType.MULTI_SOURCE:
                    spec = new MultiSourceSpec();
                    break;
                case SourceSpecType.GROUP:
                    spec = new GroupSpec();
                    break;
                case SourceSpecType.GEOMETRY:
                    spec = new GeometrySourceSpec();
                    break;
                default:
                    throw new GeometryConversionException($"Unknown source spec type: {specType}.");
            }

            // The concrete override fills the spec; for a MultiSourceSpec, child references stay
            // as unresolved IDs in SourceIds.
            spec.FromJSON(jObj);

            return spec;
        }

        internal virtual void Validate(FullContext context, DataFormat targetFormat,
            bool isMulti, SourceSpecSet idSet)
        {
            // The base check covers only domain data; the context, target format, isMulti flag and
            // ID set are used by overrides such as MultiSourceSpec.
            foreach (DomainData? dbData in DomainDataList)
            {
                if (dbData is null)
                    throw new ValidationException("Domain data in the list cannot be null.");

                dbData.Validate();
            }
        }
    }
}
