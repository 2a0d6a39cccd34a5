namespace galnerix.Document;

/// <summary>
///   Enumeration of LibImage errors.
/// </summary>
public enum ImageError
{
    /// <summary>
    ///   Successful operation, no error.
    /// </summary>
    Success = 0,

    /// <summary>
    ///   Insufficient buffer.
    /// </summary>
    InsufficientBuffer = -1,

    /// <summary>
    ///   Resource does not exist in DLL.
    /// </summary>
    ObjectDoesNotExist = -2,

    /// <summary>
    ///   Base error for image error.
    /// </summary>
    Base = -3000,

    /// <summary>
    ///   Minimum value for image error.
    /// </summary>
    Minimum = -3999,

    /// <summary>
    ///   Invalid image handle.
    /// </summary>
    InvalidHandle = -3001,

    /// <summary>
    ///   Invalid (const char*) parameter.
    /// </summary>
    InvalidParameter = -3002,

    /// <summary>
    ///   Invalid image size.
    /// </summary>
    ImageSizeMismatch = -3003,

    /// <summary>
    ///   Mismatching pixel format.
    /// </summary>
    PixelFormatMismatch = -3004,

    /// <summary>
    ///   Key already exists.
    /// </summary>
    KeyAlreadyExists = -3005,

    /// <summary>
    ///   Key not found.
    /// </summary>
    KeyNotFound = -3006,

    /// <summary>
    ///   Invalid pixel format.
    /// </summary>
    InvalidPixelFormat = -3007,

    /// <summary>
    ///   Python errors.
    /// </summary>
    PythonModule = -3008,

    /// <summary>
    ///   Function not implemented.
    /// </summary>
    FunctionNotImplemented = -3009,

    /// <summary>
    ///   Back-end error.
    /// </summary>
    BackendError = -3010
}
