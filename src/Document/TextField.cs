using System;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix.Document
{
	/// <summary>
	/// Represents a specific text field in a document. 
	/// </summary>
	public class TextField : IDisposable
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_Initialize(out IntPtr phTextField);
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_Dispose(out IntPtr phTextField);
		/// <summary>
		/// Copies all the information from this instance to a destination one.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_CopyTo(IntPtr hTextFieldSrc, IntPtr hTextFieldDst);
		/// <summary>
		/// Gets the coordinates of the bounding box of the text field.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_GetBounds(IntPtr htextField, out Rectangle bounds);
		/// <summary>
		/// Gets the confidence associated with the value of the text field.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_GetConfidence(IntPtr htextField, out float confidence);
		/// <summary>
		/// Gets the name of the text field.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_GetName(IntPtr htextField, [Out]byte[] name, ref int nameSize);
		/// <summary>
		/// Gets the value of the text field.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentTextField_GetValue(IntPtr htextField, [Out]byte[] value, ref int valueSize);

		/// <summary>
		/// Runs once before first use of this type, so DocumentAssembly.Initialize precedes every
		/// native call here.
		/// </summary>
		static TextField()
		{
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// The native handle stays zero until Initialize writes it or the wrapping constructor sets
		/// it.
		/// </summary>
		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		/// <summary>
		/// Creates a new, empty text field.
		/// </summary>
		public TextField()
		{
			int err = id3DocumentTextField_Initialize(out handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Wraps an existing native text field handle.
		/// </summary>
		public TextField(IntPtr handle)
		{
			this.handle = handle;
			// A non-zero handle is borrowed and is left to its owner on Dispose.
			disposable = handle == IntPtr.Zero;
		}

		/// <summary>
		/// Releases the native text field when this instance owns it.
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				// The field goes by reference so the native call can write the handle back into
				// it.
				id3DocumentTextField_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		~TextField()
		{
			Dispose();
		}

		/// <summary>
		/// Creates a copy of this text field.
		/// </summary>
		public object Clone()
		{
			// CopyTo fills an existing destination, so the copy is created first and is left to
			// its finalizer if copying fails.
			TextField copy = new TextField();
			int err = id3DocumentTextField_CopyTo(handle, copy.Handle);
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
		/// Gets the bounding box of the text field.
		/// </summary>
		public Rectangle Bounds
		{
			// Bounds, Confidence, Name and Value each make a native call on every read, and none
			// is cached.
			get { return GetBounds(); }
		}

		/// <summary>
		/// Gets the confidence of the value.
		/// </summary>
		public float Confidence
		{
			get { return GetConfidence(); }
		}

		/// <summary>
		/// Gets the name of the text field.
		/// </summary>
		public string Name
		{
			get { return GetName(); }
		}

		/// <summary>
		/// Gets the value of the text field.
		/// </summary>
		public string Value
		{
			get { return GetValue(); }
		}

		protected Rectangle GetBounds()
		{
			int err;
			Rectangle bounds;
			err = id3DocumentTextField_GetBounds(handle, out bounds);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return bounds;
		}

		protected float GetConfidence()
		{
			int err;
			float confidence;
			err = id3DocumentTextField_GetConfidence(handle, out confidence);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return confidence;
		}

		protected string GetName()
		{
			byte[] buffer = null;
			// The first call passes no buffer, so the native side reports the needed length in
			// size. A result of -1 means that length must be fetched with a buffer.
			int size = -1;
			int err = id3DocumentTextField_GetName(handle, buffer, ref size);
			if (err == -1)
			{
				// The second call gets a buffer of exactly the reported length; for example, a
				// reported size of 12 allocates 12 bytes.
				buffer = new byte[size];
				err = id3DocumentTextField_GetName(handle, buffer, ref size);
			}
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			// Only the byte count written to size by the last call is decoded as UTF-8.
			return Encoding.UTF8.GetString(buffer, 0, size);
		}

		protected string GetValue()
		{
			byte[] buffer = null;
			// This uses the same two-call length query as GetName.
			int size = -1;
			int err = id3DocumentTextField_GetValue(handle, buffer, ref size);
			if (err == -1)
			{
				buffer = new byte[size];
				err = id3DocumentTextField_GetValue(handle, buffer, ref size);
			}
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return Encoding.UTF8.GetString(buffer, 0, size);
		}
	}
}
