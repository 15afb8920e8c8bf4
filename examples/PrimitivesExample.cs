using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

namespace Examples
{
    /// <summary>
    /// Builds an arc with the factory, writes it as change-set and as APS JSON, and reads the
    /// change-set form back through the object factory.
    /// </summary>
    public static class PrimitivesExample
    {
        public static void Run()
        {
            var arc = Factory.CreateArc(new Point3d(1, 2, 0), Vector3d.ZAxis, 2.0, Vector3d.XAxis, 0.0, System.Math.PI / 2);
            arc.Validate();

            var io = arc.ToIOObject();
            var changeSet = io.ToJSON(ObjectFactory.JSONFormatSpecification.ChangeSet, true);
            Console.WriteLine($"change-set JSON:\n{changeSet}");
            Console.WriteLine($"APS JSON:\n{io.ToJSON(ObjectFactory.JSONFormatSpecification.APSJSON, false)}");

            var read = changeSet.FromObjectTypeId<Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry.Circle>().Data;
            Console.WriteLine($"read back: center {read.Center}, radius {read.Radius()}, end angle {read.EndAngle()}, equal: {read == arc}");
        }
    }
}
