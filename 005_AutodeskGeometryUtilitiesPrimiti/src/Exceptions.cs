/*
 * Defines the exceptions the primitives API throws: GeneralException as the base, and
 * ValidateGeometryException, which Validate methods and factory checks raise on bad geometry.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public class GeneralException : Exception
	{
		public GeneralException() { }
		public GeneralException(string message) : base(message) { }
		public GeneralException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class ValidateGeometryException : GeneralException
	{
		public ValidateGeometryException() { }
		public ValidateGeometryException(string message) : base(message) { }
		public ValidateGeometryException(string message, Exception innerException) : base(message, innerException) { }
	}
}
