using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    /// <summary>
    /// A general JSON exception and base type for more specific exception types.
    /// </summary>
    public class GeneralException : Exception
    {
        /// <summary>
        /// Both parse and serialize failures derive from this type, so catching it covers every
        /// error the IO classes raise on purpose.
        /// </summary>
        public GeneralException() { }
        public GeneralException(string message) : base(message) { }
        public GeneralException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown if a JSON parse exception occurs because of text malformation, version incompatibility, etc.
    /// </summary>
    public class JSONParseException : GeneralException
    {
        /// <summary>
        /// Parse methods wrap any inner failure (missing key, bad cast, wrong token kind) in this
        /// type and keep the original as the inner exception.
        /// </summary>
        public JSONParseException() { }
        public JSONParseException(string message) : base(message) { }
        public JSONParseException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown if an unknown version type identifies a version incompatibility.
    /// </summary>
    public class JSONVersionException : GeneralException
    {
        /// <summary>
        /// Raised when a change-set version string is neither "1.0.0" nor "2.0.0"; it is not a
        /// JSONParseException, so a catch of parse errors alone misses it.
        /// </summary>
        public JSONVersionException() { }
        public JSONVersionException(string message) : base(message) { }
        public JSONVersionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown if an unknown type type identifies a type incompatibility.
    /// </summary>
    public class JSONUnknownTypeException : JSONParseException
    {
        /// <summary>
        /// Derives from JSONParseException, so handlers for parse errors also receive unknown-type
        /// failures.
        /// </summary>
        public JSONUnknownTypeException() { }
        public JSONUnknownTypeException(string message) : base(message) { }
        public JSONUnknownTypeException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown if an exception occurs during JSON serialization.
    /// </summary>
    public class JSONSerializeException : GeneralException
    {
        /// <summary>
        /// Raised by the ToChangeSetJSON and ToAPSJSON methods when Data is null.
        /// </summary>
        public JSONSerializeException() { }
        public JSONSerializeException(string message) : base(message) { }
        public JSONSerializeException(string message, Exception innerException) : base(message, innerException) { }
    }    
}
