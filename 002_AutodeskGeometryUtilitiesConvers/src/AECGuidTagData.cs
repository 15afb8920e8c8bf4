using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Container for AEC data consisting of a guid and a tag.
  /// </summary>
  public class AECGuidTagData : DomainData
  {
    #region Public Properties
    /// <summary>
    /// Domain guid data
    /// </summary>
    public string Guid { get; set; } = string.Empty;

    /// <summary>
    /// The design object tag.
    /// </summary>
    public string Tag { get; set; } = string.Empty;
    #endregion

    #region Public Interface
    /// <summary>
    /// Constructor
    /// </summary>
    public AECGuidTagData()
    {
      // Each subclass constructor stamps its own TYPE, so the base ToJSON writes the right "type"
      // and DomainData.Equals can tell the kinds apart.
      TYPE = DomainDataType.AEC_GUID_TAG_DATA;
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
      // Blank or whitespace values are left out of the JSON, so a round trip turns them into empty
      // strings rather than keeping the whitespace.
      if (!string.IsNullOrWhiteSpace(Guid))
        jobj["guid"] = Guid;
      if (!string.IsNullOrWhiteSpace(Tag))
        jobj["tag"] = Tag;
      return jobj;
    }

    /// <summary>
    /// Read from JSON.
    /// </summary>
    /// <param name="jObj">The JSON object</param>
    internal override void FromJSON(JObject jObj)
    {
      // The base reads "type" first. A null object leaves every property at its default.
      base.FromJSON(jObj);
      if (jObj == null)
        return;

      // A missing key keeps the current value, and a present key is read with ToString, so a
      // non-string token is stored as its JSON text.
      if (jObj["guid"] != null)
        Guid = jObj["guid"].ToString();
      if (jObj["tag"] != null)
        Tag = jObj["tag"].ToString();
    }
    #endregion

    #region Internal
    /// <summary>
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.AECGuidTagData to verify it is complete
    /// </summary>
    internal override void Validate()
    {
      base.Validate();
    }
    #endregion
  }
}
