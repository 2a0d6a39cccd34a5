using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
	/// <summary>
	/// Represents a strongly typed list of text fields.
	/// </summary>
	public class TextFieldList : IDisposable, IEnumerable, IListSource
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Initialize(out IntPtr phTextFieldList);
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Dispose(out IntPtr phTextFieldList);
		/// <summary>
		/// Copies all the information from this instance to a destination one.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_CopyTo(IntPtr hTextFieldListSrc, IntPtr hTextFieldListDst);
		/// <summary>
		/// Removes all items from this list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Clear(IntPtr htextFieldList);
		/// <summary>
		/// Adds an item to the text field list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Add(IntPtr htextFieldList, IntPtr htextFieldItem);
		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Get(IntPtr htextFieldList, int index, IntPtr htextFieldItem);
		/// <summary>
		/// Sets the value of the element at the specified index.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Set(IntPtr htextFieldList, int index, IntPtr htextFieldItem);
		/// <summary>
		/// Gets the number of elements currently in the list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_GetCount(IntPtr htextFieldList, out int count);
		/// <summary>
		/// Removes the element at the given position from this list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_RemoveAt(IntPtr htextFieldList, int index);
		/// <summary>
		/// Resizes the list to the specified size.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextFieldList_Resize(IntPtr htextFieldList, int newSize);

		/// <summary>
		/// Runs once before first use of this type, so DocumentAssembly.Initialize precedes every
		/// native call here.
		/// </summary>
		static TextFieldList()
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
		/// Creates a new, empty list.
		/// </summary>
		public TextFieldList()
		{
			int err = id3DocumentTextFieldList_Initialize(out handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Wraps an existing native list handle.
		/// </summary>
		public TextFieldList(IntPtr handle)
		{
			this.handle = handle;
			// A non-zero handle is borrowed and is never released by this instance. Only a zero
			// handle leaves it owning what it holds.
			disposable = handle == IntPtr.Zero;
		}

		/// <summary>
		/// Releases the native list when this instance owns it.
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				// The field goes by reference so the native call can write the handle back into
				// it.
				id3DocumentTextFieldList_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// This runs when callers skip Dispose, and it does nothing for a borrowed handle.
		/// </summary>
		~TextFieldList()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a copy of this list.
		/// </summary>
		public object Clone()
		{
			// CopyTo fills an existing destination, so the copy is created first. If copying
			// fails, the copy is left to its finalizer.
			TextFieldList copy = new TextFieldList();
			int err = id3DocumentTextFieldList_CopyTo(handle, copy.Handle);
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
		/// Gets or sets the text field at the given position.
		/// </summary>
		public TextField this[int index]
		{
			// Each read returns a new wrapper filled from the native list. Assigning an element
			// goes through Set.
			get { return Get(index); }
			set { Set(index, value); }
		}

		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		public int Count
		{
			// The count is not cached, so every read is a native call.
			get { return GetCount(); }
		}

		/// <summary>
		/// Removes all items.
		/// </summary>
		public void Clear()
		{
			int err = id3DocumentTextFieldList_Clear(handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Appends a text field.
		/// </summary>
		public void Add(TextField textFieldItem)
		{
			int err = id3DocumentTextFieldList_Add(handle, textFieldItem.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Gets the text field at the given position.
		/// </summary>
		public TextField Get(int index)
		{
			// The native call fills this new item, so the caller owns the returned object. The
			// index is not range-checked here, and the native result code decides.
			TextField item = new TextField();
			int err = id3DocumentTextFieldList_Get(handle, index, item.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return item;
		}

		/// <summary>
		/// Replaces the text field at the given position.
		/// </summary>
		public void Set(int index, TextField textFieldItem)
		{
			int err = id3DocumentTextFieldList_Set(handle, index, textFieldItem.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		public int GetCount()
		{
			int err, count;
			err = id3DocumentTextFieldList_GetCount(handle, out count);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return count;
		}

		/// <summary>
		/// Removes the element at the given position.
		/// </summary>
		public void RemoveAt(int index)
		{
			int err = id3DocumentTextFieldList_RemoveAt(handle, index);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Resizes the list.
		/// </summary>
		public void Resize(int newSize)
		{
			// Resizing is done natively, and any nonzero result code surfaces as
			// DocumentException.
			int err = id3DocumentTextFieldList_Resize(handle, newSize);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new TextFieldListEnumerator(this);
		}

		bool IListSource.ContainsListCollection
		{
			get { return false; }
		}

		/// <summary>
		/// This is a snapshot for data binding, and later list changes are not reflected in it.
		/// </summary>
		IList IListSource.GetList()
		{
			BindingList<TextField> list = new BindingList<TextField>();
			// The count is read once before the loop, so items added meanwhile are not picked up.
			for (int count = GetCount(), index = 0; index < count; index++)
			{
				list.Add(Get(index));
			}
			return list;
		}
	}
}
