using System;

namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// Base exception type for the BRepAPI
/// </summary>
public class BRepException : Exception
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public BRepException() : base() { }

    /// <summary>
    /// Creates an instance of the exception with the specified error message.
    /// </summary>
    /// <param name="message">The error message that describes why an exception occurred.</param>
    public BRepException(string? message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the BRepException class with the specified error message and the inner exception that caused the current exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public BRepException(string? message, Exception? innerException) : base(message, innerException) { }
}

/// <summary>
/// Some entity requested in the query doesn't exist
/// </summary>
public class EntityNotFoundException : BRepException
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EntityNotFoundException() : base() { }

    /// <summary>
    /// Creates an instance of the exception with the specified error message.
    /// </summary>
    /// <param name="message">The error message that describes why an exception occurred.</param>
    public EntityNotFoundException(string? message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the EntityNotFoundException class with the specified error message and the inner exception that caused the current exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public EntityNotFoundException(string? message, Exception? innerException) : base(message, innerException) { }
}

/// <summary>
/// An entity requested is unique in a context of the query but actually has multiple matches
/// </summary>
public class DuplicateEntityException : BRepException
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public DuplicateEntityException() : base() { }

    /// <summary>
    /// Creates an instance of the exception with the specified error message.
    /// </summary>
    /// <param name="message">The error message that describes why an exception occurred.</param>
    public DuplicateEntityException(string? message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the DuplicateEntityException class with the specified error message and the inner exception that caused the current exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public DuplicateEntityException(string? message, Exception? innerException) : base(message, innerException) { }
}

/// <summary>
/// The data is ambiguous for the requested operation, e.g. several candidate entities exist where one is expected
/// </summary>
public class AmbiguousDataException : BRepException
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public AmbiguousDataException() : base() { }

    /// <summary>
    /// Creates an instance of the exception with the specified error message.
    /// </summary>
    /// <param name="message">The error message that describes why an exception occurred.</param>
    public AmbiguousDataException(string? message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the AmbiguousDataException class with the specified error message and the inner exception that caused the current exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public AmbiguousDataException(string? message, Exception? innerException) : base(message, innerException) { }
}
