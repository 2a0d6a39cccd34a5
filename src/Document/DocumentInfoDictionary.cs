using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix.Document
{
	/// <summary>
	/// Represents a collection of (key, value) pairs organized in buckets based on the keys hashes.
	/// </summary>
	public class DocumentInfoDictionary : IDisposable, IEnumerable, IListSource
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Initialize(out IntPtr phDocumentInfoDictionary);
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Dispose(out IntPtr phDocumentInfoDictionary);
		/// <summary>
		/// Copies all the information from this instance to a destination one.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_CopyTo(IntPtr hDocumentInfoDictionarySrc, IntPtr hDocumentInfoDictionaryDst);
		/// <summary>
		/// Gets an array that contains all the dictionary keys.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_GetKeys(IntPtr hdocumentInfoDictionary, IntPtr hkeys);
		/// <summary>
		/// Removes all the keys and values from this dictionary.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Clear(IntPtr hdocumentInfoDictionary);
		/// <summary>
		/// Adds the given key and the associated data document info item to this dictionary.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Add(IntPtr hdocumentInfoDictionary, byte[] key, IntPtr hdocumentInfoItem);
		/// <summary>
		/// Gets the value associated with the given key.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Get(IntPtr hdocumentInfoDictionary, byte[] key, IntPtr hdocumentInfoItem);
		/// <summary>
		/// Sets the value with the given data document info item.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Set(IntPtr hdocumentInfoDictionary, byte[] key, IntPtr hdocumentInfoItem);
		/// <summary>
		/// Gets the number of elements currently in the list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_GetCount(IntPtr hdocumentInfoDictionary, out int count);
		/// <summary>
		/// Determines whether the specific key and its associated value are in this dictionary.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_ContainsKey(IntPtr hdocumentInfoDictionary, byte[] key, out bool result);
		/// <summary>
		/// Removes the value with the given key from this dictionary.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentInfoDictionary_Remove(IntPtr hdocumentInfoDictionary, byte[] key);

		/// <summary>
		/// Runs once, before the first instance or static member of this type is used, so
		/// DocumentAssembly.Initialize runs before any native call in this class.
		/// </summary>
		static DocumentInfoDictionary()
		{
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// The native handle stays zero until Initialize writes it or the wrapping constructor sets
		/// it.
		/// </summary>
		protected IntPtr handle = IntPtr.Zero;
		/// <summary>
		/// When true, Dispose releases the handle. The parameterless constructor keeps it true.
		/// </summary>
		protected bool disposable = true;

		/// <summary>
		/// Creates a new, empty dictionary.
		/// </summary>
		public DocumentInfoDictionary()
		{
			// Initialize writes the new handle straight into the field. A nonzero result code
			// stops construction with an exception.
			int err = id3DocumentInfoDictionary_Initialize(out handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Wraps an existing native dictionary handle.
		/// </summary>
		public DocumentInfoDictionary(IntPtr handle)
		{
			this.handle = handle;
			// A non-zero handle is borrowed, so Dispose leaves it to its owner. Only a zero handle
			// leaves this instance responsible for releasing what it holds.
			disposable = handle == IntPtr.Zero;
		}

		/// <summary>
		/// Releases the native dictionary when this instance owns it.
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				// The field goes by reference so the native call can write the handle back into
				// it.
				id3DocumentInfoDictionary_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// This runs when callers skip Dispose, and it does nothing for a borrowed handle.
		/// </summary>
		~DocumentInfoDictionary()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a copy of this dictionary.
		/// </summary>
		public object Clone()
		{
			// The destination must exist first because CopyTo fills a given handle rather than
			// returning one. If copying fails, this new instance is not disposed here and is left
			// to its finalizer.
			DocumentInfoDictionary copy = new DocumentInfoDictionary();
			int err = id3DocumentInfoDictionary_CopyTo(handle, copy.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return copy;
		}

		/// <summary>
		/// Gets the native handle.
		/// </summary>
		public IntPtr Handle
		{
			get { return handle; }
		}

		/// <summary>
		/// Gets or sets the item stored under the given key.
		/// </summary>
		public DocumentInfo this[string key]
		{
			// Each read queries the native dictionary and returns a new wrapper, so two reads of
			// one key give two separate objects.
			get { return Get(key); }
			set { Set(key, value); }
		}

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count
		{
			// The count is not cached, so every read is a native call.
			get { return GetCount(); }
		}

		/// <summary>
		/// Gets all the keys of this dictionary.
		/// </summary>
		public StringList Keys
		{
			get { return GetKeys(); }
		}

		protected StringList GetKeys()
		{
			// The native call fills this new list, and the caller owns it and should dispose it.
			StringList keys = new StringList();
			int err = id3DocumentInfoDictionary_GetKeys(handle, keys.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return keys;
		}

		/// <summary>
		/// Removes all the keys and values.
		/// </summary>
		public void Clear()
		{
			int err = id3DocumentInfoDictionary_Clear(handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Adds an item under the given key.
		/// </summary>
		public void Add(string key, DocumentInfo documentInfoItem)
		{
			// Keys cross as null-terminated UTF-8: "ab" becomes 3 bytes, and "é" also becomes 3
			// (two for the letter, one terminator). A null key is passed as a null pointer, and
			// the native result code decides the outcome.
			byte[] keyBytes = key != null ? Encoding.UTF8.GetBytes(key + "\0") : null;
			int err = id3DocumentInfoDictionary_Add(handle, keyBytes, documentInfoItem.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Gets the item stored under the given key.
		/// </summary>
		public DocumentInfo Get(string key)
		{
			byte[] keyBytes = key != null ? Encoding.UTF8.GetBytes(key + "\0") : null;
			// The native call fills a freshly created item, so each call returns a new object that
			// the caller must dispose.
			DocumentInfo item = new DocumentInfo();
			int err = id3DocumentInfoDictionary_Get(handle, keyBytes, item.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return item;
		}

		/// <summary>
		/// Replaces the item stored under the given key.
		/// </summary>
		public void Set(string key, DocumentInfo documentInfoItem)
		{
			byte[] keyBytes = key != null ? Encoding.UTF8.GetBytes(key + "\0") : null;
			int err = id3DocumentInfoDictionary_Set(handle, keyBytes, documentInfoItem.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int GetCount()
		{
			int err, count;
			err = id3DocumentInfoDictionary_GetCount(handle, out count);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return count;
		}

		/// <summary>
		/// Tells whether the given key is present.
		/// </summary>
		public bool ContainsKey(string key)
		{
			// This uses the same null-terminated UTF-8 key form as Add.
			byte[] keyBytes = key != null ? Encoding.UTF8.GetBytes(key + "\0") : null;
			int err;
			bool result;
			err = id3DocumentInfoDictionary_ContainsKey(handle, keyBytes, out result);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return result;
		}

		/// <summary>
		/// Removes the item stored under the given key.
		/// </summary>
		public void Remove(string key)
		{
			byte[] keyBytes = key != null ? Encoding.UTF8.GetBytes(key + "\0") : null;
			int err = id3DocumentInfoDictionary_Remove(handle, keyBytes);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new DocumentInfoDictionaryEnumerator(this);
		}

		bool IListSource.ContainsListCollection
		{
			get { return false; }
		}

		/// <summary>
		/// This builds a snapshot for data binding, so later changes to the dictionary do not
		/// appear in the returned list.
		/// </summary>
		IList IListSource.GetList()
		{
			BindingList<DocumentInfo> list = new BindingList<DocumentInfo>();
			// The key list is needed only for the loop and is released right after it.
			using (StringList keys = Keys)
			{
				for (int count = keys.GetCount(), index = 0; index < count; index++)
				{
					// Each key is looked up again, which makes one native call per item.
					list.Add(Get(keys.Get(index)));
				}
			}
			return list;
		}
	}
}
