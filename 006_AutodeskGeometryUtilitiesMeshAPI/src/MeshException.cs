using System;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// Exception thrown when mesh operations fail due to native interop issues or invalid mesh data.
    /// </summary>
    public class MeshException : Exception
    {
        /// <summary>
        /// Used by the binary deserializers, which wrap every other exception raised while reading
        /// a buffer in this type, keeping the original as the inner exception.
        /// </summary>
        public MeshException()
            : base()
        {
        }

        public MeshException(string message)
            : base(message)
        {
        }

        public MeshException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
