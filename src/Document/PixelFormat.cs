namespace galnerix.Document;

/// <summary>
///   Enumeration of pixel formats supported by LibImage.
/// </summary>
public enum PixelFormat
{
    /// <summary>
    ///   Invalid, image initialized with an empty picture.
    /// </summary>
    Undefined = 0,

    /// <summary>
    ///   Typical grayscale image.
    /// </summary>
    Grayscale8Bits = 10,

    /// <summary>
    ///   Depth image data.
    /// </summary>
    Grayscale16Bits = 20,

    /// <summary>
    ///   Grayscale image with value normalized from 0 to 1.
    /// </summary>
    GrayscaleFloat = 25,

    /// <summary>
    ///   RGB image with in BGR order.
    /// </summary>
    Bgr24Bits = 30,

    /// <summary>
    ///   RGB image with in classic RGB order.
    /// </summary>
    Rgb24Bits = 31,

    /// <summary>
    ///   RGB image with in BGRA order.
    /// </summary>
    Bgra = 32,

    /// <summary>
    ///   RGB image with in classic RGBA order.
    /// </summary>
    Rgba = 33,

    /// <summary>
    ///   NV12 layout, YUV planar 4:2:0, with shared UV plane.
    /// </summary>
    Nv12 = 40,

    /// <summary>
    ///   I420, YUV planar 4:2:0, with separated U and V plane.
    /// </summary>
    I420 = 41,

    /// <summary>
    ///   YUY2, YUV packed, 4:2:2, one plane, with shared U and V data.
    /// </summary>
    Yuy2 = 42,

    /// <summary>
    ///   YV12, YUV planar 4:2:0, with separated U and V plane, with the third plane as U and the second plane as V.
    /// </summary>
    Yv12 = 43
}
