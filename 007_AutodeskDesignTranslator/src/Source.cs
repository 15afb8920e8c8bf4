namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Class for source information.
    /// </summary>
    public class Source
    {
        /// <summary>
        /// Name of the source.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Source units type.
        /// </summary>
        public UnitType Units { get; set; } = UnitType.NULL;

        /// <summary>
        /// Flag to override source units.
        /// </summary>
        public bool OverrideSourceUnits { get; set; } = false;

        /// <summary>
        /// Style for the source.
        /// </summary>
        public string Style { get; set; }

        /// <summary>
        /// Sub-Entity styles.
        /// </summary>
        public string SubEntStylesMap { get; set; }

        /// <summary>
        /// Polygon styles.
        /// </summary>
        public string PolygonIndexStylesMap { get; set; }
    };
}
