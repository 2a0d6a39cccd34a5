using System;

namespace galnerix.Document;

/// <summary>
///   Structure representing document orientation.
/// </summary>
[Serializable]
public struct DocumentOrientation : IEquatable<DocumentOrientation>
{
    /// <summary>
    ///   Rotation around the transversal axis, in degree
    /// </summary>
    public float Pitch;

    /// <summary>
    ///   Rotation around the longitudinal axis, in degree
    /// </summary>
    public float Roll;

    /// <summary>
    ///   Rotation around the vertical axis, in degree
    /// </summary>
    public float Yaw;

    /// <summary>
    ///   Public constructor
    /// </summary>
    /// <param name="pitch">Rotation around the transversal axis, in degree</param>
    /// <param name="roll">Rotation around the longitudinal axis, in degree</param>
    /// <param name="yaw">Rotation around the vertical axis, in degree</param>
    public DocumentOrientation(float pitch, float roll, float yaw)
    {
        // The arguments run pitch, roll, yaw, which differs from the order the fields are declared
        // in.
        Pitch = pitch;
        Roll = roll;
        Yaw = yaw;
    }

    /// <summary>
    ///   Copy constructor
    /// </summary>
    /// <param name="documentOrientation">Source document orientation</param>
    public DocumentOrientation(DocumentOrientation documentOrientation)
    {
        // The copy takes all three angles unchanged, so it is equal to its source unless an angle
        // is NaN.
        Pitch = documentOrientation.Pitch;
        Roll = documentOrientation.Roll;
        Yaw = documentOrientation.Yaw;
    }

    /// <summary>
    ///   Checks if the document orientation is equal to another document orientation
    /// </summary>
    /// <param name="documentOrientation">Document orientation to compare</param>
    /// <returns>True if the document orientations are equal</returns>
    public bool Equals(DocumentOrientation documentOrientation)
    {
        // The floats are compared exactly, with no tolerance, so angles that differ only by
        // rounding count as different. A NaN angle never equals anything, so an orientation
        // holding NaN is not even equal to itself.
        return Pitch == documentOrientation.Pitch &&
               Roll == documentOrientation.Roll &&
               Yaw == documentOrientation.Yaw;
    }
}
