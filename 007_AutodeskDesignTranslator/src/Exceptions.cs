namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// General DesignTranslator Exception class
    /// that is a base exception for all other exceptions.
    /// </summary>
    public class GeneralException : System.Exception
    {
        /// <summary>
        /// Base of every exception this library throws, so callers can catch GeneralException to
        /// handle all of them in one place.
        /// </summary>
        public GeneralException() : base() { }
        public GeneralException(string message) : base(message) { }
        public GeneralException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// DesignTranslator Validation exception class.
    /// </summary>
    public class ValidationException : GeneralException
    {
        /// <summary>
        /// Raised by Validate and by ValidateSources when options or sources fail a check, before
        /// any translation runs.
        /// </summary>
        public ValidationException() : base() { }
        public ValidationException(string message) : base(message) { }
        public ValidationException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// DesignTranslator Translation exception class.
    /// </summary>
    public class TranslationException : GeneralException
    {
        public TranslationException() : base() { }
        public TranslationException(string message) : base(message) { }
        public TranslationException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// DesignTranslator JSON Serialization exception class.
    /// </summary>
    public class JSONSerializeException : GeneralException
    {
        /// <summary>
        /// Raised by ToJSON when the options cannot be written, such as an unknown format type or a
        /// missing required field.
        /// </summary>
        public JSONSerializeException() : base() { }
        public JSONSerializeException(string message) : base(message) { }
        public JSONSerializeException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
