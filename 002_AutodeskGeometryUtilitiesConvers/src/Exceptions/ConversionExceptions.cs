using System;

namespace Autodesk.GeometryUtilities.ConversionAPI.Exceptions
{
    /// <summary>
    /// Thrown when a conversion fails.
    /// </summary>
    public class GeometryConversionException : GeneralException
    {
        public GeometryConversionException(string message) : base(message)
        { }

        public GeometryConversionException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when styles cannot be extracted from a source.
    /// </summary>
    public class StylesException : GeneralException
    {
        public StylesException(string message) : base(message)
        { }

        public StylesException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when the bodies of a source cannot be counted.
    /// </summary>
    public class BodyCountException : GeneralException
    {
        public BodyCountException(string message) : base(message)
        { }

        public BodyCountException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when the body info of a source cannot be read.
    /// </summary>
    public class BodyInfoException : GeneralException
    {
        public BodyInfoException(string message) : base(message)
        { }

        public BodyInfoException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when the info of a list of sources cannot be read.
    /// </summary>
    public class SourceInfoException : GeneralException
    {
        public SourceInfoException(string message) : base(message)
        { }

        public SourceInfoException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when the output directory is unspecified or does not exist.
    /// </summary>
    public class OutputDirectoryException : GeneralException
    {
        public OutputDirectoryException(string message) : base(message)
        { }

        public OutputDirectoryException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a list of conversions holds no usable data.
    /// </summary>
    public class ConversionDataException : GeneralException
    {
        public ConversionDataException(string message) : base(message)
        { }

        public ConversionDataException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when an exchange conversion lacks its exchange data.
    /// </summary>
    public class ExchangeDataException : GeneralException
    {
        public ExchangeDataException(string message) : base(message)
        { }

        public ExchangeDataException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a source cannot be converted to the requested target.
    /// </summary>
    public class UnsupportedConversionException : GeneralException
    {
        public UnsupportedConversionException(string message) : base(message)
        { }

        public UnsupportedConversionException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a source spec lacks its data.
    /// </summary>
    public class SourceDataException : GeneralException
    {
        public SourceDataException(string message) : base(message)
        { }

        public SourceDataException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a source file does not exist.
    /// </summary>
    public class SourceNotFoundException : GeneralException
    {
        public SourceNotFoundException(string message) : base(message)
        { }

        public SourceNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when an instance spec is not valid.
    /// </summary>
    public class InvalidInstanceSpecException : GeneralException
    {
        public InvalidInstanceSpecException(string message) : base(message)
        { }

        public InvalidInstanceSpecException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a multi-source spec is not valid.
    /// </summary>
    public class InvalidMultiSourceSpecException : GeneralException
    {
        public InvalidMultiSourceSpecException(string message) : base(message)
        { }

        public InvalidMultiSourceSpecException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when instance specs refer to each other in a circle.
    /// </summary>
    public class CircularReferenceException : GeneralException
    {
        public CircularReferenceException(string message) : base(message)
        { }

        public CircularReferenceException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a required unit is missing.
    /// </summary>
    public class UnitsException : GeneralException
    {
        public UnitsException(string message) : base(message)
        { }

        public UnitsException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a spec fails validation.
    /// </summary>
    public class ValidationException : GeneralException
    {
        public ValidationException(string message) : base(message)
        { }

        public ValidationException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a schema or unit in a schema is not valid.
    /// </summary>
    public class SchemaException : GeneralException
    {
        public SchemaException(string message) : base(message)
        { }

        public SchemaException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
