/*
 * Tests DocumentImage on small synthetic images. It covers file and buffer round trips, raw and
 * YUV input, cropping, flipping, transposing and padding, resizing and rotation, gamma correction,
 * and error codes. Most tests use a 3x2 RGB sample whose pixel values encode their own position,
 * so a moved pixel can be traced back to where it came from. PixelAt reads three bytes per pixel
 * from Data, so it fits only 24-bit images without row padding.
 */
using galnerix.Document;
using Xunit;

namespace galnerix.Document.Tests;

public class ImageTests
{
    // A 3x2 colour image whose pixel (x, y) is (10x + 1, 20y + 2, 30).
    static DocumentImage Sample()
    {
        var pixels = new byte[3 * 2 * 3];
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 3; x++)
                Array.Copy(Pixel(x, y), 0, pixels, (y * 3 + x) * 3, 3);
        // A stride of 9 is 3 pixels × 3 bytes, so the rows are packed with no padding.
        return DocumentImage.FromRawBuffer(pixels, 3, 2, 9, PixelFormat.Rgb24Bits, PixelFormat.Rgb24Bits);
    }

    static byte[] Pixel(int x, int y) => new[] { (byte)(10 * x + 1), (byte)(20 * y + 2), (byte)30 };

    /// <summary>
    /// The offset is (y·width + x)·3; for example, pixel (1,1) in a 3-wide image starts at byte 12.
    /// </summary>
    static byte[] PixelAt(DocumentImage image, int x, int y) => image.Data.Skip((y * image.Width + x) * 3).Take(3).ToArray();

    static DocumentImage Grey(params byte[] values) =>
        DocumentImage.FromRawBuffer(values, values.Length, 1, values.Length, PixelFormat.Grayscale8Bits, PixelFormat.Grayscale8Bits);

    static void AssertError(Enum expected, Action action) =>
        Assert.Equal(Convert.ToInt32(expected), Assert.Throws<DocumentException>(action).ErrorCode);

    [Fact]
    public void FilesRoundTripLosslessAndLossy()
    {
        using var image = Sample();
        image.Resize(60, 40);
        // For PNG the number acts as a compression level, and 0 gives a larger buffer than 9.
        Assert.True(image.ToBuffer(ImageFormat.Png, 0).Length > image.ToBuffer(ImageFormat.Png, 9).Length);
        var folder = Directory.CreateTempSubdirectory().FullName;
        image.ToFile(Path.Combine(folder, "a.png"), 0);
        image.ToFile(Path.Combine(folder, "a.jpg"), 95);
        using var png = DocumentImage.FromFile(Path.Combine(folder, "a.png"), PixelFormat.Undefined);
        using var jpeg = DocumentImage.FromFile(Path.Combine(folder, "a.jpg"), PixelFormat.Rgb24Bits);
        Assert.Equal(PixelFormat.Rgb24Bits, png.PixelFormat);
        // PNG is lossless, so Compare gives 0, while JPEG at 95 may differ by at most 0.03.
        Assert.Equal(0f, image.Compare(png));
        Assert.InRange(image.Compare(jpeg), 0f, 0.03f);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void BuffersHoldEncodedAndConvertedPixels()
    {
        using var image = Sample();
        var png = image.ToBuffer(ImageFormat.Png, 0);
        using (var decoded = DocumentImage.FromBuffer(png, PixelFormat.Undefined))
            Assert.Equal(image.Data, decoded.Data);
        using var bmp = new ImageBuffer();
        image.ToBufferObject(ImageFormat.Bmp, 0, bmp);
        Assert.Equal(image.ToBuffer(ImageFormat.Bmp, 0), bmp.GetData());
        // The Raw format returns the pixel bytes unchanged.
        Assert.Equal(image.Data, image.ToBuffer(ImageFormat.Raw, 0));
        using var grey = new ImageBuffer();
        image.ToRawBuffer(PixelFormat.Grayscale8Bits, grey);
        // Byte 5 is the grey value of pixel (2,1), which is (21, 22, 30): 0.299·21 + 0.587·22 +
        // 0.114·30 ≈ 22.6, rounded to 23.
        Assert.Equal((byte)Math.Round(0.299 * 21 + 0.587 * 22 + 0.114 * 30), grey.GetData()[2 + 3]);
        Assert.Equal(6, grey.GetData().Length);
    }

    [Fact]
    public void RawAndYuvInputGiveTheirColours()
    {
        using var bgr = DocumentImage.FromRawBuffer(new byte[] { 1, 2, 3, 0xff }, 1, 1, 4, PixelFormat.Bgr24Bits, PixelFormat.Rgba);
        // Converting BGR input to RGBA swaps the first and third bytes and adds an opaque alpha.
        // The fourth input byte is only row padding from the stride of 4.
        Assert.Equal(new byte[] { 3, 2, 1, 255 }, bgr.Data);
        using var deep = DocumentImage.FromRawBuffer(new byte[] { 76 }, 1, 1, 1, PixelFormat.Grayscale8Bits, PixelFormat.Grayscale16Bits);
        // Going from 8 to 16 bits scales by 257, so 76 becomes 19532, compared here in machine
        // byte order.
        Assert.Equal(BitConverter.GetBytes((ushort)(76 * 257)), deep.Data);

        // 2x2 NV12: Y plane, then one interleaved U,V pair; Y 76, U 85, V 255 is red.
        using var nv12 = DocumentImage.FromRawBuffer(new byte[] { 76, 76, 76, 76, 85, 255 }, 2, 2, 2, PixelFormat.Nv12, PixelFormat.Rgb24Bits);
        Assert.Equal(new byte[] { 254, 0, 0 }, PixelAt(nv12, 1, 1));
        // Planes with chroma samples two bytes apart; Y 150, U 44, V 21 is green.
        using var planes = DocumentImage.FromYuvPlanes(new byte[] { 150, 150, 150, 150 }, new byte[] { 44, 0 }, new byte[] { 21, 0 },
            2, 2, 2, 2, PixelFormat.Rgb24Bits);
        var green = PixelAt(planes, 0, 1);
        Assert.True(green[1] > 200 && green[0] < 10 && green[2] < 10, string.Join(",", green));
    }

    [Fact]
    public void CropExtractFlipTransposeAndPadMovePixels()
    {
        using var image = Sample();
        using (var crop = image.Crop(1, 0, 2, 2))
            Assert.Equal(Pixel(2, 1), PixelAt(crop, 1, 1));
        var corner = new Rectangle(new Point(2, 2), new Point(3, 2), new Point(2, 1), new Point(3, 1));
        // The zone covers x 2 to 3 and y 1 to 2, so only its top-left pixel lies inside the image.
        // The rest is filled with the colour 9, 8, 7.
        using (var roi = image.ExtractRoiWithColor(corner, 9, 8, 7))
        {
            Assert.Equal((2, 2), (roi.Width, roi.Height));
            Assert.Equal(Pixel(2, 1), PixelAt(roi, 0, 0));
            Assert.Equal(new byte[] { 9, 8, 7 }, PixelAt(roi, 1, 1));
        }
        using (var flipped = new DocumentImage())
        {
            // Flipping both ways into another image puts the last pixel first and leaves the
            // source unchanged.
            image.FlipTo(true, true, flipped);
            Assert.Equal(Pixel(2, 1), PixelAt(flipped, 0, 0));
            Assert.Equal(Pixel(0, 0), PixelAt(image, 0, 0));
        }
        using (var transposed = (DocumentImage)image.Clone())
        {
            transposed.Transpose();
            Assert.Equal((2, 3), (transposed.Width, transposed.Height));
            // Transposing swaps the coordinates, so (2,1) moves to (1,2).
            Assert.Equal(Pixel(2, 1), PixelAt(transposed, 1, 2));
        }
        // These arguments add one row on top and two columns on the right, growing the image to
        // 5x3 and moving the sample down one row.
        image.Pad(1, 0, 0, 2, 9, 8, 7);
        Assert.Equal((5, 3), (image.Width, image.Height));
        Assert.Equal(new byte[] { 9, 8, 7 }, PixelAt(image, 0, 0));
        Assert.Equal(Pixel(0, 0), PixelAt(image, 0, 1));
        Assert.Equal(new byte[] { 9, 8, 7 }, PixelAt(image, 4, 2));
    }

    [Fact]
    public void ResizeDownscaleAndRotateChangeTheSize()
    {
        using var line = Grey(0, 100);
        line.Resize(4, 1);
        // Growing 2 pixels to 4 gives 0, 25, 75, 100. This fits source positions of -0.25, 0.25,
        // 0.75 and 1.25, with the ends clamped.
        Assert.Equal(new byte[] { 0, 25, 75, 100 }, line.Data);

        using var large = Sample();
        large.Resize(100, 50);
        using var small = new DocumentImage();
        // With 50, the 100x50 image is halved and the factor 0.5 is returned, while the source
        // keeps its width of 100. Downscale(80) on the 50x25 result needs no change and returns 1.
        Assert.Equal(0.5f, large.DownscaleTo(small, 50));
        Assert.Equal((50, 25, 100), (small.Width, small.Height, large.Width));
        Assert.Equal(1f, small.Downscale(80));

        using var image = Sample();
        using var turned = new DocumentImage();
        image.RotateTo(90, turned);
        // A 90 degree turn makes the 3x2 image 2x3. The sample's (0,0) lands at (1,0) and its
        // (2,1) at (0,2), which is a clockwise turn.
        Assert.Equal((2, 3), (turned.Width, turned.Height));
        Assert.Equal(Pixel(0, 0), PixelAt(turned, 1, 0));
        Assert.Equal(Pixel(2, 1), PixelAt(turned, 0, 2));
        image.Rotate(45);
        // At 45 degrees the canvas grows to 4x4 to hold the turned corners, and the corners left
        // uncovered are black.
        Assert.Equal((4, 4), (image.Width, image.Height));
        Assert.Equal(new byte[] { 0, 0, 0 }, PixelAt(image, 0, 0));
    }

    [Fact]
    public void GammaBrightnessAndContrastFollowTheirFormula()
    {
        using var image = Grey(64, 100);
        // This gives 64→128 and 100→160, matching 255·√(v/255); for example √(64/255)·255 ≈ 127.8.
        image.CorrectGamma(0, 0, 2);
        Assert.Equal(new byte[] { 128, 160 }, image.Data);
        // With a third argument of 1 the call maps linearly: 128→154 and 160→218, a slope of 2.
        image.CorrectGamma(100, 10, 1);
        Assert.Equal(new byte[] { 154, 218 }, image.Data);
        // A third argument of 0 is refused with InvalidParameter.
        AssertError(ImageError.InvalidParameter, () => image.CorrectGamma(0, 0, 0));
    }

    [Fact]
    public void ImageErrorsCarryTheirCodes()
    {
        using var image = Sample();
        // A crop 2 wide starting at column 2 would end past the 3-column image.
        AssertError(ImageError.InvalidParameter, () => image.Crop(2, 0, 2, 2));
        AssertError(ImageError.InvalidParameter, () => image.ToFile(Path.Combine(Path.GetTempPath(), "a.gif"), 0));
        // NV12 is accepted as an input format but not as the output format.
        AssertError(ImageError.InvalidPixelFormat, () => DocumentImage.FromRawBuffer(new byte[3], 1, 1, 3, PixelFormat.Rgb24Bits, PixelFormat.Nv12));
        // One 3-pixel RGB row needs 9 bytes, so 8 bytes are too few.
        AssertError(ImageError.InvalidParameter, () => DocumentImage.FromRawBuffer(new byte[8], 3, 1, 9, PixelFormat.Rgb24Bits, PixelFormat.Rgb24Bits));
        using var other = Grey(1, 2, 3);
        AssertError(ImageError.ImageSizeMismatch, () => image.Compare(other));
        using var grey = Grey(1, 2, 3, 4, 5, 6);
        grey.Resize(3, 2);
        // The resized grey image matches 3x2 in size but not in pixel format, so the format check
        // is the one that fails.
        AssertError(ImageError.PixelFormatMismatch, () => image.Compare(grey));
        AssertError(ImageError.InvalidParameter, () => DocumentImage.FromFile("/nonexistent/card.png", PixelFormat.Undefined));
        AssertError(ImageError.InvalidParameter, () => DocumentImage.FromBuffer(new byte[] { 1, 2, 3 }, PixelFormat.Undefined));
    }
}
