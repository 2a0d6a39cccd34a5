namespace galnerix.Document;

/// <summary>
///   Hardware identification API types.
/// </summary>
public enum LicenseHardwareCodeType
{
    /// <summary>
    ///   Identification of Windows devices.
    /// </summary>
    WindowsOs = 1,

    /// <summary>
    ///   Identification of Linux devices;
    /// </summary>
    LinuxOs = 3,

    /// <summary>
    ///   Identification of Android devices;
    /// </summary>
    Android = 5,

    /// <summary>
    ///   Identification of Android packages;
    /// </summary>
    AndroidPackageName = 6,

    /// <summary>
    ///   Identification of iOS devices;
    /// </summary>
    Ios = 7,

    /// <summary>
    ///   Identification of MacOs devices;
    /// </summary>
    MacOs = 8,

    /// <summary>
    ///   Identification of NVIDIA Jetson Nano devices;
    /// </summary>
    JetsonNano = 9,

    /// <summary>
    ///   Identification of iOS packages;
    /// </summary>
    IosBundleId = 10,

    /// <summary>
    ///   USB hardware lock (Windows only);
    /// </summary>
    WindowsUsb = 11,

    /// <summary>
    ///   SmartCard hardware lock (ALL Windows and Linux devices).
    /// </summary>
    SmartCard = 12
}
