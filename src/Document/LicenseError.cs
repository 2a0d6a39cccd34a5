namespace galnerix.Document;

/// <summary>
///   Enumeration of LibLicense errors.
/// </summary>
public enum LicenseError
{
    /// <summary>
    ///   Successful operation, no error.
    /// </summary>
    Success = 0,

    /// <summary>
    ///   Insufficient buffer.
    /// </summary>
    InsufficientBuffer = -1,

    /// <summary>
    ///   Resource does not exist in DLL.
    /// </summary>
    ObjectDoesNotExist = -2,

    /// <summary>
    ///   Base error for license error.
    /// </summary>
    Base = -100,

    /// <summary>
    ///   Minimum value for license error.
    /// </summary>
    Minimum = -999,

    /// <summary>
    ///   Null object in parameter.
    /// </summary>
    InvalidHandle = -101,

    /// <summary>
    ///   Invalid (const char*) parameter.
    /// </summary>
    InvalidParameter = -102,

    /// <summary>
    ///   License not found on hard disk.
    /// </summary>
    LicenseNotFound = -103,

    /// <summary>
    ///   License is malformed/corrupted.
    /// </summary>
    InvalidLicense = -104,

    /// <summary>
    ///   License has expired.
    /// </summary>
    ExpiredLicense = -105,

    /// <summary>
    ///   License is not valid for this hardware, often binded to CPU (MAC addresses) and/or GPU ID.
    /// </summary>
    InvalidHardwareId = -106,

    /// <summary>
    ///   License count limit was reached.
    /// </summary>
    AlreadyFulfilled = -107,

    /// <summary>
    ///   LibLicense module is missing some requirements.
    /// </summary>
    ModuleError = -108,

    /// <summary>
    ///   Couldn’t write license file on hard disk.
    /// </summary>
    WriteError = -109,

    /// <summary>
    ///   The license has run out of credit and requires refilling (only relevant with user approved App).
    /// </summary>
    InsufficientLicenseCredits = -110,

    /// <summary>
    ///   The provided serial code is invalid (only relevant with user approved App).
    /// </summary>
    InvalidSerial = -111,

    /// <summary>
    ///   The provided user credentials is invalid (only relevant with user approved App).
    /// </summary>
    InvalidCredentials = -112,

    /// <summary>
    ///   The license has been revoked (only relevant with user approved App).
    /// </summary>
    RevokedLicense = -113,

    /// <summary>
    ///   The license is blocked (only relevant with user approved App).
    /// </summary>
    BlockedLicense = -114,

    /// <summary>
    ///   The license’s issuing server could not be reached (only relevant with user approved App).
    /// </summary>
    UnreachableServer = -115,

    /// <summary>
    ///   Another license issue has occurred (only relevant with user approved App).
    /// </summary>
    LicenseOtherError = -116,

    /// <summary>
    ///   A license-related file could not be read/written (only relevant with user approved App).
    /// </summary>
    MissingFile = -117,

    /// <summary>
    ///   The device used is incompatible with the API.
    /// </summary>
    DeviceNotCompatible = -118
}
