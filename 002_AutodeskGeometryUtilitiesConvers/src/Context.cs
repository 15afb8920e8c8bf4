using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Constitutes the context for a Conversion Client.
  /// </summary>
  public class Context
  {
    #region Private fields
    private string _debugOptions;
    #endregion

    #region Public Properties
    /// <summary>
    /// The output directory for conversions.
    /// </summary>
    public string OutputDirectory { get; set; }
    /// <summary>
    /// Product name for use with translators.
    /// </summary>
    public string ProductName{ get; set; }
    /// <summary>
    /// The host session id.
    /// </summary>
    public string HostSessionId { get; set; }
    /// <summary>
    /// Flag to interpret mesh vertex colors if available instead of face colors.
    /// </summary>
    public bool InterpretTTMeshVertexColors { get; set; }
    /// <summary>
    /// Flag to run async operations in parallel (or not).
    /// </summary>
    public bool RunInParallel { get; set; }
    /// <summary>
    /// If true, each library maintains a DebugOutput log where the internal mesh and brep produced by
    /// InventorTranslator and ModelTranslatorSTP are saved to file. Defaults to false due to the performance
    /// impact, which is unacceptable in a cloud environment.
    /// </summary>
    public bool WantATFJournal { get; set; }
    /// <summary>
    /// Disables ATF multithread, though the TranslatorModelSTP uses this when using MCAD kernel or triggering ADP.
    /// </summary>
    public bool DisableATFMultithread { get; set; }
    /// <summary>
    /// Debug options - for testing purposes only. This is a json string (which will be in a file), and
    /// has the following key-value pairs.
    /// 
    /// debug-output : "atfxz|xml"
    /// multi-source-json : full file path of json file
    /// </summary>
    public string DebugOptions
    {
      get { return _debugOptions; }
      // Setting this clears DebugOutput and reparses. Invalid JSON makes JObject.Parse throw, and
      // _debugOptions has already been assigned by then.
      set
      {
        _debugOptions = value;
        DebugOutput = null;
        if (!string.IsNullOrEmpty(_debugOptions))
        {
          var jsonObj = JObject.Parse(_debugOptions);
          if(jsonObj["debug-output"] != null)
          {
            // The value is lowercased before matching, so "XML" is accepted. Any other value
            // leaves DebugOutput null.
            string str = ((string)jsonObj["debug-output"]).ToLower();
            if (str == "atfxz" || str == "xml")
              DebugOutput = str;
          }
          if(jsonObj["multi-source-json"] != null)
          {
            string jsonMapFilePath = (string)jsonObj["multi-source-json"];
            // MultiSourceJson is not cleared on reassignment, so a later value without this key
            // keeps the earlier path.
            if (File.Exists(jsonMapFilePath))
              MultiSourceJson = jsonMapFilePath;
          }
        }
      }
    }

    /// <summary>
    /// The debug output - value of the debug-output key above. Null if not set.
    /// </summary>
    internal string DebugOutput { get; private set; }

    /// <summary>
    /// Name of multisource json. Constructed from multi-source-json option above if available
    /// and that file exists. Set to null if not set or does not exist.
    /// </summary>
    internal string MultiSourceJson { get; private set; }
    /// <summary>
    /// Global API options for anyone interested.
    /// </summary>
    public Options Options { get; } = new Options();
    /// <summary>
    /// Registry of the file level schemas for the translators.
    /// </summary>
    public SchemaRegistry Schemas { get; } = new SchemaRegistry();
    /// <summary>
    /// Enable ADP.  Defaults to true.
    /// </summary>
    public bool EnableADP { get; set; } = true;
    /// <summary>
    /// The translator file timeout period.  Defaults to 600 seconds.
    /// </summary>
    public int TranslatorFileTimeoutPeriod { get; set; } = 600;
    /// <summary>
    /// Number of times to attempt conversion in the event of a file timeout.
    /// Defaults to 3.
    /// </summary>
    public int TranslatorFileRetryCount { get; set; } = 3;
    /// <summary>
    /// The Logger for this context.
    /// </summary>
    public Logger Logger { get; } = new Logger();
    #endregion

    #region Public Interface

    /// <summary>
    /// Constructor.
    /// </summary>
    public Context()
    {
    }
    #endregion
  }
}
