using System;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
	/// <summary>
	/// Represents a Machine Readable Zone (MRZ) reader that analyzes an image to extract the MRZ data. 
	/// </summary>
	public class MrzReader : IDisposable
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_Initialize(out IntPtr phMrzReader);
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_Dispose(out IntPtr phMrzReader);
		/// <summary>
		/// Gets the method of MRZ image binarization.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_GetBinarizationMethod(IntPtr hmrzReader, out int binarizationMethod);
		/// <summary>
		/// Sets the method of MRZ image binarization. 
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_SetBinarizationMethod(IntPtr hmrzReader, int binarizationMethod);
		/// <summary>
		/// Gets the model used by the reader.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_GetModel(IntPtr hmrzReader, out DocumentModel model);
		/// <summary>
		/// Sets the model used ny the reader.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_SetModel(IntPtr hmrzReader, DocumentModel model);
		/// <summary>
		/// Gets the processing unit (CPU or GPU) used by the reader.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_GetProcessingUnit(IntPtr hmrzReader, out ProcessingUnit processingUnit);
		/// <summary>
		/// Sets the processing unit (CPU or GPU) used by the reader.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_SetProcessingUnit(IntPtr hmrzReader, ProcessingUnit processingUnit);
		/// <summary>
		/// Gets the number of threads used in the internal reading process.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_GetThreadCount(IntPtr hmrzReader, out int threadCount);
		/// <summary>
		/// Sets the number of threads used in the internal reading process.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_SetThreadCount(IntPtr hmrzReader, int threadCount);
		/// <summary>
		/// Extracts the MRZ data of a given image.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentMrzReader_ReadMrz(IntPtr hmrzReader, IntPtr himage, IntPtr hresult);

		/// <summary>
		/// Runs once before first use of this type, so DocumentAssembly.Initialize precedes every
		/// native call here.
		/// </summary>
		static MrzReader()
		{
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// The native handle stays zero until Initialize writes it or the wrapping constructor sets
		/// it.
		/// </summary>
		protected IntPtr handle = IntPtr.Zero;
		/// <summary>
		/// When true, Dispose releases the reader. The parameterless constructor keeps it true.
		/// </summary>
		protected bool disposable = true;

		/// <summary>
		/// Creates a new reader.
		/// </summary>
		public MrzReader()
		{
			int err = id3DocumentMrzReader_Initialize(out handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Wraps an existing native reader handle.
		/// </summary>
		public MrzReader(IntPtr handle)
		{
			this.handle = handle;
			// A non-zero handle is borrowed and is never released by this instance.
			disposable = handle == IntPtr.Zero;
		}

		/// <summary>
		/// Releases the native reader when this instance owns it.
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				// The field goes by reference so the native call can write the handle back into
				// it.
				id3DocumentMrzReader_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// This runs when callers skip Dispose, and it does nothing for a borrowed handle.
		/// </summary>
		~MrzReader()
		{
			Dispose();
		}

		/// <summary>
		/// Gets the native handle.
		/// </summary>
		public IntPtr Handle
		{
			get { return handle; }
		}

		/// <summary>
		/// Gets or sets the method of MRZ image binarization.
		/// </summary>
		public int BinarizationMethod
		{
			// The value is a plain int passed through unchanged. Which values are accepted is
			// decided natively, and a refused value surfaces as DocumentException.
			get { return GetBinarizationMethod(); }
			set { SetBinarizationMethod(value); }
		}

		/// <summary>
		/// Gets or sets the model used by the reader.
		/// </summary>
		public DocumentModel Model
		{
			get { return GetModel(); }
			// Every get and set on these properties is a native call, and nothing is cached in
			// this wrapper.
			set { SetModel(value); }
		}

		/// <summary>
		/// Gets or sets the processing unit used by the reader.
		/// </summary>
		public ProcessingUnit ProcessingUnit
		{
			get { return GetProcessingUnit(); }
			set { SetProcessingUnit(value); }
		}

		/// <summary>
		/// Gets or sets the number of threads used for reading.
		/// </summary>
		public int ThreadCount
		{
			get { return GetThreadCount(); }
			// The thread count goes to the native reader as given, with no range check here. A
			// refused value surfaces as DocumentException.
			set { SetThreadCount(value); }
		}

		protected int GetBinarizationMethod()
		{
			int err, binarizationMethod;
			err = id3DocumentMrzReader_GetBinarizationMethod(handle, out binarizationMethod);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return binarizationMethod;
		}

		protected void SetBinarizationMethod(int binarizationMethod)
		{
			int err = id3DocumentMrzReader_SetBinarizationMethod(handle, binarizationMethod);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		protected DocumentModel GetModel()
		{
			int err;
			DocumentModel model;
			err = id3DocumentMrzReader_GetModel(handle, out model);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return model;
		}

		protected void SetModel(DocumentModel model)
		{
			int err = id3DocumentMrzReader_SetModel(handle, model);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		protected ProcessingUnit GetProcessingUnit()
		{
			int err;
			ProcessingUnit processingUnit;
			err = id3DocumentMrzReader_GetProcessingUnit(handle, out processingUnit);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return processingUnit;
		}

		protected void SetProcessingUnit(ProcessingUnit processingUnit)
		{
			int err = id3DocumentMrzReader_SetProcessingUnit(handle, processingUnit);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		protected int GetThreadCount()
		{
			int err, threadCount;
			err = id3DocumentMrzReader_GetThreadCount(handle, out threadCount);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return threadCount;
		}

		protected void SetThreadCount(int threadCount)
		{
			int err = id3DocumentMrzReader_SetThreadCount(handle, threadCount);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
		}

		/// <summary>
		/// Extracts the MRZ data of the given image.
		/// </summary>
		public MrzReadingResult ReadMrz(DocumentImage image)
		{
			// The result is created before the call because the native reader fills an existing
			// handle. On failure it is not disposed here and is left to its finalizer.
			MrzReadingResult result = new MrzReadingResult();
			// The image must wrap a live native handle for the duration of the call.
			int err = id3DocumentMrzReader_ReadMrz(handle, image.Handle, result.Handle);
			if (err != 0)
			{
				throw new DocumentException(err);
			}
			return result;
		}
	}
}
