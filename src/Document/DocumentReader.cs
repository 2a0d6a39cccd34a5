using System;
using System.Text;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
	// Main class for the Document SDK functionality
	public class DocumentReader : IDisposable
	{
		/// <summary>
		/// Every entry point uses Cdecl to match the native exports. Each returns a status code
		/// where 0 means success, and every other value is raised as DocumentException.
		/// </summary>
		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_Initialize), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_Initialize(out IntPtr phDocumentReader);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_Dispose), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_Dispose(out IntPtr phDocumentReader);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_GetThreadCount), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_GetThreadCount(IntPtr hdocumentReader, out int threadCount);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_SetThreadCount), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_SetThreadCount(IntPtr hdocumentReader, int threadCount);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_ExtractFace), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_ExtractFace(IntPtr hdocumentReader, IntPtr himage, byte[] documentName, IntPtr hcroppedFace);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_ReadDocument), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_ReadDocument(IntPtr hdocumentReader, IntPtr himage, byte[] documentName, IntPtr hreadTexts);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentReader_ReadField), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentReader_ReadField(IntPtr hdocumentReader, IntPtr himage, byte[] documentName, byte[] fieldName, IntPtr hreadText);

		/// <summary>
		/// The static constructor runs once, before the first instance or static member is used, so
		/// DocumentAssembly.Initialize always runs before any native call made through this class.
		/// </summary>
		static DocumentReader()
		{
			DocumentAssembly.Initialize(null);
		}

		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		// Create a document reader instance
		public DocumentReader()
		{
			int ret = id3DocumentReader_Initialize(out handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		// Attach an existing document reader instance from handle
		public DocumentReader(IntPtr handle)
		{
			this.handle = handle;
			// Only a zero handle is marked disposable here. An attached non-zero handle is never
			// freed by this object, so the caller keeps ownership of it and must keep it valid
			// while this wrapper is used.
			disposable = handle == IntPtr.Zero;
		}

		// Frees a document reader instance
		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentReader_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Frees an owned native reader if Dispose was never called. Dispose suppresses this
		/// finalizer once it has freed the instance.
		/// </summary>
		~DocumentReader()
		{
			Dispose();
		}

		// Gets the internal handle
		public IntPtr Handle
		{ get { return handle; } }

		// Gets or sets a thread count
		public int ThreadCount
		{ get { return GetThreadCount(); } set { SetThreadCount(value); } }

		// Returns an integer containing the thread count
		protected int GetThreadCount()
		{
			int ret, threadCount;
			// Each ThreadCount get or set goes to the native reader, so no value is cached on the
			// managed side.
			ret = id3DocumentReader_GetThreadCount(handle, out threadCount);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return threadCount;
		}

		// Sets an integer containing the thread count
		protected void SetThreadCount(int threadCount)
		{
			int ret = id3DocumentReader_SetThreadCount(handle, threadCount);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Extracts the document face
		/// </summary>
		/// <param name="image">document image object</param>
		/// <param name="documentName">document name</param>
		/// <returns>Returns a DocumentImage object containing the cropped face</returns>
		public DocumentImage ExtractFace(DocumentImage image, string documentName)
		{
			// The name is passed as a NUL-terminated UTF-8 byte string, e.g. "ID" becomes 3 bytes.
			// A null name is passed as a null pointer.
			byte[] documentNameBytes = documentName != null ? Encoding.UTF8.GetBytes(documentName + "\0") : null;
			// The result object is created here and filled by the native call through its handle.
			// On failure it is not returned, and its native instance is freed only by its
			// finalizer.
			DocumentImage croppedFace = new DocumentImage();
			// A null image throws NullReferenceException here, before any native call.
			int ret = id3DocumentReader_ExtractFace(handle, image.Handle, documentNameBytes, croppedFace.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return croppedFace;
		}

		/// <summary>
		///Reads the entire document using the specified document name
		/// </summary>
		/// <param name="image">document image object</param>
		/// <param name="documentName">document name</param>
		/// <returns>Returns a TextFieldList object containing the list of read document fields</returns>
		public TextFieldList ReadDocument(DocumentImage image, string documentName)
		{
			byte[] documentNameBytes = documentName != null ? Encoding.UTF8.GetBytes(documentName + "\0") : null;
			TextFieldList readTexts = new TextFieldList();
			int ret = id3DocumentReader_ReadDocument(handle, image.Handle, documentNameBytes, readTexts.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return readTexts;
		}

		/// <summary>
		///Reads a single document field using the specified document name and field name
		/// </summary>
		/// <param name="image">document image object</param>
		/// <param name="documentName">document name</param>
		/// <param name="fieldName">field name</param>
		/// <returns>Returns a TextField object containing the read document field</returns>
		public TextField ReadField(DocumentImage image, string documentName, string fieldName)
		{
			byte[] documentNameBytes = documentName != null ? Encoding.UTF8.GetBytes(documentName + "\0") : null;
			// Encoded the same way as the document name, with a trailing NUL. A null field name
			// passes a null pointer.
			byte[] fieldNameBytes = fieldName != null ? Encoding.UTF8.GetBytes(fieldName + "\0") : null;
			TextField text = new TextField();
			int ret = id3DocumentReader_ReadField(handle, image.Handle, documentNameBytes, fieldNameBytes, text.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return text;
		}
	}
}
