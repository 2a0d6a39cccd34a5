/*
 * Tests hologram authentication over a short run of frames. Before each test a template with three
 * hologram zones is loaded. Synthetic 20-row grey frames are then appended until the temporal
 * window is full, and the per-zone scores, bounds and error codes are checked. The left 20 columns
 * change from frame to frame while the rest stay fixed, so the Shiny zone should vary and the Ink
 * zone should not.
 */
using galnerix.Document;
using Xunit;

namespace galnerix.Document.Tests;

public class AuthenticatorTests
{
    /// <summary>
    /// Zone coordinates are fractions of the frame. Shiny spans x 0 to 0.5 of the 40 columns, Ink
    /// spans x 0.5 to 1, and Edge uses Ink's columns but only y from 0.98.
    /// </summary>
    public AuthenticatorTests() =>
        DocumentLibrary.LoadDocumentTemplateBuffer(System.Text.Encoding.UTF8.GetBytes(
            "name=HologramCard\nhologram=Shiny 0 0 0.5 1\nhologram=Ink 0.5 0 1 1\nhologram=Edge 0.5 0.98 1 1\n"));

    // A 40x20 grey frame: the left half's pattern moves with `frame`, the right half's stays.
    static DocumentImage Frame(int frame, int width = 40)
    {
        var pixels = new byte[width * 20];
        for (int y = 0; y < 20; y++)
            for (int x = 0; x < width; x++)
                pixels[y * width + x] = (byte)(x < 20 ? (x + 2 * y + 3 * frame) % 7 * 35 : (x * 10 + y) % 200);
        return DocumentImage.FromRawBuffer(pixels, width, 20, width, PixelFormat.Grayscale8Bits, PixelFormat.Grayscale8Bits);
    }

    [Fact]
    public void TheChangingZoneScoresAsAHologram()
    {
        using var authenticator = new DocumentAuthenticator { DocumentName = "HologramCard", TemporalWindowSize = 3 };
        Assert.Equal(("HologramCard", 3), (authenticator.DocumentName, authenticator.TemporalWindowSize));
        for (int frame = 0; frame < 4; frame++)
        {
            // IsFull turns true only once the window of 3 holds 3 frames, so the fourth append
            // goes into an already full window.
            Assert.Equal(frame >= 3, authenticator.IsFull());
            using var image = Frame(frame);
            authenticator.AppendFrame(image);
        }
        Assert.True(authenticator.IsFull());
        using var results = authenticator.AuthenticateHolograms();
        using var shiny = results[0];
        using var ink = results[1];
        Assert.Equal(("Shiny", "Ink"), (shiny.HologramName, ink.HologramName));
        Assert.True(shiny.VariationScore > 0.2f, shiny.VariationScore.ToString());
        Assert.Equal(0f, ink.VariationScore);
        Assert.True(shiny.CorrelationScore < 0.5f, shiny.CorrelationScore.ToString());
        // Ink's frames are identical, so its correlation is 1 to four decimal places and its
        // variation is 0.
        Assert.Equal(1f, ink.CorrelationScore, 4);
        // Bounds are inclusive pixels. Half of 40 columns ends at column 19, and the full 20 rows
        // end at row 19.
        Assert.Equal((new Point(0, 0), new Point(19, 19)), (shiny.Bounds.TopLeft, shiny.Bounds.BottomRight));
        Assert.Equal((new Point(20, 0), new Point(39, 19)), (ink.Bounds.TopLeft, ink.Bounds.BottomRight));
        // A zone starting within half a pixel of the bottom keeps to the frame's last row.
        using var edge = results[2];
        // 0.98 × 20 = 19.6, and the zone is held to row 19, so Edge is one row tall and cannot
        // vary.
        Assert.Equal((new Point(20, 19), new Point(39, 19), 0f), (edge.Bounds.TopLeft, edge.Bounds.BottomRight, edge.VariationScore));
    }

    [Fact]
    public void AuthenticationErrorsCarryTheirCodes()
    {
        int ErrorOf(Action action) => Assert.Throws<DocumentException>(action).ErrorCode;
        using var authenticator = new DocumentAuthenticator();
        Assert.Equal(("", 5), (authenticator.DocumentName, authenticator.TemporalWindowSize));
        // A window of 1 is refused with InvalidParameter, while 2 is accepted.
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => authenticator.TemporalWindowSize = 1));
        authenticator.TemporalWindowSize = 2;
        using var first = Frame(0);
        authenticator.AppendFrame(first);
        // One frame is too few for a window of 2.
        Assert.Equal((int)DocumentError.InsufficientFrameNumber, ErrorOf(() => authenticator.AuthenticateHolograms()));
        using var wider = Frame(1, 41);
        // The wider frame is refused without being added, because the next append of the first
        // frame brings the count to two.
        Assert.Equal((int)ImageError.ImageSizeMismatch, ErrorOf(() => authenticator.AppendFrame(wider)));
        authenticator.AppendFrame(first);
        // With two frames the next check is the template, and the default empty DocumentName
        // matches no loaded template.
        Assert.Equal((int)DocumentError.UnloadedDocumentTemplate, ErrorOf(() => authenticator.AuthenticateHolograms()));
        authenticator.DocumentName = "HologramCard";
        // After two appends into a window of 2, setting DocumentName leaves IsFull false, so
        // changing the name drops the collected frames.
        Assert.False(authenticator.IsFull());
    }
}
