using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix
{
	namespace Document
	{
		/// <summary>
		/// Represents a list of strings
		/// </summary>
		public class StringList : System.IDisposable , System.Collections.IEnumerable , System.ComponentModel.IListSource
		{
			/// <summary>
			/// Each wrapper below treats a return of 0 as success and turns any other code into a
			/// DocumentException. The string getter also treats -1 as a request to retry with a
			/// larger buffer.
			/// </summary>
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Initialize" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Initialize(
				[Out]
				out System.IntPtr phStringList) ;
			
			/// <summary>
			/// The handle is passed as out, so whatever the native release writes back replaces the
			/// field.
			/// </summary>
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Dispose" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Dispose(
				[Out]
				out System.IntPtr phStringList) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_CopyTo" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_CopyTo(
				System.IntPtr hStringListSrc , 
				System.IntPtr hStringListDst) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Clear" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Clear(
				System.IntPtr hstringList) ;
			
			/// <summary>
			/// Strings cross as raw UTF-8 byte arrays rather than marshaled strings, and callers
			/// append the terminating zero themselves.
			/// </summary>
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Add" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Add(
				System.IntPtr hstringList,
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
				byte[] item) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Get" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Get(
				System.IntPtr hstringList,
				int index,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)]
				byte[] item,
				ref int itemSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Set" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Set(
				System.IntPtr hstringList,
				int index,
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
				byte[] item) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_GetCount" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_GetCount(
				System.IntPtr hstringList,
				[Out]
				out int count) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_RemoveAt" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_RemoveAt(
				System.IntPtr hstringList,
				int index) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentStringList_Resize" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentStringList_Resize(
				System.IntPtr hstringList,
				int newSize) ;
			

			/// <summary>
			/// Runs once, before the first instance or static member of this type is used, so
			/// DocumentAssembly.Initialize precedes every native call made here.
			/// </summary>
			static StringList()
			{
				DocumentAssembly.Initialize(null) ;
			}
			
			/// <included/>
			protected System.IntPtr handle = System.IntPtr.Zero ;
			
			/// <included/>
			protected bool disposable = true ;
			
			/// <summary>
			/// Initializes an empty list.
			/// </summary>
			public StringList()
			{
				var result = StringList.id3DocumentStringList_Initialize (out handle) ;
				if (result != 0) throw new DocumentException(result) ;
			}

			/// <summary>
			/// Initializes a new instance of the StringList class that wraps around an handle.
			/// </summary>
			public StringList(System.IntPtr handle)
			{
				this.handle = handle ;
				// A non-zero handle belongs to whoever supplied it, and this instance never
				// releases it. Only a zero handle marks the instance as disposable.
				disposable = (handle == System.IntPtr.Zero) ;
			}
			

			/// <summary>
			/// Releases the unmanaged component.
			/// </summary>
			public void Dispose()
			{
				if (disposable)
				{
					// Released only for lists this instance owns. The finalizer is then skipped,
					// so the collector does not repeat the native release.
					StringList.id3DocumentStringList_Dispose (out handle) ;
					System.GC.SuppressFinalize(this) ;
				}
			}
					
	        /// <included/>
            ~StringList()
            {
                // Covers owned lists that were never disposed explicitly. For wrapped handles this
                // call does nothing.
                Dispose() ;
            }
            
            /// <summary>
			/// Creates a deep copy of this instance.
			/// </summary>
			public object Clone()
			{
				// The copy is a separate native list owned by the returned instance.
				var result = new StringList() ;
				
				var error = StringList.id3DocumentStringList_CopyTo (handle , result.Handle) ;
				if (error != 0) throw new DocumentException(error) ;

            	return result ;
            }
            

			/// <included/>
			public System.IntPtr Handle
			{
				get
				{
					return handle ;
				}
			}

			/// <included/>
			public string this[int i]
			{
				get
				{
					return Get(i) ;
				}

				set
				{
					Set(i , value) ;
				}
			}

			/// <included/>
			public int Count
			{
				get
				{
					// Not cached: every read is a native call, so the value reflects changes made
					// through any wrapper of the same handle.
					return GetCount() ;
				}
			}
			    
			/// <summary>
			/// Clear this string list from all its content.
			/// Lets this string list with a null count ((( \ref GetCount) == 0)).
			/// </summary>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public void Clear()
			{
				var result = StringList.id3DocumentStringList_Clear (handle) ;
				if (result != 0) throw new DocumentException(result) ;
			}
			    
			/// <summary>
			/// Appends an item to the current string list.
			/// </summary>
			/// <param name="item">UTF-8 buffer (zero terminated) to append to this list.</param>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public void Add(string item)
			{
				// The terminating zero is appended before encoding, so "ABC" becomes 4 bytes and
				// "é" becomes 3 (two for the character, one for the zero). A null item is passed
				// on as a null pointer.
				var byteArrayForitem = item == null ? null : System.Text.Encoding.UTF8.GetBytes(item + "\0") ;
				
				var result = StringList.id3DocumentStringList_Add (handle , byteArrayForitem) ;
				if (result != 0) throw new DocumentException(result) ;
			}
			    
			/// <summary>
			/// Gets an item of a string list .
			/// </summary>
			/// <param name="index">Zero-based index of the item to get.</param>
			/// <remarks>
			/// <para>This method makes the following pre-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired item.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public string Get(int index)
			{
				byte[] byteArrayForitem = null ;
				
				// The first call passes no buffer and asks only for the size. -1 is the one code
				// read as "buffer too small", and itemSize then holds the bytes needed.
				var itemSize = -1 ;
				var error = StringList.id3DocumentStringList_Get (handle , index , byteArrayForitem , ref itemSize) ;

				if (error == -1)
				{
					// Example: if the first call reports itemSize 6, a 6-byte array is allocated
					// and the second call fills it.
					byteArrayForitem = new byte[itemSize] ;
					error = StringList.id3DocumentStringList_Get (handle , index , byteArrayForitem , ref itemSize) ;
				}
				// Any other nonzero code, including one from the retry, ends here.
				if (error != 0) throw new DocumentException(error) ;
					
				// Decodes exactly the size reported by the last call, not the array length.
				return System.Text.Encoding.UTF8.GetString(byteArrayForitem , 0 , itemSize) ;
			}
			    
			/// <summary>
			/// Sets an item of a string list.
			/// </summary>
			/// <param name="index">Zero-based index of the item to set.</param>
			/// <param name="item">The item to set.</param>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public void Set(int index , string item)
			{
				var byteArrayForitem = item == null ? null : System.Text.Encoding.UTF8.GetBytes(item + "\0") ;

				var result = StringList.id3DocumentStringList_Set (handle , index , byteArrayForitem) ;
				if (result != 0) throw new DocumentException(result) ;
			}
			    
			/// <summary>
			/// Gets the count of items in a string list.
			/// </summary>
			/// <remarks>
			/// <para>A count of zero indicates that the string list is empty.</para>
			/// </remarks>
			/// <return type="int">The desired count of items.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public int GetCount()
			{
				int result = 0 ;
				int count = 0 ;
				result = StringList.id3DocumentStringList_GetCount (handle , out count) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return count ;
			}
			    
			/// <summary>
			/// Remove the item at the given zero-based index from this string list.
			/// Updates the count (\ref GetCount).
			/// </summary>
			/// <param name="index">Index of the item to remove.</param>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public void RemoveAt(int index)
			{
				var result = StringList.id3DocumentStringList_RemoveAt (handle , index) ;
				if (result != 0) throw new DocumentException(result) ;
			}
			    
			/// <summary>
			/// Resize this string list: if \e newSize is less than the current count, then items at end are discarded.
			/// Else, the string list is expanded and blank items are added at end.
			/// Lets this string list with a valid count (\ref GetCount() == \e newSize).
			/// </summary>
			/// <param name="newSize">New count of items.</param>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			public void Resize(int newSize)
			{
				var result = StringList.id3DocumentStringList_Resize (handle , newSize) ;
				if (result != 0) throw new DocumentException(result) ;
			}
			

			/// <included/>
			public System.Collections.IEnumerator GetEnumerator()
			{
				return new StringListEnumerator(this);
			}
			
			/// <included/>
			bool IListSource.ContainsListCollection
			{
				// The list itself is the data to bind, not a collection of lists.
				get { return false ; }
			}
			

			/// <included/>
			System.Collections.IList IListSource.GetList()
			{
				// This is a snapshot, so edits made to the returned BindingList are not written
				// back to the native list.
				BindingList<string> strings = new BindingList<string>();
				// Count is read once, so items added natively during the loop are not included.
				for (int i = 0, count = GetCount() ; i < count ; ++i)
				{
					strings.Add(Get(i));
				}
				
				return strings;
			}
		}
}
}
