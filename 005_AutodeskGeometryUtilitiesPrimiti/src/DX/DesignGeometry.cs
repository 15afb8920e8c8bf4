using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.DX
{
	/// <summary>
	/// Kinds of design geometry that travel as JSON wrapped in binary.
	/// </summary>
	public enum PrimitiveGeometryType
	{
		DesignPoint,
		DesignBrep,
		DesignMesh,
		GeometryContainer
	}

	/// <summary>
	/// Names a stored binary (id and revision) and the byte span [Start, End] of the data in it.
	/// </summary>
	public class BinaryReferenceComponent : Base
	{
		public string Id { get; set; } = string.Empty;
		public string Revision { get; set; } = string.Empty;
		public int Start { get; set; }
		public int End { get; set; }

		/// <summary>
		/// A reference without an id points at nothing.
		/// </summary>
		public bool IsEmpty { get { return string.IsNullOrEmpty(Id); } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is BinaryReferenceComponent other &&
				(Id ?? string.Empty) == (other.Id ?? string.Empty) &&
				(Revision ?? string.Empty) == (other.Revision ?? string.Empty) &&
				Start == other.Start && End == other.End;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Id ?? string.Empty, Revision ?? string.Empty, Start, End); }
	}

	/// <summary>
	/// Geometry whose content is held in a binary referenced by ReferenceComp.
	/// </summary>
	public abstract class BinaryGeometry : Geometry
	{
		BinaryReferenceComponent _referenceComp = new BinaryReferenceComponent();

		public BinaryReferenceComponent ReferenceComp
		{
			get { return _referenceComp; }
			set { _referenceComp = value ?? new BinaryReferenceComponent(); }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && ReferenceComp.Equals(((BinaryGeometry)obj).ReferenceComp);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), ReferenceComp); }
	}

	public class BRep : BinaryGeometry
	{
	}

	public class Mesh : BinaryGeometry
	{
	}

	/// <summary>
	/// Collections of curves, points, surfaces, B-reps and meshes kept together.
	/// </summary>
	public class GeometryContainer : BinaryGeometry
	{
		public List<Curve> Curves { get; } = new List<Curve>();
		public List<Point> Points { get; } = new List<Point>();
		public List<Surface> Surfaces { get; } = new List<Surface>();
		public List<BRep> BReps { get; } = new List<BRep>();
		public List<Mesh> Meshes { get; } = new List<Mesh>();

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is GeometryContainer other &&
				Curves.SequenceEqual(other.Curves) && Points.SequenceEqual(other.Points) &&
				Surfaces.SequenceEqual(other.Surfaces) && BReps.SequenceEqual(other.BReps) &&
				Meshes.SequenceEqual(other.Meshes);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(base.GetHashCode(), Curves.Count, Points.Count, Surfaces.Count, BReps.Count, Meshes.Count);
		}

		/// <summary>
		/// Validates every geometry held.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			foreach (var geometry in Curves.Cast<Geometry>().Concat(Points).Concat(Surfaces).Concat(BReps).Concat(Meshes))
			{
				geometry.Validate();
			}
		}
	}

	/// <summary>
	/// Point placed in a design.
	/// </summary>
	public class DesignPoint : Geometry
	{
		Point _geometry = new Point();

		public DesignPoint() { }

		public DesignPoint(Point3d position)
		{
			Geometry = new Point(position);
		}

		public Point Geometry
		{
			get { return _geometry; }
			set { _geometry = value ?? new Point(); }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is DesignPoint other && Geometry.Equals(other.Geometry);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Geometry); }
	}
}
