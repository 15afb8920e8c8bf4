using System;
using System.Security.Permissions;


namespace Autodesk.GeometryUtilities.ConversionAPI.Exceptions
{
    /// <summary>
    /// Exception thrown when there are issues with the properties.
    /// </summary>
    public class PropertiesDataException : Exception
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public PropertiesDataException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public PropertiesDataException(string message, Exception innerException = null) : base (message, innerException)
        { }
    }

    // --------------------------------------------

    /// <summary>
    /// Exception thrown when the id is already in use.
    /// </summary>
    public class DuplicateIdException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public DuplicateIdException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public DuplicateIdException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Exception thrown when the property could not be located.
    /// </summary>
    public class PropertyNotFoundException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public PropertyNotFoundException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public PropertyNotFoundException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    // --------------------------------------------

    /// <summary>
    /// Exception thrown when property definition cannot be loaded.
    /// </summary>
    public class PropertyDefinitionException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public PropertyDefinitionException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public PropertyDefinitionException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    // --------------------------------------------

    /// <summary>
    /// Exception thrown when property is read-only.
    /// </summary>
    public class ReadOnlyPropertyException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public ReadOnlyPropertyException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public ReadOnlyPropertyException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }


    // --------------------------------------------

    /// <summary>
    /// An exception thrown when accessing a value that is document specific.
    /// </summary>
    public class DocumentSpecificValueException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public DocumentSpecificValueException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public DocumentSpecificValueException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    // --------------------------------------------

    /// <summary>
    /// An exception thrown when index not found.
    /// </summary>
    public class IndexNotFoundException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public IndexNotFoundException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public IndexNotFoundException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    // --------------------------------------------

    /// <summary>
    /// An exception thrown when the schema not loaded.
    /// </summary>
    public class SchemaNotLoadedException : PropertiesDataException
    {
        /// <summary>
        /// Basic constructor.
        /// </summary>
        public SchemaNotLoadedException() : base()
        { }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Underlying exception.</param>
        public SchemaNotLoadedException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }
}
