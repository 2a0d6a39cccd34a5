/*
 * Wraps handles from the native id3Document library in managed classes: an authenticator that
 * collects image frames and scores holograms, a list of hologram results, a single result, and a
 * string dictionary. Each class has a static constructor that initializes the library and a
 * parameterless constructor that asks native code for a new handle. Most members then pass that
 * handle to a single P/Invoke call and turn any nonzero return code into a DocumentException.
 * Frames go in through AppendFrame, and AuthenticateHolograms hands a freshly created result list
 * to native code to fill. Strings go out as null-terminated UTF-8 byte arrays and come back
 * through a two-call size query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix.Document
{
	/// <summary>
	/// Represents a document authentication.
	/// </summary>
	public class DocumentAuthenticator : IDisposable
	{
		#region DllImports

		/// <summary>
		/// Native code allocates the authenticator and writes its handle into the out parameter; a
		/// nonzero return means no usable handle was produced.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_Initialize(out IntPtr phDocumentAuthenticator);

		/// <summary>
		/// The handle is passed by reference, so native code can write a new value back into the
		/// handle field while it releases the object.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_Dispose(out IntPtr phDocumentAuthenticator);

		/// <summary>
		/// Called first with a null buffer and a size of -1 as a size query; the callers rely on a
		/// -1 return meaning the buffer was too small and the size argument now holds the needed
		/// byte count.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_GetDocumentName(IntPtr hdocumentAuthenticator, [Out] byte[] documentName, ref int documentNameSize);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_SetDocumentName(IntPtr hdocumentAuthenticator, byte[] documentName);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_GetTemporalWindowSize(IntPtr hdocumentAuthenticator, out int temporalWindowSize);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_SetTemporalWindowSize(IntPtr hdocumentAuthenticator, int temporalWindowSize);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_AppendFrame(IntPtr hdocumentAuthenticator, IntPtr himage);

		/// <summary>
		/// Takes the handle of a list that already exists, which native code fills with results
		/// rather than allocating a new list.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_AuthenticateHolograms(IntPtr hdocumentAuthenticator, IntPtr hscoreList);

		/// <summary>
		/// The bool out parameter uses default P/Invoke marshalling, a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentAuthenticator_IsFull(IntPtr hdocumentAuthenticator, out bool result);

		#endregion

		/// <summary>
		/// Runs once, before the first instance is created or any static member is used, so library
		/// initialization comes before any native call made through this class.
		/// </summary>
		static DocumentAuthenticator()
		{
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// Native pointer for this object; it stays zero until Initialize succeeds or a handle is
		/// passed to the wrapping constructor.
		/// </summary>
		protected IntPtr handle = IntPtr.Zero;
		/// <summary>
		/// True when this wrapper owns the handle and must release it in Dispose or the finalizer.
		/// </summary>
		protected bool disposable = true;

		public DocumentAuthenticator()
		{
			// A nonzero code throws, so a constructed object always holds a handle that native
			// code reported as created successfully.
			int err = id3DocumentAuthenticator_Initialize(out handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Wraps an existing handle. A nonzero handle is treated as borrowed: disposable becomes
		/// false, so Dispose and the finalizer leave it alone, and whoever owns it must keep it
		/// alive for as long as this wrapper is used.
		/// </summary>
		public DocumentAuthenticator(IntPtr handle)
		{
			this.handle = handle;
			this.disposable = (handle == IntPtr.Zero);
		}

		/// <summary>
		/// Releases the handle only when this wrapper owns it; for a borrowed handle this does
		/// nothing, and the finalizer stays registered.
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentAuthenticator_Dispose(out handle);
				// Stops the finalizer from calling Dispose a second time on a handle that has
				// already been released.
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Safety net for owned handles whose Dispose was never called; it releases them when the
		/// garbage collector finalizes the wrapper.
		/// </summary>
		~DocumentAuthenticator()
		{
			Dispose();
		}

		/// <summary>
		/// The raw pointer that other wrappers pass to native calls, as AppendFrame does with
		/// image.Handle.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}

		/// <summary>
		/// Nothing is cached: every read and write is a native round trip and can throw
		/// DocumentException.
		/// </summary>
		public string DocumentName
		{
			get
			{
				return GetDocumentName();
			}
			set
			{
				SetDocumentName(value);
			}
		}

		/// <summary>
		/// Each get or set calls native code directly, so any value native code rejects surfaces as
		/// a DocumentException from the setter.
		/// </summary>
		public int TemporalWindowSize
		{
			get
			{
				return GetTemporalWindowSize();
			}
			set
			{
				SetTemporalWindowSize(value);
			}
		}

		/// <summary>
		/// Two-call read. The first call sends a null buffer and size -1. If native code answers
		/// -1, documentNameSize holds the required byte count (say 12), a 12-byte buffer is
		/// allocated, and the call is repeated to fill it.
		/// </summary>
		protected string GetDocumentName()
		{
			byte[] documentName = null;
			int documentNameSize = -1;

			int err = id3DocumentAuthenticator_GetDocumentName(handle, documentName, ref documentNameSize);

			// Only -1 triggers the retry; any other nonzero code goes straight to the throw below.
			if (err == -1)
			{
				documentName = new byte[documentNameSize];
				err = id3DocumentAuthenticator_GetDocumentName(handle, documentName, ref documentNameSize);
			}

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			// Decodes exactly the byte count that native code left in documentNameSize after the
			// second call, not necessarily the whole buffer.
			return Encoding.UTF8.GetString(documentName, 0, documentNameSize);
		}

		protected void SetDocumentName(string documentName)
		{
			// Appends a terminating zero before encoding, because native code receives a C string.
			// For example, "AB" becomes the three bytes 0x41 0x42 0x00. A null name is sent as a
			// null array.
			byte[] documentNameData = (documentName != null) ? Encoding.UTF8.GetBytes(documentName + '\0') : null;

			int err = id3DocumentAuthenticator_SetDocumentName(handle, documentNameData);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		protected int GetTemporalWindowSize()
		{
			int temporalWindowSize;

			int err = id3DocumentAuthenticator_GetTemporalWindowSize(handle, out temporalWindowSize);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return temporalWindowSize;
		}

		protected void SetTemporalWindowSize(int temporalWindowSize)
		{
			int err = id3DocumentAuthenticator_SetTemporalWindowSize(handle, temporalWindowSize);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Passes only the image's handle, so a null image throws NullReferenceException before any
		/// native call is made.
		/// </summary>
		public void AppendFrame(DocumentImage image)
		{
			int err = id3DocumentAuthenticator_AppendFrame(handle, image.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// The result list is created and owned here, and the caller should dispose it. If native
		/// code returns an error, the exception is thrown and the list is left for its finalizer.
		/// </summary>
		public HologramAuthenticationResultList AuthenticateHolograms()
		{
			HologramAuthenticationResultList result = new HologramAuthenticationResultList();

			int err = id3DocumentAuthenticator_AuthenticateHolograms(handle, result.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return result;
		}

		/// <summary>
		/// Queries native state on every call; nothing is remembered between calls.
		/// </summary>
		public bool IsFull()
		{
			bool result;

			int err = id3DocumentAuthenticator_IsFull(handle, out result);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return result;
		}
	}

	/// <summary>
	/// Represents a list of hologram authentication results.
	/// </summary>
	public class HologramAuthenticationResultList : IDisposable, IEnumerable, IListSource
	{
		#region DllImports

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Initialize(out IntPtr phHologramAuthenticationResultList);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Dispose(out IntPtr phHologramAuthenticationResultList);

		/// <summary>
		/// Copies from the first handle into the second, which must already exist; Clone creates
		/// that destination.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_CopyTo(IntPtr hHologramAuthenticationResultListSrc, IntPtr hHologramAuthenticationResultListDst);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Clear(IntPtr hhologramAuthenticationResultList);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Add(IntPtr hhologramAuthenticationResultList, IntPtr hhologramAuthenticationResultItem);

		/// <summary>
		/// Native code writes the item at the index into a result object the caller has already
		/// created, rather than returning a new handle.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Get(IntPtr hhologramAuthenticationResultList, int index, IntPtr hhologramAuthenticationResultItem);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Set(IntPtr hhologramAuthenticationResultList, int index, IntPtr hhologramAuthenticationResultItem);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_GetCount(IntPtr hhologramAuthenticationResultList, out int count);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_RemoveAt(IntPtr hhologramAuthenticationResultList, int index);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResultList_Resize(IntPtr hhologramAuthenticationResultList, int newSize);

		#endregion

		/// <summary>
		/// Same one-time library initialization as the authenticator, triggered the first time this
		/// type is used.
		/// </summary>
		static HologramAuthenticationResultList()
		{
			DocumentAssembly.Initialize(null);
		}

		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		public HologramAuthenticationResultList()
		{
			int err = id3DocumentHologramAuthenticationResultList_Initialize(out handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Ownership rule is the same as for the authenticator: a nonzero handle is borrowed and is
		/// never released by this wrapper.
		/// </summary>
		public HologramAuthenticationResultList(IntPtr handle)
		{
			this.handle = handle;
			this.disposable = (handle == IntPtr.Zero);
		}

		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentHologramAuthenticationResultList_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		~HologramAuthenticationResultList()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a new owned list and has native code copy this list into it. The copy is
		/// returned as object, so callers must cast it.
		/// </summary>
		public object Clone()
		{
			HologramAuthenticationResultList newObj = new HologramAuthenticationResultList();

			int err = id3DocumentHologramAuthenticationResultList_CopyTo(handle, newObj.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return newObj;
		}

		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}

		/// <summary>
		/// The getter builds a new wrapper on every access, so reading list[0] twice gives two
		/// separate objects, each of which should be disposed.
		/// </summary>
		public HologramAuthenticationResult this[int i]
		{
			get
			{
				return Get(i);
			}
			set
			{
				Set(i, value);
			}
		}

		/// <summary>
		/// Asks native code for the count on every read, so loops that test Count make one native
		/// call per pass.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		public void Clear()
		{
			int err = id3DocumentHologramAuthenticationResultList_Clear(handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Passes the item's handle, so a null item throws NullReferenceException; the wrapper
		/// itself is not stored in the list.
		/// </summary>
		public void Add(HologramAuthenticationResult hologramAuthenticationResultItem)
		{
			int err = id3DocumentHologramAuthenticationResultList_Add(handle, hologramAuthenticationResultItem.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Creates the result object first so native code has somewhere to write. The caller owns
		/// the returned wrapper and should dispose it.
		/// </summary>
		public HologramAuthenticationResult Get(int index)
		{
			HologramAuthenticationResult result = new HologramAuthenticationResult();

			int err = id3DocumentHologramAuthenticationResultList_Get(handle, index, result.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return result;
		}

		/// <summary>
		/// A null item throws NullReferenceException when its Handle is read; index errors come
		/// back as DocumentException.
		/// </summary>
		public void Set(int index, HologramAuthenticationResult hologramAuthenticationResultItem)
		{
			int err = id3DocumentHologramAuthenticationResultList_Set(handle, index, hologramAuthenticationResultItem.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public int GetCount()
		{
			int count;

			int err = id3DocumentHologramAuthenticationResultList_GetCount(handle, out count);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return count;
		}

		/// <summary>
		/// No managed bounds check is made; an invalid index is reported by native code and thrown
		/// as DocumentException.
		/// </summary>
		public void RemoveAt(int index)
		{
			int err = id3DocumentHologramAuthenticationResultList_RemoveAt(handle, index);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// The new size goes to native code unchanged; a rejected value surfaces as
		/// DocumentException.
		/// </summary>
		public void Resize(int newSize)
		{
			int err = id3DocumentHologramAuthenticationResultList_Resize(handle, newSize);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new HologramAuthenticationResultListEnumerator(this);
		}

		/// <summary>
		/// False, because GetList returns a flat list of results, not a list of lists.
		/// </summary>
		bool IListSource.ContainsListCollection
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Builds a snapshot for data binding. The count is read once, then each index is fetched:
		/// with 3 items this calls Get(0), Get(1) and Get(2), creating three new wrappers. Later
		/// changes to the native list do not appear here, and edits to the BindingList are not
		/// written back.
		/// </summary>
		IList IListSource.GetList()
		{
			BindingList<HologramAuthenticationResult> bindingList = new BindingList<HologramAuthenticationResult>();

			for (int count = GetCount(), i = 0; i < count; i++)
			{
				bindingList.Add(Get(i));
			}

			return bindingList;
		}
	}

	/// <summary>
	/// Represents the result of the authentication of a single hologram in a document image.
	/// </summary>
	public class HologramAuthenticationResult : IDisposable
	{
		#region DllImports

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_Initialize(out IntPtr phHologramAuthenticationResult);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_Dispose(out IntPtr phHologramAuthenticationResult);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_CopyTo(IntPtr hHologramAuthenticationResultSrc, IntPtr hHologramAuthenticationResultDst);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_GetBounds(IntPtr hhologramAuthenticationResult, out Rectangle bounds);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_GetCorrelationScore(IntPtr hhologramAuthenticationResult, out float correlationScore);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_GetHologramName(IntPtr hhologramAuthenticationResult, [Out] byte[] hologramName, ref int hologramNameSize);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentHologramAuthenticationResult_GetVariationScore(IntPtr hhologramAuthenticationResult, out float variationScore);

		#endregion

		static HologramAuthenticationResult()
		{
			DocumentAssembly.Initialize(null);
		}

		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		/// <summary>
		/// The native handle is created empty; Get in the list fills such an object through native
		/// code.
		/// </summary>
		public HologramAuthenticationResult()
		{
			int err = id3DocumentHologramAuthenticationResult_Initialize(out handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public HologramAuthenticationResult(IntPtr handle)
		{
			this.handle = handle;
			this.disposable = (handle == IntPtr.Zero);
		}

		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentHologramAuthenticationResult_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		~HologramAuthenticationResult()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a new owned result and has native code copy this result into it. The copy is
		/// returned as object and must be cast.
		/// </summary>
		public object Clone()
		{
			HologramAuthenticationResult newObj = new HologramAuthenticationResult();

			int err = id3DocumentHologramAuthenticationResult_CopyTo(handle, newObj.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return newObj;
		}

		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}

		/// <summary>
		/// Read-only: the result's values are set only by native code, and each property read
		/// fetches the value again.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return GetBounds();
			}
		}

		public float CorrelationScore
		{
			get
			{
				return GetCorrelationScore();
			}
		}

		public string HologramName
		{
			get
			{
				return GetHologramName();
			}
		}

		public float VariationScore
		{
			get
			{
				return GetVariationScore();
			}
		}

		/// <summary>
		/// The Rectangle struct is marshalled by value through the out parameter, so its managed
		/// layout must match what native code writes.
		/// </summary>
		protected Rectangle GetBounds()
		{
			int err;
			Rectangle bounds;

			err = id3DocumentHologramAuthenticationResult_GetBounds(handle, out bounds);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return bounds;
		}

		protected float GetCorrelationScore()
		{
			int err;
			float correlationScore;

			err = id3DocumentHologramAuthenticationResult_GetCorrelationScore(handle, out correlationScore);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return correlationScore;
		}

		/// <summary>
		/// Uses the same two-call size query as GetDocumentName: a -1 return means hologramNameSize
		/// now holds the required byte count, and the call is repeated with a buffer of that size.
		/// </summary>
		protected string GetHologramName()
		{
			byte[] hologramName = null;
			int hologramNameSize = -1;

			int err = id3DocumentHologramAuthenticationResult_GetHologramName(handle, hologramName, ref hologramNameSize);

			if (err == -1)
			{
				hologramName = new byte[hologramNameSize];
				err = id3DocumentHologramAuthenticationResult_GetHologramName(handle, hologramName, ref hologramNameSize);
			}

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			// Decodes only the byte count reported after the second call.
			return Encoding.UTF8.GetString(hologramName, 0, hologramNameSize);
		}

		protected float GetVariationScore()
		{
			int err;
			float variationScore;

			err = id3DocumentHologramAuthenticationResult_GetVariationScore(handle, out variationScore);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return variationScore;
		}
	}

	/// <summary>
	/// Represents a string dictionary collection.
	/// </summary>
	public class StringDict : IDisposable, IEnumerable, IListSource
	{
		#region DllImports

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Initialize(out IntPtr phStringDict);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Dispose(out IntPtr phStringDict);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_CopyTo(IntPtr hStringDictSrc, IntPtr hStringDictDst);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_GetKeys(IntPtr hstringDict, IntPtr hkeys);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Clear(IntPtr hstringDict);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Add(IntPtr hstringDict, byte[] key, byte[] item);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Get(IntPtr hstringDict, byte[] key, [Out] byte[] item, ref int itemSize);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Set(IntPtr hstringDict, byte[] key, byte[] item);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_GetCount(IntPtr hstringDict, out int count);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_ContainsKey(IntPtr hstringDict, byte[] key, out bool result);

		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentStringDict_Remove(IntPtr hstringDict, byte[] key);

		#endregion

		static StringDict()
		{
			DocumentAssembly.Initialize(null);
		}

		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		public StringDict()
		{
			int err = id3DocumentStringDict_Initialize(out handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Same ownership rule: only a handle created here, or a zero handle, is released by this
		/// wrapper.
		/// </summary>
		public StringDict(IntPtr handle)
		{
			this.handle = handle;
			this.disposable = (handle == IntPtr.Zero);
		}

		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentStringDict_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		~StringDict()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a new owned dictionary and has native code copy this one into it. The copy is
		/// returned as object and must be cast.
		/// </summary>
		public object Clone()
		{
			StringDict newObj = new StringDict();

			int err = id3DocumentStringDict_CopyTo(handle, newObj.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return newObj;
		}

		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}

		/// <summary>
		/// The setter goes through Set, not Add; the getter goes through Get and throws
		/// DocumentException on any nonzero native code.
		/// </summary>
		public string this[string i]
		{
			get
			{
				return Get(i);
			}
			set
			{
				Set(i, value);
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// Each read creates a new StringList that the caller owns and should dispose, as GetList
		/// does with its using block.
		/// </summary>
		public StringList Keys
		{
			get
			{
				return GetKeys();
			}
		}

		/// <summary>
		/// Native code fills a StringList created here; if an exception is thrown, that list is
		/// left for its finalizer.
		/// </summary>
		protected StringList GetKeys()
		{
			StringList result = new StringList();

			int err = id3DocumentStringDict_GetKeys(handle, result.Handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			return result;
		}

		public void Clear()
		{
			int err = id3DocumentStringDict_Clear(handle);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// The key and value are each encoded as null-terminated UTF-8, so "k" becomes 0x6B 0x00; a
		/// null key or value is sent as a null array.
		/// </summary>
		public void Add(string key, string item)
		{
			byte[] keyData = (key != null) ? Encoding.UTF8.GetBytes(key + '\0') : null;
			byte[] itemData = (item != null) ? Encoding.UTF8.GetBytes(item + '\0') : null;

			int err = id3DocumentStringDict_Add(handle, keyData, itemData);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Two-call read of the value for the key. The first call sends a null buffer and size -1;
		/// on -1, itemSize holds the byte count, a buffer of that size is allocated, and the call
		/// is repeated with the same encoded key.
		/// </summary>
		public string Get(string key)
		{
			byte[] keyData = (key != null) ? Encoding.UTF8.GetBytes(key + '\0') : null;
			byte[] itemData = null;

			int itemSize = -1;

			int err = id3DocumentStringDict_Get(handle, keyData, itemData, ref itemSize);

			if (err == -1)
			{
				itemData = new byte[itemSize];
				err = id3DocumentStringDict_Get(handle, keyData, itemData, ref itemSize);
			}

			if (err != 0)
			{
				throw new DocumentException(err);
			}

			// Decodes exactly itemSize bytes as reported by native code after the second call.
			return Encoding.UTF8.GetString(itemData, 0, itemSize);
		}

		public void Set(string key, string item)
		{
			byte[] keyData = (key != null) ? Encoding.UTF8.GetBytes(key + '\0') : null;
			byte[] itemData = (item != null) ? Encoding.UTF8.GetBytes(item + '\0') : null;

			int err = id3DocumentStringDict_Set(handle, keyData, itemData);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Asks native code for the count on every call.
		/// </summary>
		public int GetCount()
		{
			int err;
			int count;

			err = id3DocumentStringDict_GetCount(handle, out count);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return count;
		}

		/// <summary>
		/// The key is encoded the same way as in Get, so the two methods look up the same bytes for
		/// the same string.
		/// </summary>
		public bool ContainsKey(string key)
		{
			byte[] keyData = (key != null) ? Encoding.UTF8.GetBytes(key + '\0') : null;

			int err;
			bool result;

			err = id3DocumentStringDict_ContainsKey(handle, keyData, out result);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return result;
		}

		/// <summary>
		/// Any failure native code reports for the key is thrown as DocumentException.
		/// </summary>
		public void Remove(string key)
		{
			byte[] keyData = (key != null) ? Encoding.UTF8.GetBytes(key + '\0') : null;

			int err = id3DocumentStringDict_Remove(handle, keyData);

			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new StringDictEnumerator(this);
		}

		bool IListSource.ContainsListCollection
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Binds values only, in the order of the Keys list; the keys themselves are dropped. The
		/// temporary key list is disposed when the loop ends, and the result is a snapshot that
		/// does not track later changes.
		/// </summary>
		IList IListSource.GetList()
		{
			BindingList<string> bindingList = new BindingList<string>();

			using (StringList keys = this.Keys)
			{
				for (int count = keys.GetCount(), i = 0; i < count; i++)
				{
					bindingList.Add(Get(keys.Get(i)));
				}
			}

			return bindingList;
		}
	}
}
