using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Container for AEC object data
  /// </summary>
  public class AECObjectData : DomainData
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
    public AECObjectData()
    {
      // AECTypeObjectData has the same three fields and JSON keys, so TYPE is the only thing in
      // the output that separates the two classes.
      TYPE = DomainDataType.AEC_OBJECT_DATA;
    }
    #endregion

    #region JSON Persistence
    /// <summary>
    /// Write to JSON.
    /// </summary>
    /// <returns>The JSON object</returns>
    internal override JObject ToJSON()
    {
      JObject jobj = base.ToJSON();
      // Whitespace-only values are skipped, and reading the JSON back gives empty strings for
      // them.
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

      // Keys that are absent leave the property unchanged. The base FromJSON has already set TYPE
      // from "type".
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
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.AECObjectData to verify it is complete
    /// </summary>
    internal override void Validate()
    {
      base.Validate();
    }
    #endregion
  }
}
