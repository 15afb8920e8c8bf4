namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;

/// <summary>
/// The seam builder adds missing/closing edges for periodic faces.
/// Currently supports <see cref="Torus"/> and <see cref="Sphere"/> faces.
/// </summary>
public static class SeamBuilder
{
    /// <summary>
    /// Traverse all faces recursively inside the body, for each face that has no loops and a torus or sphere geometry, calls <see cref="TryAddTorusSeam"/> or <see cref="TryAddSphereSeam"/> to add edges to the missing position of the primitive face.
    /// </summary>
    /// <param name="body">The body containing faces to process.</param>
    public static void AddSeamsForPeriodicFaces(Body body)
    {
        // Only faces with no loops are changed, so running this again on the same body adds
        // nothing new.
        if (body == null) return;

        foreach (Lump lump in body.Lumps)
        {
            foreach (Shell shell in lump.Shells)
            {
                foreach (Face face in shell.Faces)
                {
                    // Faces that already have boundaries are left as they are.
                    if (face.Loops.Count > 0)
                        continue;

                    switch (face.Geometry)
                    {
                        case Torus torus:
                            TryAddTorusSeam(body, face, torus);
                            break;
                        case Sphere sphere:
                            TryAddSphereSeam(body, face, sphere);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks validity of Torus geometry and ads loops and respective vertices and edges to complete the primitive geometry face.
    /// </summary>
    private static void TryAddTorusSeam(Body body, Face face, Torus t)
    {
        // Magnitudes drive the geometry, while the sign of MajorRadius selects the branch.
        double majorR = System.Math.Abs(t.MajorRadius);
        double minorR = System.Math.Abs(t.MinorRadius);
        // A torus with zero or NaN minor radius is skipped, because the negated comparison is also
        // true for NaN.
        if (!(minorR > 0.0)) return;

        Point3d center = t.Center;
        Vector3d N = t.Axis.Unit;
        Vector3d Xdir = t.CoordAxis.Unit;
        Vector3d Ydir = (N * Xdir).Unit;

        // A negative major radius marks the inner part of a self-intersecting torus, which gets a
        // bounded V range and a pole-to-pole edge.
        bool hasNegativeMajorRadius = t.MajorRadius < 0.0;
        bool isHorn = !hasNegativeMajorRadius && majorR < minorR;
        // A cusp torus, where the major radius equals the minor radius within 1e-10, touches
        // itself at the center, so its seam circle starts and ends at a single vertex at the
        // center.
        bool isCusp = !hasNegativeMajorRadius && System.Math.Abs(majorR - minorR) < 1e-10;

        if (hasNegativeMajorRadius)
        {
            // The angle at which the tube reaches the axis; for example, a major radius of 1 and a
            // minor radius of 2 give acos(0.5), which is 60 degrees.
            double theta = System.Math.Acos(majorR / minorR);
            t.URange = new ParamRange(ParamRange.RangeType.Complete, -System.Math.PI, System.Math.PI);
            t.VRange = new ParamRange(ParamRange.RangeType.Complete, -theta, theta);

            // The poles are where the tube crosses the axis, minorR times sin(theta) above and
            // below the center.
            double rCenter = minorR * System.Math.Sin(theta);
            var vPole = body.AddVertex(center + N * rCenter);
            var vPoleC = body.AddVertex(center - N * rCenter);

            var circleC = new Circle(
                center + Xdir * t.MajorRadius,
                Ydir,
                N * minorR);

            // The seam arc is centered on a quarter turn so that it runs between the two pole
            // points.
            double start = System.Math.PI / 2.0 - theta;
            double end = System.Math.PI / 2.0 + theta;
            circleC.Range = new ParamRange(ParamRange.RangeType.Complete, start, end);

            Edge eMid = body.AddEdge(circleC, vPole, vPoleC, false);

            // The same edge is used once forward and once reversed, so the loop closes the seam on
            // both sides.
            Loop aloop = face.AddLoop();
            aloop.AddCoEdge(eMid, false);
            aloop.AddCoEdge(eMid, true);
            return;
        }

        if (isCusp)
        {
            Circle circle = new Circle(
                center + Xdir * majorR,
                Ydir,
                -Xdir * minorR);

            Vertex vA = body.AddVertex(center);
            Edge edge = body.AddEdge(circle, vA, vA, false);

            Loop aloop = face.AddLoop();
            aloop.AddCoEdge(edge, false);
            aloop.AddCoEdge(edge, true);
            return;
        }

        double theta2;
        if (isHorn)
        {
            // Horn torus: V is limited to the band between the points where the tube passes
            // through the axis.
            theta2 = System.Math.Acos(-majorR / minorR);
            double rCenter = minorR * System.Math.Sin(theta2);

            t.URange = new ParamRange(ParamRange.RangeType.Complete, 0, 2 * System.Math.PI);
            t.VRange = new ParamRange(ParamRange.RangeType.Complete, -theta2, theta2);

            var pole = body.AddVertex(center + N * rCenter);
            var poleC = body.AddVertex(center - N * rCenter);

            var circleHorn = new Circle(
                center + Xdir * majorR,
                Ydir,
                N * minorR);

            double start = System.Math.PI / 2.0 - theta2;
            double end = System.Math.PI / 2.0 + theta2;
            circleHorn.Range = new ParamRange(ParamRange.RangeType.Complete, start, end);

            Edge eHorn = body.AddEdge(circleHorn, pole, poleC, false);

            Loop aloopHorn = face.AddLoop();
            aloopHorn.AddCoEdge(eHorn, false);
            aloopHorn.AddCoEdge(eHorn, true);
            return;
        }

        // In this branch r holds the major radius and R holds the minor one.
        double r = majorR;
        double R = minorR;

        Point3d greatCenter = center + Xdir * r;
        Vector3d greatRadius = -Xdir * R;
        Circle cGreat = new Circle(
            greatCenter,
            Ydir,
            greatRadius);

        // The meridian circle starts and ends on its innermost point, where the inner equator
        // starts too, so one vertex closes both circles and joins them.
        Vertex vGreat = body.AddVertex(greatCenter + greatRadius);
        Edge eGreat = body.AddEdge(cGreat, vGreat, vGreat, false);

        // The inner equator has radius r minus R; for example, with r equal to 5 and R equal to 2,
        // the radius is 3.
        Vector3d smallRadius = Xdir * (r - R);
        Circle cSmall = new Circle(
            center,
            N,
            smallRadius);

        Edge eSmall = body.AddEdge(cSmall, vGreat, vGreat, false);

        // Each seam edge appears forward and reversed, which encloses the full periodic surface.
        Loop aloop1 = face.AddLoop();
        aloop1.AddCoEdge(eGreat, false);
        aloop1.AddCoEdge(eSmall, false);

        aloop1.AddCoEdge(eGreat, true);
        aloop1.AddCoEdge(eSmall, true);
    }

    private static void TryAddSphereSeam(Body body, Face face, Sphere s)
    {
        double R = s.Radius.Magnitude;
        // Zero-length or NaN radii are skipped.
        if (!(R > 0.0)) return;

        var center = s.Center;
        var A = s.Axis.Unit;

        var poleS = body.AddVertex(center - A * R);
        var poleN = body.AddVertex(center + A * R);

        // The seam runs from the south pole to the north pole as a half meridian in the plane of
        // the axis and the radius.
        var circleMid = new Circle(center, (A * s.Radius.Unit).Unit, s.Radius);
        // With this normal the circle is at the south pole a quarter turn from its radius and at
        // the north pole three quarters, so the half between them is the seam.
        circleMid.Range = new ParamRange(ParamRange.RangeType.Complete, System.Math.PI / 2.0, 3.0 * System.Math.PI / 2.0);

        Edge eMid = body.AddEdge(circleMid, poleS, poleN, false);

        Loop loop = face.AddLoop();
        loop.AddCoEdge(eMid, false);
        loop.AddCoEdge(eMid, true);
    }
}
