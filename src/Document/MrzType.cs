namespace galnerix.Document;

/// <summary>
///   Enumeration of MRZ types.
/// </summary>
public enum MrzType
{
    /// <summary>
    ///   No specific MRZ type
    /// </summary>
    None,

    /// <summary>
    ///   MRZ type 1, as defined in ICAO 9303 for passport or identity card, 90 characters and three rows.
    /// </summary>
    Td1,

    /// <summary>
    ///   MRZ type 2, as defined in ICAO 9303 for passport or identity card, 72 characters and two rows.
    /// </summary>
    Td2,

    /// <summary>
    ///   MRZ type 3, as defined in ICAO 9303 for passport or identity card, 88 characters and two rows.
    /// </summary>
    Td3,

    /// <summary>
    ///   Special MRZ used in driving licenses.
    /// </summary>
    DrivingLicense,

    /// <summary>
    ///   MRV type A, visa, 88 characters and two rows.
    /// </summary>
    MrvA,

    /// <summary>
    ///   MRV type B, visa, 72 characters and two rows.
    /// </summary>
    MrvB,

    /// <summary>
    ///   Other MRZ type, often used for unsupported types of identity document.
    /// </summary>
    Other = 100,

    /// <summary>
    ///   Special MRZ used in French ID cards and ICAO 9303 for driving licenses, MRZ type ID-1, 90 characters and three
    ///   rows.
    /// </summary>
    FrenchId
}
