using System;

namespace galnerix.Document;

/// <summary>
///   Structure representing the LibGalnerix version
/// </summary>
[Serializable]
public struct LibVersion : IEquatable<LibVersion>
{
    /// <summary>
    ///   Major version number
    /// </summary>
    public int Major;

    /// <summary>
    ///   Minor version number
    /// </summary>
    public int Minor;

    /// <summary>
    ///   Build version number
    /// </summary>
    public int Build;

    /// <summary>
    ///   Public constructor
    /// </summary>
    /// <param name="major">Major version number</param>
    /// <param name="minor">Minor version number</param>
    /// <param name="build">Build version number</param>
    public LibVersion(int major, int minor, int build)
    {
        // The arguments are taken in the order major, minor, build, and no range check is made, so
        // negative numbers are stored as given.
        Major = major;
        Minor = minor;
        Build = build;
    }

    /// <summary>
    ///   Copy constructor
    /// </summary>
    /// <param name="libVersion">LibGalnerix version number to copy</param>
    public LibVersion(LibVersion libVersion)
    {
        Major = libVersion.Major;
        Minor = libVersion.Minor;
        Build = libVersion.Build;
    }

    /// <summary>
    ///   Checks if this LibVersion is equal to another LibVersion
    /// </summary>
    /// <param name="libVersion">LibGalnerix version number to compare</param>
    /// <returns>True if the versions are equal</returns>
    public bool Equals(LibVersion libVersion)
    {
        // All three numbers must match. For example, 1.2.3 and 1.2.4 are unequal, and nothing here
        // says which one is newer.
        return Major == libVersion.Major &&
               Minor == libVersion.Minor &&
               Build == libVersion.Build;
    }
}
