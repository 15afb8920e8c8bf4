using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Container for AEC data consisting of a sub category type, category type, and their sources
  /// </summary>
  public class AECTypeObjectData : DomainData
  {
    #region Public Properties
    /// <summary>
    /// The type of domain sub category valued object 
    /// </summary>
    public string DomainSubType { get; set; } = string.Empty;

    /// <summary>
    /// The type of domain data valued object 
    /// </summary>
    public string DomainType { get; set; } = string.Empty;

    /// <summary>
    /// Domain parseable object description (PlanMat) 
    /// </summary>
    public string SourceDomainType { get; set; } = string.Empty;
    #endregion

    #region Public Interface
    /// <summary>
    /// Constructor
    /// </summary>
    public AECTypeObjectData()
    {
      // Only this TYPE value tells this class apart from AECObjectData in JSON. The field names
      // and keys of the two classes are the same.
      TYPE = DomainDataType.AEC_TYPE_OBJECT_DATA;
    }
    #endregion

    #region JSON Persistence
    /// <summary>
    /// Write to JSON.
    /// </summary>
    /// <returns>The JSON object</returns>
    internal override JObject ToJSON()
    {
      // Blank fields are left out, so they come back empty after a round trip.
      JObject jobj = base.ToJSON();
      if (!string.IsNullOrWhiteSpace(DomainSubType))
        jobj["domainSubType"] = DomainSubType;
      if (!string.IsNullOrWhiteSpace(DomainType))
        jobj["domainType"] = DomainType;
      if (!string.IsNullOrWhiteSpace(SourceDomainType))
        jobj["sourceDomainType"] = SourceDomainType;
      return jobj;
    }

    /// <summary>
    /// Read from JSON.
    /// </summary>
    /// <param name="jObj">The JSON object</param>
    internal override void FromJSON(JObject jObj)
    {
      base.FromJSON(jObj);
      if (jObj == null)
        return;

      // Missing keys keep their defaults, and any token present is stored through ToString.
      if (jObj["domainSubType"] != null)
        DomainSubType = jObj["domainSubType"].ToString();
      if (jObj["domainType"] != null)
        DomainType = jObj["domainType"].ToString();
      if (jObj["sourceDomainType"] != null)
        SourceDomainType = jObj["sourceDomainType"].ToString();
    }
    #endregion

    #region Internal
    /// <summary>
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.AECTypeObjectData to verify it is complete
    /// </summary>
    internal override void Validate()
    {
      base.Validate();
    }
    #endregion
  }
}
