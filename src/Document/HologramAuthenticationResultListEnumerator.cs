/*
 * Walks a HologramAuthenticationResultList by index for foreach. MoveNext advances from -1 and
 * stops at the count taken at construction, and Current asks the list for the item at the present
 * position.
 */
using System;
using System.Collections;

namespace galnerix.Document
{
    internal class HologramAuthenticationResultListEnumerator: IEnumerator
    {
        private HologramAuthenticationResultList list_;
        private int position_ = -1;
        private int count_;

        public HologramAuthenticationResultListEnumerator( HologramAuthenticationResultList list )
        {
            list_ = list;
            // Count is captured once; results added after construction are never visited.
            count_ = list_.GetCount( );
        }

        public Object Current
        {
            get
            {
                return list_.Get( position_ );
            }
        }

        public bool MoveNext( )
        {
            position_++;
            return ( position_ < count_ );
        }

        /// <summary>
        /// Reset only rewinds the index; the count is not read again.
        /// </summary>
        public void Reset( )
        { position_ = -1; }
    }
}
