using System.Collections.Generic;

namespace Autodesk.GeometryPrimitives.IO.JSON
{
    public static class DXTypes
    {
        private static SchemaVersion schema = SchemaVersion.V1;
        public static SchemaVersion Schema
        {
            get => schema;
            // Setting the schema rebuilds the ObjectFactory map, so any type lookups made after
            // this point use the new schema's ids.
            set
            {
                schema = value;
                ObjectFactory.InitMap();
            }
        }

        private static readonly Dictionary<SchemaVersion, TypeIds> typesMap = new Dictionary<SchemaVersion, TypeIds>()
        {
            [SchemaVersion.V1] = new TypeIdsV1(),
            [SchemaVersion.V2] = new TypeIdsV2(),
        };
        /// <summary>
        /// Every type id used in serialization comes from this property, so changing Schema changes
        /// the keys of all later output.
        /// </summary>
        public static TypeIds Ids => typesMap[Schema];
    }
}
