/*
 * Tests document detection and alignment on synthetic images. Each test loads the detector model
 * and draws a two-tone 120x80 card on a 200x150 grey ground, turned or not. It then checks the
 * corners, confidence, roll and template info. Other tests rule the card out by search zone, width
 * ratio or confidence threshold, and check the error codes for missing models and templates.
 * Corners are compared within 2 pixels on each axis.
 */
using galnerix.Document;
using Xunit;

namespace galnerix.Document.Tests;

public class DetectorTests
{
    /// <summary>
    /// A default Rectangle is passed as the search zone, and with it the card is found anywhere in
    /// the image.
    /// </summary>
    static readonly Rectangle WholeImage = new Rectangle();

    public DetectorTests() =>
        DocumentLibrary.LoadModel(Path.Combine(AppContext.BaseDirectory, "models", "DocumentDetector2A.model"), DocumentModel.DocumentDetector2A, ProcessingUnit.Cpu);

    // A 200x150 grey ground (40) holding a 120x80 card centred on (99.5, 69.5), turned clockwise by
    // `degrees`: its left half is 200, its right half 250.
    static DocumentImage Card(double degrees)
    {
        var pixels = new byte[200 * 150];
        double c = Math.Cos(degrees * Math.PI / 180), s = Math.Sin(degrees * Math.PI / 180);
        for (int y = 0; y < 150; y++)
            for (int x = 0; x < 200; x++)
            {
                // (u, v) is the pixel's offset from the centre, rotated into the card's own axes.
                // At 0 degrees u = dx and v = dy, so the card covers x 40 to 159 and y 30 to 109.
                double dx = x - 99.5, dy = y - 69.5, u = c * dx + s * dy, v = -s * dx + c * dy;
                pixels[y * 200 + x] = Math.Abs(u) < 60 && Math.Abs(v) < 40 ? (byte)(u < 0 ? 200 : 250) : (byte)40;
            }
        return DocumentImage.FromRawBuffer(pixels, 200, 150, 200, PixelFormat.Grayscale8Bits, PixelFormat.Grayscale8Bits);
    }

    static void AssertNear(Point expected, Point actual) =>
        Assert.True(Math.Abs(expected.X - actual.X) <= 2 && Math.Abs(expected.Y - actual.Y) <= 2, $"{actual.X},{actual.Y}");

    [Fact]
    public void FindsTheCardsCorners()
    {
        using var detector = new DocumentDetector();
        using var image = Card(0);
        using var found = detector.DetectDocument(image, WholeImage);
        using var bounds = found.Bounds;
        // Corners run clockwise from the top left: (40,30), (159,30), (159,109), (40,109), which
        // are the card's outermost pixels at 0 degrees.
        AssertNear(new Point(40, 30), bounds[0]);
        AssertNear(new Point(159, 30), bounds[1]);
        AssertNear(new Point(159, 109), bounds[2]);
        AssertNear(new Point(40, 109), bounds[3]);
        Assert.True(found.Confidence >= 95, found.Confidence.ToString());
        // An unturned card gives a roll of exactly 0.
        Assert.Equal(0f, found.Orientation.Roll);
        using var info = found.Info;
        // Detection without a name gives info with an empty Name.
        Assert.Equal("", info.Name);
    }

    [Fact]
    public void MeasuresTheRollOfATurnedCard()
    {
        using var detector = new DocumentDetector();
        using var image = Card(6);
        using var found = detector.DetectDocument(image, WholeImage);
        // A card turned by 6 degrees reads back with a roll between 5 and 7 and a confidence of at
        // least 90.
        Assert.InRange(found.Orientation.Roll, 5f, 7f);
        Assert.True(found.Confidence >= 90, found.Confidence.ToString());
    }

    [Fact]
    public void DetectionByNameGivesTheTemplatesInfo()
    {
        // The template text opens with a # comment line, and its keys fill the info checked below.
        DocumentLibrary.LoadDocumentTemplateBuffer(System.Text.Encoding.UTF8.GetBytes(
            "# a test card\nname=TestCard\ncountry=UTO\ncategory=I\nformat=Id1\nmrz=Td1\npages=2\nfield=Name 0.1 0.1 0.5 0.2\n"));
        using var detector = new DocumentDetector();
        using var image = Card(0);
        using var found = detector.DetectDocumentByName(image, "TestCard", WholeImage);
        using var info = found.Info;
        Assert.Equal(("TestCard", "UTO", DocumentCategory.I, DocumentFormat.Id1, MrzType.Td1, 2),
            (info.Name, info.Country, info.Category, info.Format, info.MrzType, info.PageNumber));
        Assert.Equal(4, found.Bounds.Count);
        // The template is unloaded at the end so that the engine's process-wide state does not
        // carry it into other tests.
        DocumentLibrary.UnloadDocumentTemplate("TestCard");
    }

    [Fact]
    public void ZoneThresholdAndWidthRatioCanRuleTheCardOut()
    {
        using var detector = new DocumentDetector();
        using var image = Card(0);
        // This zone covers rows 0 to 29 only, ending just above the card's top row at 30, so
        // nothing is found and confidence stays 0.
        var corner = new Rectangle(new Point(0, 29), new Point(199, 29), new Point(0, 0), new Point(199, 0));
        using (var outside = detector.DetectDocument(image, corner))
            Assert.Equal((0, 0), (outside.Bounds.Count, outside.Confidence));
        // At a ratio of 0.7, the card is not found; the card is 120 of 200 pixels wide, a ratio of
        // 0.6.
        detector.DocumentWidthRatio = 0.7f;
        using (var narrow = detector.DetectDocument(image, WholeImage))
            Assert.Equal(0, narrow.Bounds.Count);
        detector.DocumentWidthRatio = 0.5f;
        // The threshold of 101 is kept as set, and with it the card is rejected with both bounds
        // count and confidence at 0.
        detector.ConfidenceThreshold = 101;
        Assert.Equal(101, detector.ConfidenceThreshold);
        using (var doubtful = detector.DetectDocument(image, WholeImage))
            Assert.Equal((0, 0), (doubtful.Bounds.Count, doubtful.Confidence));
    }

    [Fact]
    public void AlignmentGivesTheCardUpright()
    {
        using var detector = new DocumentDetector();
        using var image = Card(6);
        using var found = detector.DetectDocument(image, WholeImage);
        // Alignment undoes the 6 degree turn and crops to about the card's 120x80 size, keeping
        // 8-bit grey pixels.
        using var aligned = detector.AlignDocument(image, found);
        Assert.InRange(aligned.Width, 118, 122);
        Assert.InRange(aligned.Height, 78, 82);
        Assert.Equal(PixelFormat.Grayscale8Bits, aligned.PixelFormat);
        var data = aligned.Data;
        int Pixel(int x, int y) => data[y * aligned.Width + x];
        // Twenty pixels in from the left should show the 200 half, and twenty in from the right
        // the 250 half. Two rows down from the top is still inside the card, not the 40 ground.
        Assert.InRange(Pixel(20, aligned.Height / 2), 190, 210);
        Assert.InRange(Pixel(aligned.Width - 20, aligned.Height / 2), 240, 255);
        Assert.InRange(Pixel(aligned.Width / 2, 2), 190, 255);
    }

    [Fact]
    public void ModelAndTemplateErrorsCarryTheirCodes()
    {
        int ErrorOf(Action action) => Assert.Throws<DocumentException>(action).ErrorCode;
        using var detector = new DocumentDetector();
        using var image = Card(0);
        // Once the model is unloaded detection fails, and unloading it a second time reports the
        // same code.
        DocumentLibrary.UnloadModel(DocumentModel.DocumentDetector2A, ProcessingUnit.Cpu);
        Assert.Equal((int)DocumentError.UnloadedModel, ErrorOf(() => detector.DetectDocument(image, WholeImage)));
        Assert.Equal((int)DocumentError.UnloadedModel, ErrorOf(() => DocumentLibrary.UnloadModel(DocumentModel.DocumentDetector2A, ProcessingUnit.Cpu)));
        Assert.Equal((int)DocumentError.InvalidModelPath, ErrorOf(() => DocumentLibrary.LoadModel("/nonexistent/detector.model", DocumentModel.DocumentDetector2A, ProcessingUnit.Cpu)));
        // The one-byte buffer that later loads on the CPU is refused for the GPU with
        // ProcessingUnitUnavailable.
        Assert.Equal((int)DocumentError.ProcessingUnitUnavailable, ErrorOf(() => DocumentLibrary.LoadModelBuffer(new byte[] { 1 }, DocumentModel.DocumentDetector2A, ProcessingUnit.Gpu)));
        // A template without name= is malformed, and so is a field whose left edge at 0.5 lies
        // past its right edge at 0.2.
        Assert.Equal((int)DocumentError.InvalidDocumentTemplateFormat, ErrorOf(() => DocumentLibrary.LoadDocumentTemplateBuffer(System.Text.Encoding.UTF8.GetBytes("country=UTO\n"))));
        Assert.Equal((int)DocumentError.InvalidDocumentTemplateFormat, ErrorOf(() => DocumentLibrary.LoadDocumentTemplateBuffer(System.Text.Encoding.UTF8.GetBytes("name=A\nfield=B 0.5 0.1 0.2 0.9\n"))));
        Assert.Equal((int)DocumentError.InvalidDocumentTemplatePath, ErrorOf(() => DocumentLibrary.LoadDocumentTemplate("/nonexistent/card.template")));
        Assert.Equal((int)DocumentError.UnloadedDocumentTemplate, ErrorOf(() => DocumentLibrary.UnloadDocumentTemplate("NeverLoaded")));
        // A one-byte buffer is accepted as the model, so the next failure comes from the unknown
        // template name.
        DocumentLibrary.LoadModelBuffer(new byte[] { 1 }, DocumentModel.DocumentDetector2A, ProcessingUnit.Cpu);
        Assert.Equal((int)DocumentError.UnloadedDocumentTemplate, ErrorOf(() => detector.DetectDocumentByName(image, "NeverLoaded", WholeImage)));
        using var empty = new DetectedDocument();
        // A default DetectedDocument has no bounds and cannot be aligned.
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => detector.AlignDocument(image, empty)));
    }
}
