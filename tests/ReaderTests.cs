/*
 * Tests for MRZ reading, template-based field reading and face extraction on sample images in the
 * data folder next to the test binaries. xUnit builds a new class instance for each test, so the
 * constructor reloads the detector, MRZ and Latin OCR models on the CPU and the card template
 * every time. That keeps the test that unloads models from affecting the others. AlignedCard
 * detects the UtopiaPassport document in card.png and returns it aligned, which is the input the
 * DocumentReader calls take.
 */
using galnerix.Document;
using Xunit;

namespace galnerix.Document.Tests;

public class ReaderTests
{
    /// <summary>
    /// This is the same TD3 specimen as in the MRZ helper tests, with its lines joined by a bare
    /// newline as ReadMrz is expected to return them.
    /// </summary>
    const string Mrz = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\nL898902C36UTO7408122F1204159ZE184226B<<<<<10";
    static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

    public ReaderTests()
    {
        foreach (var model in new[] { DocumentModel.DocumentDetector2A, DocumentModel.MrzReader2A, DocumentModel.OcrLatin2A })
            DocumentLibrary.LoadModel(Path.Combine(AppContext.BaseDirectory, "models", model + ".model"), model, ProcessingUnit.Cpu);
        DocumentLibrary.LoadDocumentTemplate(Path.Combine(Data, "card.template"));
    }

    /// <summary>
    /// The source image and the detection are disposed on return, while the aligned image outlives
    /// them and is disposed by the caller.
    /// </summary>
    static DocumentImage AlignedCard()
    {
        using var image = DocumentImage.FromFile(Path.Combine(Data, "card.png"), PixelFormat.Undefined);
        using var detector = new DocumentDetector();
        using var found = detector.DetectDocumentByName(image, "UtopiaPassport", new Rectangle());
        return detector.AlignDocument(image, found);
    }

    static int ErrorOf(Action action) => Assert.Throws<DocumentException>(action).ErrorCode;

    [Fact]
    public void ReadsTheCardsMrz()
    {
        using var image = DocumentImage.FromFile(Path.Combine(Data, "card.png"), PixelFormat.Rgb24Bits);
        using var reader = new MrzReader();
        using var result = reader.ReadMrz(image);
        Assert.Equal(Mrz, result.Mrz);
        Assert.Equal(MrzType.Td3, result.MrzType);
        Assert.True(MrzHelper.Check(result.Mrz, result.MrzType));
        Assert.InRange(result.Confidence, 50f, 100f);
        using var bounds = result.Bounds;
        Assert.Equal(4, bounds.Count);
        // Each corner must fall inside the band of card.png where the MRZ lies, x 55 to 780 and y
        // 435 to 530.
        foreach (Point corner in bounds)
            Assert.True(corner.X >= 55 && corner.X <= 780 && corner.Y >= 435 && corner.Y <= 530, $"{corner.X},{corner.Y}");
        // Corner 2 must lie more than 600 pixels to the right of corner 0, so the box spans most
        // of the MRZ width rather than a fragment.
        Assert.True(bounds[2].X - bounds[0].X > 600);
    }

    [Fact]
    public void ReadsTheMrzOfATurnedCard()
    {
        // An ID card turned clockwise by 3 degrees: read level, bounded in the photo's own pixels.
        using var image = DocumentImage.FromFile(Path.Combine(Data, "turned-id.png"), PixelFormat.Rgb24Bits);
        using var reader = new MrzReader();
        using var result = reader.ReadMrz(image);
        Assert.Equal(MrzType.Td1, result.MrzType);
        Assert.Equal("I<UTOD231458907<<<<<<<<<<<<<<<\n7408122F1204159UTO<<<<<<<<<<<6\nERIKSSON<<ANNA<MARIA<<<<<<<<<<", result.Mrz);
        Assert.True(MrzHelper.Check(result.Mrz, result.MrzType));
        using var bounds = result.Bounds;
        // Bounds stay in the photo's own pixels, so the 3 degree turn shows as a drop from corner
        // 0 to corner 1 and a lean between corners 0 and 3. At sin 3° ≈ 0.052, a 20 pixel drop
        // means an edge about 380 pixels long.
        Assert.InRange(bounds[1].Y - bounds[0].Y, 15, 30);
        Assert.InRange(bounds[0].X - bounds[3].X, 2, 10);
    }

    [Fact]
    public void ReadsTheFieldsOfTheAlignedCard()
    {
        using var card = AlignedCard();
        using var reader = new DocumentReader();
        using var fields = reader.ReadDocument(card, "UtopiaPassport");
        var read = fields.Cast<TextField>().Select(field => (field.Name, field.Value)).ToArray();
        // Fields come in template order, and the date of birth is read as printed on the card, not
        // as the MRZ's 740812.
        Assert.Equal(new[] { ("Surname", "ERIKSSON"), ("GivenNames", "ANNA MARIA"), ("DocumentNumber", "L898902C3"), ("DateOfBirth", "12 08 1974") }, read);
        using var number = reader.ReadField(card, "UtopiaPassport", "DocumentNumber");
        Assert.Equal("L898902C3", number.Value);
        Assert.InRange(number.Confidence, 50f, 100f);
        // The expected corner is the given fraction of the aligned card's size, rounded: a 1000 by
        // 700 card gives (315, 304), since 0.4346 × 700 = 304.22.
        Assert.Equal(new Point((int)Math.Round(0.315 * card.Width), (int)Math.Round(0.4346 * card.Height)), number.Bounds.TopLeft);
    }

    [Fact]
    public void ExtractsTheFacePhoto()
    {
        using var card = AlignedCard();
        using var reader = new DocumentReader();
        using var face = reader.ExtractFace(card, "UtopiaPassport");
        // The face must be about 200 by 250 pixels, with two pixels of slack each way.
        Assert.InRange(face.Width, 198, 202);
        Assert.InRange(face.Height, 248, 252);
        var data = face.Data;
        // Data is indexed as packed 3-byte pixels with no row padding: at width 200, pixel (100,
        // 100) starts at byte (100 × 200 + 100) × 3 = 60300.
        byte[] Pixel(int x, int y) => data.Skip((y * face.Width + x) * 3).Take(3).ToArray();
        Assert.Equal(new byte[] { 0xe0, 0xc8, 0xa8 }, Pixel(100, 100));
        Assert.Equal(new byte[] { 0x8a, 0xa9, 0xc8 }, Pixel(10, 10));
    }

    [Fact]
    public void ReadingErrorsCarryTheirCodes()
    {
        using var card = AlignedCard();
        using var reader = new DocumentReader();
        // A field the template lacks and a template that was never loaded give distinct codes.
        Assert.Equal((int)DocumentError.UnknownAnnotation, ErrorOf(() => reader.ReadField(card, "UtopiaPassport", "Height")));
        Assert.Equal((int)DocumentError.UnloadedDocumentTemplate, ErrorOf(() => reader.ReadDocument(card, "NeverLoaded")));
        using var mrzReader = new MrzReader();
        // The setter itself rejects 3, while 2 is accepted later in this class.
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => mrzReader.BinarizationMethod = 3));
        // The models are unloaded after the other checks so that those checks run with models
        // loaded; the next test's constructor loads them again.
        DocumentLibrary.UnloadModel(DocumentModel.OcrLatin2A, ProcessingUnit.Cpu);
        DocumentLibrary.UnloadModel(DocumentModel.MrzReader2A, ProcessingUnit.Cpu);
        // Both readers fail with UnloadedModel once their models are gone, even though they were
        // built while the models were loaded.
        Assert.Equal((int)DocumentError.UnloadedModel, ErrorOf(() => reader.ReadDocument(card, "UtopiaPassport")));
        Assert.Equal((int)DocumentError.UnloadedModel, ErrorOf(() => mrzReader.ReadMrz(card)));
    }

    [Fact]
    public void AnImageWithoutMrzGivesAnEmptyResult()
    {
        using var card = AlignedCard();
        using var top = card.Crop(0, 0, card.Width, 300);
        using var reader = new MrzReader { BinarizationMethod = 2 };
        using var result = reader.ReadMrz(top);
        // ReadMrz returns an empty result instead of throwing: no text, type None, zero confidence
        // and no corners.
        Assert.Equal(("", MrzType.None, 0f, 0), (result.Mrz, result.MrzType, result.Confidence, result.Bounds.Count));
    }
}
