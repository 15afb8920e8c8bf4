using Newtonsoft.Json.Linq;
using System;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Base container for domain data.
  /// </summary>
  public abstract class DomainData : IEquatable<DomainData>
  {
    #region Constructor
    /// <summary>
    /// Default constructor.
    /// </summary>
    public DomainData()
    {
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Data type that describes the contents of this object.
    /// </summary>
    public DomainDataType TYPE
    {
      // Subclass constructors set this, and FromJSON can overwrite it.
      get { return _type; }
      set { _type = value; }
    }

    #region Private fields
    /// <summary>
    /// The data type of this domain data object.
    /// </summary>
    private DomainDataType _type;
    #endregion
    #endregion

    #region Public Interface
    /// <summary>
    /// IEquatable interface for object comparison
    /// </summary>
    /// <param name="other">The DomainData object to compare</param>
    /// <returns>True if values are equal, false other wise</returns>
    public bool Equals(DomainData other)
    {
      if (other == null)
        return false;
      if (ReferenceEquals(this, other))
        return true;

      // Equality compares TYPE alone, so two objects of the same kind count as equal whatever
      // their other fields hold. GetHashCode is not overridden to match.
      return this.TYPE == other.TYPE;
    }
    #endregion

    #region IEquatable<DomainData> overrides
    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>True if object is equal, false otherwise. </returns>
    public override bool Equals(Object obj)
    {
      return Equals(obj as DomainData);
    }
    #endregion

    #region JSON persistence
    /// <summary>
    /// Write to JSON
    /// </summary>
    /// <returns>The JSON object</returns>
    internal virtual JObject ToJSON()
    {
      // The enum is written as an int, so renumbering DomainDataType breaks JSON that was already
      // saved.
      return new JObject
      {
        ["type"] = (int)TYPE
      };
    }

    /// <summary>
    /// Read from JSON
    /// </summary>
    /// <param name="jObj">The JSON object</param>
    internal virtual void FromJSON(JObject jObj)
    {
      if (jObj == null)
        return;

      // A missing "type" keeps the current TYPE. A non-integer token makes Value<int> throw.
      JToken token = jObj["type"];
      if (token != null)
        TYPE = (DomainDataType)token.Value<int>();
    }
    #endregion

    #region Internal
    /// <summary>
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.DomainData to verify it is complete
    /// </summary>
    internal virtual void Validate()
    {

    }
    #endregion
  }
}
