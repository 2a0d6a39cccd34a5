namespace galnerix.Document;

/// <summary>
///   Enumeration of models used by <c>Document</c> objects.
/// </summary>
public enum DocumentModel
{
    /// <summary>
    ///   Document detector model.
    /// </summary>
    DocumentDetector2A = 1001,

    /// <summary>
    ///   Document detector model.
    /// </summary>
    DocumentDetector2B = 1002,

    /// <summary>
    ///   MRZ reader model.
    /// </summary>
    MrzReader2A = 1102,

    /// <summary>
    ///   OCR model for Latin character set.
    /// </summary>
    OcrLatin2A = 1202
}
