namespace galnerix.Document;

/// <summary>
///   Enumeration of errors <c>Document</c> related errors.
/// </summary>
public enum DocumentError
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
    ///   Base error for model error.
    /// </summary>
    Base = -11000,

    /// <summary>
    ///   Minimum value for model error.
    /// </summary>
    Minimum = -11999,

    /// <summary>
    ///   Invalid (huf_model*) handle.
    /// </summary>
    InvalidHandle = -11001,

    /// <summary>
    ///   Invalid (const char*) parameter.
    /// </summary>
    InvalidParameter = -11002,

    /// <summary>
    ///   Invalid pixel format.
    /// </summary>
    InvalidPixelFormat = -11004,

    /// <summary>
    ///   Invalid model path.
    /// </summary>
    InvalidModelPath = -11008,

    /// <summary>
    ///   Invalid document template path.
    /// </summary>
    InvalidDocumentTemplatePath = -11009,

    /// <summary>
    ///   Unloaded model.
    /// </summary>
    UnloadedModel = -11020,

    /// <summary>
    ///   Unloaded document template.
    /// </summary>
    UnloadedDocumentTemplate = -11021,

    /// <summary>
    ///   Unknown annotation.
    /// </summary>
    UnknownAnnotation = -11022,

    /// <summary>
    ///   Invalid document template format.
    /// </summary>
    InvalidDocumentTemplateFormat = -11023,

    /// <summary>
    ///   Insufficient frame numbers.
    /// </summary>
    InsufficientFrameNumber = -11030,

    /// <summary>
    ///   Backend error.
    /// </summary>
    BackendError = -11039,

    /// <summary>
    ///   Inference backend error.
    /// </summary>
    InferenceBackendError = -11040,

    /// <summary>
    ///   Processing unit unavailable.
    /// </summary>
    ProcessingUnitUnavailable = -11041,

    /// <summary>
    ///   Function not implemented.
    /// </summary>
    FunctionNotImplemented = -11056
}
