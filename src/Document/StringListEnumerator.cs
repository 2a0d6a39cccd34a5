using System.Collections;

namespace galnerix.Document;

/// <summary>
///   Internal implementation of an enumerator for string list.
/// </summary>
internal class StringListEnumerator : IEnumerator
{
    private StringList list_;

    private int count_;

    /// <summary>
    /// Starts before the first item, so the first MoveNext call moves to index 0.
    /// </summary>
    private int position_ = -1;

    /// <summary>
    ///   Public constructor
    /// </summary>
    public StringListEnumerator(StringList list)
    {
        this.list_ = list;
        // The count is read once here, so strings added to or removed from the list afterwards are
        // not seen by this enumerator.
        count_ = list_.GetCount();
    }

    /// <summary>
    ///   Gets the current string in the string list
    /// </summary>
    public object Current => list_.Get(position_);

    /// <summary>
    ///   Moves the enumerator to the next index
    /// </summary>
    /// <returns>True if the index is still valid; otherwise, false</returns>
    public bool MoveNext()
    {
        this.position_++;
        // With a count of 0 the first call returns false, so Current is never read on an empty
        // list.
        return this.position_ < count_;
    }

    /// <summary>
    ///   Resets the position of the enumerator
    /// </summary>
    public void Reset()
    {
        position_ = -1;
    }
}
