using System;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Base of the exceptions the conversion library throws; Client passes these on unwrapped.
    /// Declared in this (enclosing) namespace so that it wins over the GeneralException of
    /// PrimitivesAPI and DesignTranslator in the files that import those.
    /// </summary>
    public class GeneralException : Exception
    {
        public GeneralException(string message) : base(message)
        { }

        public GeneralException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
