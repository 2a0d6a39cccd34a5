namespace galnerix.Document;

/// <summary>
///   Enumeration of category, used by <c>Document</c> and <c>DocumentSetting</c>
/// </summary>
public enum DocumentCategory
{
    /// <summary>
    ///   Unknown category.
    /// </summary>
    Unknown,

    /// <summary>
    ///   Category A.
    /// </summary>
    A,

    /// <summary>
    ///   Category B.
    /// </summary>
    B,

    /// <summary>
    ///   Category C.
    /// </summary>
    C,

    /// <summary>
    ///   Category D.
    /// </summary>
    D,

    /// <summary>
    ///   Category E.
    /// </summary>
    E,

    /// <summary>
    ///   Category F.
    /// </summary>
    F,

    /// <summary>
    ///   Category G.
    /// </summary>
    G,

    /// <summary>
    ///   Category H.
    /// </summary>
    H,

    /// <summary>
    ///   Category I.
    /// </summary>
    I,

    /// <summary>
    ///   Category J.
    /// </summary>
    J,

    /// <summary>
    ///   Category K.
    /// </summary>
    K,

    /// <summary>
    ///   Category L.
    /// </summary>
    L,

    /// <summary>
    ///   Category M.
    /// </summary>
    M,

    /// <summary>
    ///   Category P.
    /// </summary>
    P,

    /// <summary>
    ///   Category S.
    /// </summary>
    S,

    /// <summary>
    ///   Category T.
    /// </summary>
    T,

    /// <summary>
    ///   Category V.
    /// </summary>
    V,

    /// <summary>
    ///   Category W.
    /// </summary>
    W,

    /// <summary>
    ///   Category X.
    /// </summary>
    X
}
