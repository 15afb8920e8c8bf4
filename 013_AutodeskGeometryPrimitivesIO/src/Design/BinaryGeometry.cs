/*
 * Base for geometry stored as a binary reference, whose JSON carries only a
 * BinaryReferenceComponent. Changeset parsing accepts versions 1.0.0 and 2.0.0 and hands the
 * component to a BinaryReferenceComponent that works on Data.ReferenceComp, so a subclass must set
 * Data before this parser runs. Writing emits either an empty "geometry" object or the component
 * under its full id. The APS JSON form is refused in both directions for every binary geometry.
 */
using Autodesk.GeometryPrimitives.IO.Components;
using Autodesk.GeometryPrimitives.IO.Geometry;
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using DXDataType = Autodesk.GeometryPrimitives.Data.DX.BinaryGeometry;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    public abstract class BinaryGeometry : IO.Geometry.Geometry
    {
        public BinaryGeometry()
        {
        }

        public BinaryGeometry(string json)
        {
            Parse(json);
        }

        public BinaryGeometry(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }

        // Query geometry component of changeset
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Any other version throws JSONVersionException; it is raised outside the try, so it
            // is not wrapped in JSONParseException.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    var geometryJSON = (JObject)jsonToken;

                    // Added check to ensure empty BinaryGeometry has been parsed
                    if (geometryJSON.ContainsKeyOfType(DXTypes.Ids.BinaryReferenceComponent))
                    {
                        var componentDX = geometryJSON.LookupTypedProperty(DXTypes.Ids.BinaryReferenceComponent);
                        // The wrapper gets Data.ReferenceComp as its data and then parses into it;
                        // the wrapper itself is not kept afterwards.
                        var referenceComponent = new BinaryReferenceComponent()
                        {
                            Data = Data.ReferenceComp
                        };
                        referenceComponent.ParseChangeSetJSON(componentDX.propertyName, componentDX.jToken);
                    }
                }
                catch (Exception e)
                {
                    // Every exception from the cast, the lookup or the component parse, including
                    // a token that is not a JObject, is rethrown with the original as inner
                    // exception.
                    throw new JSONParseException("Error parsing binary JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        // Add geometry component to changeset
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            JObject geometryJSON;

            // With an empty reference component the output is {"geometry": {}} instead of the
            // component key.
            if (Data.ReferenceComp.IsEmpty)
            {
                geometryJSON = new JObject()
                {
                    ["geometry"] = new JObject()
                };
            }
            else
            {
                var referenceComponent = new BinaryReferenceComponent() { Data = Data.ReferenceComp };
                string refCompID = DXTypes.Ids.BinaryReferenceComponent.FullId;
                geometryJSON = new JObject()
                {
                    [refCompID] = referenceComponent.ToChangeSetJSON()
                };
            }

            return geometryJSON.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var brep = obj as BinaryGeometry;

            if (brep == null)
            {
                return false;
            }

            return Data == brep.Data;
        }

        public override void Validate()
        {
            Data.Validate();
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            throw new NotSupportedException("APS JSON is not supported for binary geometry.");
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            throw new NotSupportedException("APS JSON is not supported for binary geometry.");
        }
    }
}
