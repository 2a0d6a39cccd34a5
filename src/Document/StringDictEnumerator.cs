/*
 * Enumerates a StringDict's values in key order. The constructor copies every key from the Keys
 * list into a managed list, and Current looks up the value for the key at the present position.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace galnerix.Document
{
    internal class StringDictEnumerator: IEnumerator
    {
        private StringDict list_;
        private List<string> keys_;
        private int position_ = -1;
        private int count_;

        public StringDictEnumerator( StringDict list )
        {
            list_ = list;
            count_ = list_.GetCount( );
            keys_ = new List<string>( );
            // The temporary key list is disposed once copied. Keys are read by index up to the
            // count taken just before.
            using ( StringList keys = list_.Keys )
                for ( int i = 0; i < count_; i++ )
                    keys_.Add( keys.Get( i ) );
        }

        public Object Current
        {
            get
            {
                // Each value is looked up again on every read, so a value replaced after
                // construction shows its new text.
                return list_.Get( keys_[ position_ ] );
            }
        }

        public bool MoveNext( )
        {
            position_++;
            return ( position_ < count_ );
        }

        public void Reset( )
        { position_ = -1; }
    }
}
