/*
 * Builds a one-face body by hand from four vertices, a plane, one loop and four edges joined end
 * to end. It prints the body's bounding box, then runs DebugCheckSum on an equal pair of texts and
 * on a pair that differs.
 */
using Autodesk.GeometryToolkit;
using Autodesk.GeometryUtilities.BRepAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Examples
{
    /// <summary>
    /// Builds a planar quadrilateral body, asks the toolkit for its bounding box, and compares two
    /// pairs of checksums.
    /// </summary>
    public static class ToolkitExample
    {
        public static void Run()
        {
            var body = new Body();
            var points = new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0.5), new Point3d(0, 1, 0.5) };
            var vertices = points.Select(body.AddVertex).ToList();
            // All four points lie in this plane: the normal (0,-0.5,1) gives 0 against both
            // (2,0,0) and (0,1,0.5).
            var loop = body.AddFace(new Plane(points[0], new Vector3d(0, -0.5, 1), Vector3d.XAxis), false).AddLoop();
            for (int i = 0; i < points.Length; i++)
            {
                // Wraps around, so i=3 gives next=0 and the last edge closes the loop back at the
                // origin.
                var next = (i + 1) % points.Length;
                // Each edge reuses the vertex objects made above, so adjacent edges share their
                // ends.
                loop.AddCoEdge(body.AddEdge(new Line(points[i], points[next] - points[i]), vertices[i], vertices[next], false), false);
            }

            // The points span x 0 to 2, y 0 to 1 and z 0 to 0.5.
            var box = Query.GetBoundingBox(body);
            Console.WriteLine($"bounding box: min {box.Min} max {box.Max} ({box.Type})");

            bool differs = DebugCheckSumHelper.DebugCheckSum("volume 1.0\narea 4.2", "volume 1.0\narea 4.2", out string diff);
            Console.WriteLine($"equal checksums differ: {differs}");
            // This pair differs only in the area line, 4.3 against 4.2.
            differs = DebugCheckSumHelper.DebugCheckSum("volume 1.0\narea 4.3", "volume 1.0\narea 4.2", out diff);
            Console.WriteLine($"changed checksums differ: {differs} ({diff})");
        }
    }
}
