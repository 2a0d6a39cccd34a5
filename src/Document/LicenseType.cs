namespace galnerix.Document;

/// <summary>
///   Product license types;
/// </summary>
public enum LicenseType
{
    /// <summary>
    ///   Ordinary license sold separately.
    /// </summary>
    Classic = 1,

    /// <summary>
    ///   Trial license sold separately.
    /// </summary>
    Trial = 2,

    /// <summary>
    ///   A public software (only relevant with user approved App).
    /// </summary>
    Online = 3
}
