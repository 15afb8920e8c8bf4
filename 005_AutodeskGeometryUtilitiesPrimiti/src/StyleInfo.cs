using System;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Maps a sub entity id to the set of style ids applied to it.
	/// </summary>
	public class SubEntityStyles : Dictionary<string, StyleIdSet>
	{
	}

	/// <summary>
	/// Style ids applied to one sub entity, each held once.
	/// </summary>
	public class StyleIdSet : HashSet<string>
	{
	}

	/// <summary>
	/// What a style colours. The numeric values travel as integers (Body 0, Face 1).
	/// </summary>
	public enum ColorSourceType
	{
		Body,
		Face,
		Mesh,
		Polygon,
		MeshColor
	}

	/// <summary>
	/// RGBA colour with 0-255 channels; the fractional members give the same channels as 0-1.
	/// </summary>
	public class Color : IEquatable<Color>
	{
		public Color() { }

		public Color(int red, int green, int blue, int alpha)
		{
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}

		public int Red { get; set; }
		public int Green { get; set; }
		public int Blue { get; set; }
		public int Alpha { get; set; }

		public double FractionalRed { get { return Red / 255.0; } }
		public double FractionalGreen { get { return Green / 255.0; } }
		public double FractionalBlue { get { return Blue / 255.0; } }
		public double FractionalAlpha { get { return Alpha / 255.0; } }

		/// <summary>
		/// Sets the channels from 0-1 values, rounded to the nearest 0-255 step.
		/// </summary>
		public void SetFromFractionalComponents(double red, double green, double blue, double alpha)
		{
			Red = (int)System.Math.Round(red * 255.0);
			Green = (int)System.Math.Round(green * 255.0);
			Blue = (int)System.Math.Round(blue * 255.0);
			Alpha = (int)System.Math.Round(alpha * 255.0);
		}

		public bool Equals(Color colorObj)
		{
			if (colorObj is null)
				return false;

			// All four channels must match exactly.
			return this.Red == colorObj.Red && this.Green == colorObj.Green && this.Blue == colorObj.Blue && this.Alpha == colorObj.Alpha;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Color);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Red, Green, Blue, Alpha);
		}

		public static bool operator ==(Color left, Color right)
		{
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(Color left, Color right)
		{
			return !(left == right);
		}
	}

	/// <summary>
	/// Two styles are equal when their RenderStyleId matches after trimming and lowercasing,
	/// whatever their colour or transparency.
	/// </summary>
	public class StyleInfo : IEquatable<StyleInfo>
	{
		public string RenderStyleId { get; set; }
		public ColorSourceType UsedFor { get; set; }
		public Color DiffuseColor { get; set; }

		// transparency [0,1], 1 is fully transparent, null when not given
		public float? Transparency { get; set; }

		public bool Equals(StyleInfo other)
		{
			if (other is null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// A null RenderStyleId on either side throws here instead of comparing.
			return (this.RenderStyleId.Trim().ToLower() == other.RenderStyleId.Trim().ToLower());
		}

		public override bool Equals(object obj)
		{
			StyleInfo styleInfo = obj as StyleInfo;
			return styleInfo != null && Equals(styleInfo);
		}

		public override int GetHashCode()
		{
			// Must normalize exactly as Equals does, or equal styles could land in different hash
			// buckets.
			return this.RenderStyleId.Trim().ToLower().GetHashCode();
		}
	}

	/// <summary>
	/// Mesh vertex position.
	/// </summary>
	public class Vertex : Point3d
	{
		public Vertex() { }
		public Vertex(double x, double y, double z) : base(x, y, z) { }
	}

	/// <summary>
	/// Mesh normal direction.
	/// </summary>
	public class Normal : Vector3d
	{
		public Normal() { }
		public Normal(double x, double y, double z) : base(x, y, z) { }
	}
}
