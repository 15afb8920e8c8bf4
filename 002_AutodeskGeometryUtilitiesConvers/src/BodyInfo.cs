using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Information about a body or surface.
  /// </summary>
  public class BodyInfo
  {
    /// <summary>
    /// The body or surface type.
    /// </summary>
    public BodyType Type { get; internal set; }
    /// <summary>
    /// The body or surface Id.
    /// </summary>
    public string BodyId { get; internal set; }
    /// <summary>
    /// This is filled by a body query. When it is null, the body contributes no styles or mappings.
    /// </summary>
    internal List<ColorInfo> ColorInfoList { get; set; }

    /// <summary>
    /// Get a unique StyleInfo list from the list of body info list passed in
    /// </summary>
    /// <param name="srcInfo"> The list of body information</param>
    /// <returns> The unique list of styles associated with the input body info list. </returns>
    internal static List<StyleInfo> GetStylesInfoFromListOfBodyInfo(List<BodyInfo> srcInfo)
    {
      // Duplicates are removed by StyleInfo equality, and the order of the result is not defined.
      HashSet<StyleInfo> styleset = new HashSet<StyleInfo>();
      if (srcInfo != null)
      {
        foreach (BodyInfo b in srcInfo)
        {
          if (b.ColorInfoList != null)
          {
            foreach (ColorInfo c in b.ColorInfoList)
            {
              StyleInfo styleInfo = new StyleInfo()
              {
                RenderStyleId = c.RenderStyleId,
                UsedFor = c.ColorType,
                DiffuseColor = new Color(c.DiffuseColor.Red, c.DiffuseColor.Green, c.DiffuseColor.Blue, c.DiffuseColor.Alpha),
                Transparency = c.Transparency
              };
              styleset.Add(styleInfo);
            }
          }
        }
      }
      return styleset.ToList();
    }

    /// <summary>
    /// Get the styles organized by EntityIds (to support adding to BodyPayload in ProtobufTranslator)
    /// </summary>
    /// <param name="srcInfo"> The list of body information</param>
    /// <returns> Return a unique styles for each subentity id (with unique key). </returns>
    internal static SubEntityStyles GetSubEntityStylesFromListOfBodyInfo(List<BodyInfo> srcInfo)
    {
      SubEntityStyles res = new SubEntityStyles();
      if (srcInfo != null)
      {
        foreach (BodyInfo b in srcInfo)
        {
          if (b.ColorInfoList != null)
          {
            foreach (ColorInfo c in b.ColorInfoList)
            {
              // Only face colors are mapped. An entity's style set keeps each RenderStyleId once.
              if(c.ColorType == ColorSourceType.Face)
              {
                if(!res.ContainsKey(c.EntityId))
                {
                  StyleIdSet styleidset = new StyleIdSet();
                  styleidset.Add(c.RenderStyleId);
                  res.Add(c.EntityId, styleidset);
                }
                else
                {
                  if(!res[c.EntityId].Contains(c.RenderStyleId))
                    res[c.EntityId].Add(c.RenderStyleId);
                }
              }
            }
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Get the polygon styles and polygon map.
    /// </summary>
    /// <param name="srcInfo"> The list of body information</param>
    /// <returns> Return the unique color styles for each polygon mesh id. </returns>
    internal static Dictionary<ulong, ulong> GetPolygonStylesAndMap(List<BodyInfo> srcInfo)
    {
      Dictionary<ulong, ulong> res = new Dictionary<ulong, ulong>();
      if (srcInfo != null)
      {
        // The first time a style appears sets its index. For example, styles A, B, A give A=0 and
        // B=1.
        List<string> styleList = new List<string>();
        // get the list of style
        foreach (BodyInfo b in srcInfo)
        {
          if (b.ColorInfoList != null)
          {
            foreach (ColorInfo c in b.ColorInfoList)
            {
              if (!styleList.Contains(c.RenderStyleId))
                styleList.Add(c.RenderStyleId);
            }
          }
        }
        foreach (BodyInfo b in srcInfo)
        {
          if (b.ColorInfoList != null)
          {
            foreach (ColorInfo c in b.ColorInfoList)
            {
              if (c.ColorType == ColorSourceType.Face)
              {
                // Face EntityIds must be decimal ulong text, or Parse throws. A polygon id that
                // repeats keeps the style seen first.
                ulong polygonId = ulong.Parse(c.EntityId);
                int styleId = styleList.IndexOf(c.RenderStyleId);
                res.TryAdd(polygonId, (ulong)styleId);
              }
            }
          }
        }
      }
      return res;
    }
  }
}
