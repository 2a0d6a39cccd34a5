namespace galnerix.Document;

/// <summary>
///   Enumeration of ID document provider formats
/// </summary>
public enum DocumentFormat
{
    /// <summary>
    ///   Unknown provider, most of the time for custom document template.
    /// </summary>
    Unknown,

    /// <summary>
    ///   International standard A4 paper.
    /// </summary>
    A4,

    /// <summary>
    ///   ID-1 smart card or plastic debit/credit card.
    /// </summary>
    Id1,

    /// <summary>
    ///   ID-2 identity card, passport card or visa card.
    /// </summary>
    Id2,

    /// <summary>
    ///   ID-3 identity card, passport card or visa card.
    /// </summary>
    Galnerix
}
