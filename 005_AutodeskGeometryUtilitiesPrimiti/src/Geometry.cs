/*
 * Gives every geometry type a Validate hook that does nothing unless overridden.
 */
namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public abstract class Geometry : Base
	{
		public virtual void Validate() { }
	}
}
