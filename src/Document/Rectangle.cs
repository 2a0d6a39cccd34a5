using System;

namespace galnerix.Document;

/// <summary>
///   Structure representing a rectangle.
/// </summary>
[Serializable]
public struct Rectangle : IEquatable<Rectangle>
{
    /// <summary>
    ///   Point of the bottom-left corner of the rectangle
    /// </summary>
    public Point BottomLeft;

    /// <summary>
    ///   Point of the bottom-right corner of the rectangle
    /// </summary>
    public Point BottomRight;

    /// <summary>
    ///   Point of the top-left corner of the rectangle
    /// </summary>
    public Point TopLeft;

    /// <summary>
    ///   Point of the top-right corner of the rectangle
    /// </summary>
    public Point TopRight;

    /// <summary>
    ///   Public constructor
    /// </summary>
    /// <param name="bottomLeft">Point of the bottom-left corner of the rectangle</param>
    /// <param name="bottomRight">Point of the bottom-right corner of the rectangle</param>
    /// <param name="topLeft">Point of the top-left corner of the rectangle</param>
    /// <param name="topRight">Point of the top-right corner of the rectangle</param>
    public Rectangle(Point bottomLeft, Point bottomRight, Point topLeft, Point topRight)
    {
        // The arguments run bottom-left, bottom-right, top-left, top-right, which is not clockwise
        // order, so callers must not pass corners in the order they go around the page.
        BottomLeft = bottomLeft;
        BottomRight = bottomRight;
        TopLeft = topLeft;
        TopRight = topRight;
    }

    /// <summary>
    ///   Copy constructor
    /// </summary>
    /// <param name="rectangle"> Source rectangle</param>
    public Rectangle(Rectangle rectangle)
    {
        // This copies field by field and gives the same result as plain struct assignment.
        BottomLeft = rectangle.BottomLeft;
        BottomRight = rectangle.BottomRight;
        TopLeft = rectangle.TopLeft;
        TopRight = rectangle.TopRight;
    }

    /// <summary>
    ///   Checks if the rectangle is equal to another rectangle
    /// </summary>
    /// <param name="rectangle">Rectangle to compare</param>
    /// <returns>True if the rectangles are equal</returns>
    public bool Equals(Rectangle rectangle)
    {
        // Each corner is compared only with the same corner of the other rectangle. The same four
        // points stored under different corners are therefore not equal, for example a rectangle
        // and its copy rotated by a half turn.
        return BottomLeft.Equals(rectangle.BottomLeft) &&
               BottomRight.Equals(rectangle.BottomRight) &&
               TopLeft.Equals(rectangle.TopLeft) &&
               TopRight.Equals(rectangle.TopRight);
    }
}
