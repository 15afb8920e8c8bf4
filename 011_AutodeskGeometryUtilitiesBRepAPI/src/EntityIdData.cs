using System;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Structure containing ID and entity name
    /// </summary>
    public class EntityIdData : IEquatable<EntityIdData>
    {
        /// <summary>
        /// Constructor that initializes the object with a name and ID
        /// parameters
        /// </summary>
        public EntityIdData(string name, string id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Name of the entity
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// An ID of the entity
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Equality function implementation
        /// </summary>
        public bool Equals(EntityIdData? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Two instances with the same Id and Name are equal even when they are different
            // objects.
            return Id == other.Id && Name == other.Name;
        }

        /// <summary>
        /// Equality function implementation
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not EntityIdData other)
                return false;

            return Equals(other);
        }

        /// <summary>
        /// Calculate HashCode for the map
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the two hashes gives equal codes for equal Id and Name, as the map needs;
            // swapping the two values also gives the same code.
            return (Name == null ? 0 : Name.GetHashCode()) ^ (Id == null ? 0 : Id.GetHashCode());
        }
    }
}
