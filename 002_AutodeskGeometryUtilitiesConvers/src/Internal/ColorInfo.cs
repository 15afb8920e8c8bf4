/*
 * Carries color data for one entity: its color source type, render style id, diffuse color and
 * transparency, all as settable properties.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal;

internal class ColorInfo
{
    public ColorSourceType ColorType { get; set; }
    public string EntityId { get; set; }
    public string RenderStyleId { get; set; }
    public Color DiffuseColor { get; set; }
    public float Transparency { get; set; }
}
