using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Abstract base class for a Property.
    /// </summary>
    public abstract class Property : IEquatable<Property>
    {
        /// <summary>
        /// Backing field so that subclasses can override the Label accessors while the base still
        /// stores the value.
        /// </summary>
        private string _label;

        /// <summary>
        /// ID of the property.
        /// </summary>
        public string ID { get; private set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        public Property(string id)
        {
            // The ID given here replaces the generated GUID, even when it is null.
            ID = id;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        /// <param name="label">User visible string.</param>
        
        public Property(string id, string label)
        {
            ID = id;
            _label = label;
        }

        /// <summary>
        /// Constructor used when loading from JSON.
        /// </summary>
        internal Property()
        {
        }

        /// <summary>
        /// The identifier of the Data Base schema.
        /// Not used when the property is a child of a parent.
        /// </summary>
        public virtual string TypeId { get; set; }

        /// <summary>
        /// User visible string.
        /// </summary>
        public virtual string Label
        {
            get
            {
                return _label;
            }
            set
            {
                 _label = value;
            }
        }

        /// <summary>
        /// Description for the data in the getter.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Describes how this property was derived.
        /// </summary>
        public string SourceType { get; protected set; }

        /// <summary>
        /// If true, the property will be visible in the browser.
        /// </summary>
        public virtual bool? Visible { get; protected set; }

        /// <summary>
        /// Test if properties are equivalent by comparing the property ID.
        /// </summary>
        /// <param name="other">Other property.</param>
        /// <returns>True if the two properties have the same ID.</returns>
        public bool Equals(Property other)
        {
            // Equality and hashing use only the ID, so two properties with the same ID count as
            // equal whatever their label or value.
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return ID == other.ID;
        }

        /// <summary>
        /// Test if properties are equivalent by comparing the property ID.
        /// Overrides base function.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns>True if the two properties have the same ID.</returns>
        public override bool Equals(object obj)
        {
            return obj is Property property && Equals(property);
        }

        /// <summary>
        /// Get hash code of the Property from the ID.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Throws if ID is null. That can happen when a constructor is passed a null ID.
            return ID.GetHashCode();
        }


        // ======= SERIALIZATION FUNCTIONS =========
        internal virtual JObject ToJSON()
        {
            // Blank text fields and an unset Visible are left out of the JSON, so on reading back
            // they stay unset rather than empty.
            var retval = new JObject();
            retval["id"] = ID;
            if (!string.IsNullOrWhiteSpace(TypeId))
                retval["typeId"] = TypeId;

            if (!string.IsNullOrWhiteSpace(Label))
                retval["label"] = Label;

            if (!string.IsNullOrWhiteSpace(Description))
                retval["description"] = Description;

            if (!string.IsNullOrWhiteSpace(SourceType))
                retval["sourceType"] = SourceType;

            if (Visible.HasValue)
                retval["visible"] = Visible.Value;

            return retval;
        }

        internal virtual void FromJSON(JObject jObj)
        {
            if (jObj == null)
                return;

            // A missing "id" keeps the ID already present, which for a new object is a fresh GUID.
            if (jObj["id"] != null)
                ID = jObj["id"].ToString();

            if (jObj["typeId"] != null)
                TypeId = jObj["typeId"].ToString();

            if (jObj["label"] != null)
                _label = jObj["label"].ToString();

            if (jObj["description"] != null)
                Description = jObj["description"].ToString();

            if (jObj["sourceType"] != null)
                SourceType = jObj["sourceType"].ToString();

            // A "visible" value that is not a JSON boolean is ignored instead of converted.
            if (jObj["visible"] != null && jObj["visible"].Type == JTokenType.Boolean)
                Visible = (bool)jObj["visible"];
        }

        /// <summary>
        /// Chooses the subclass from "type", ignoring case. A missing or unknown type gives null,
        /// and callers skip those entries.
        /// </summary>
        internal static Property CreateFromJSON(JObject jObj)
        {
            if (jObj == null)
                return null;

            var type = jObj["type"]?.ToString()?.ToUpperInvariant();
            if (type == "SINGLE")
                return new PropertySingle(jObj);
            else if (type == "SET")
                return new PropertySet(jObj);

            return null; // unknown type
        }

        /// <summary>
        /// Subclasses call this first and then add their own checks. The database is passed so that
        /// references can be resolved.
        /// </summary>
        internal virtual void Validate(PropertyDatabase database)
        {
            if (string.IsNullOrWhiteSpace(ID))
                throw new PropertiesDataException("Property ID cannot be null or empty.");
       }
    }

    // ==============================================

    /// <summary>
    /// Represents a database of properties.
    /// </summary>
    public class PropertyDatabase : IEnumerable<Property>
    {
        /// <summary>
        /// Return the property with the given id.
        /// </summary>
        /// <param name="id">ID of the property to return.</param>
        /// <exception cref="PropertyNotFoundException">Thrown when property with requested id not found.</exception>
        public Property Get(string id)
        {
            // Unknown IDs raise PropertyNotFoundException rather than KeyNotFoundException, so
            // callers only need to catch the library's exception family.
            if (_properties.ContainsKey(id) == false)
                throw new PropertyNotFoundException("No property with the given id exists in the database.");

            return _properties[id];
        }

        /// <summary>
        /// Return property at index.
        /// </summary>
        /// <param name="ix">Index.</param>
        /// <returns>Property.</returns>
        /// <exception cref="PropertyNotFoundException">Thrown when property with index not found.</exception>

        public Property Get(int ix )
        {
            if (ix < 0 || ix >= _properties.Count)
                throw new PropertyNotFoundException("No property with the given index exists in the database.");

            // The index follows the dictionary's enumeration order, which is not guaranteed after
            // removals. Each call also walks the entries, costing O(n).
            return _properties.ElementAt(ix).Value;
        }

        /// <summary>
        /// Return the property with the given id.
        /// </summary>
        /// <param name="id">ID of the property to return.</param>
        /// <exception cref="PropertyNotFoundException">Thrown when property with requested id not found.</exception>
        public Property this[string id] => Get(id);

        /// <summary>
        /// Return property at index.
        /// </summary>
        /// <param name="ix">Index.</param>
        /// <returns>Property.</returns>
        /// <exception cref="PropertyNotFoundException">Thrown when property with index not found.</exception>
        public Property this[int ix] => Get(ix);

        /// <summary>
        /// Returns true if the requested id is in the database.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <returns>True if ID found in the database.</returns>
        public bool Contains(string id)
        {
            return _properties.ContainsKey(id);
        }

        /// <summary>
        /// Add a property to the database.
        /// </summary>
        /// <param name="property">Property.</param>
        public void Add(Property property)
        {
            try
            {
                // The ID is the key. Adding a null ID throws ArgumentNullException, which is an
                // ArgumentException and so is reported here as a duplicate.
                _properties.Add(property.ID, property);
            }
            catch (ArgumentException e)
            {
                throw new DuplicateIdException("A property with the same id already exists in the database.", e);
            }
        }

        /// <summary>
        /// Remove the property with the given ID.
        /// </summary>
        /// <param name="id">Property ID.</param>
        /// <exception cref="PropertyNotFoundException">Thrown when property with requested id not found.</exception>
        public void Remove(string id)
        {
            if( _properties.ContainsKey(id) == false )
                throw new PropertyNotFoundException("No property with the given id exists in the database.");

            _properties.Remove(id);
        }

        /// <summary>
        /// Remove the property with the given ID.
        /// </summary>
        /// <param name="property">Property.</param>
        /// <exception cref="PropertyNotFoundException">Thrown when property with requested id not found.</exception>
        public void Remove(Property property)
        {
            Remove(property.ID);
        }

        /// <summary>
        /// Empty the property database.
        /// </summary>
        public void Clear()
        {
            _properties.Clear();
        }


        /// <summary>
        /// Create a JSON representation of the property database.
        /// </summary>
        /// <returns>JSON array.</returns>
        internal JArray ToJSON()
        {
            var result = new JArray();
            foreach (var kvp in _properties)
            {
                result.Add(kvp.Value.ToJSON());
            }
            return result;
        }

        /// <summary>
        /// Load properties from a JSON (JArray) representation.
        /// </summary>
        /// <param name="jArr">Json array.</param>
        internal void FromJSON(JArray jArr)
        {
            // Loading replaces the contents rather than merging. A null array leaves the database
            // empty.
            Clear();

            if (jArr == null)
                return;

            // Non-object entries and entries of unknown type are skipped without error. A repeated
            // ID throws DuplicateIdException partway through, leaving the entries loaded so far in
            // place.
            foreach (JObject item in jArr.OfType<JObject>())
            {
                var prop = Property.CreateFromJSON(item);
                if (prop != null)
                {
                    Add(prop);
                }
            }
        }

        /// <summary>
        /// Number of values in the database.
        /// </summary>
        public int Count => _properties.Count;

        /// <summary>
        /// Test if database is empty.
        /// </summary>
        public bool IsEmpty()
        {
            return _properties.Count == 0;
        }

        /// <summary>
        /// Get enumerator to iterate over the database.
        /// </summary>
        public IEnumerator<Property> GetEnumerator()
        {
            foreach(var kvp in _properties)
            {
                yield return kvp.Value;
            }
        }

        /// <summary>
        /// Get enumerator to iterate over the database.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        // ==========================
        public void Validate()
        {
            // Stops at the first invalid property. Sets are checked against the whole database, so
            // validate only after every referenced property has been added.
            foreach (var property in _properties.Values)
            {
                property.Validate(this);
            }
        }

        private Dictionary<string, Property> _properties = new Dictionary<string, Property>();
    }
}
