namespace galnerix.Document;

/// <summary>
///   Enumeration of image formats supported by LibImage.
/// </summary>
public enum ImageFormat
{
    /// <summary>
    ///   Bitmap format.
    /// </summary>
    Bmp = 0,

    /// <summary>
    ///   JPEG/JPG format.
    /// </summary>
    Jpeg = 2,

    /// <summary>
    ///   PNG format.
    /// </summary>
    Png = 13,

    /// <summary>
    ///   TIFF format.
    /// </summary>
    Tiff = 18,

    /// <summary>
    ///   JPEG 2000 format.
    /// </summary>
    Jpeg2000 = 30,

    /// <summary>
    ///   WEBP format.
    /// </summary>
    Webp = 31,

    /// <summary>
    ///   RAW format.
    /// </summary>
    Raw = 34
}
