/*
 * Wraps a native image buffer and lets callers either copy its bytes into a managed array or get a
 * raw pixel pointer. GetData uses a size query followed by a second call with an array of the
 * reported size, while GetPixels hands back the native pointer without copying. Ownership and
 * cloning follow the same pattern as the other native wrappers.
 */
using System.Runtime.InteropServices;

namespace galnerix.Document
{
    public class ImageBuffer : System.IDisposable
    {
        static ImageBuffer()
        {
            DocumentAssembly.Initialize(null);
        }

        protected System.IntPtr handle = System.IntPtr.Zero;
        protected bool disposable = true;

        #region Marshaling APIs

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentImageBuffer_Initialize(out System.IntPtr phImageBuffer);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentImageBuffer_Dispose(out System.IntPtr phImageBuffer);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentImageBuffer_CopyTo(System.IntPtr hImageBufferSrc, System.IntPtr hImageBufferDst);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentImageBuffer_GetData(System.IntPtr himageBuffer, byte [] data, ref int dataSize);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentImageBuffer_GetPixels(System.IntPtr himageBuffer, out System.IntPtr pixels);

        #endregion Marshaling APIs

        public ImageBuffer()
        {
            var hr = id3DocumentImageBuffer_Initialize(out handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public ImageBuffer(System.IntPtr handle)
        {
            this.handle = handle;
            disposable = (handle == System.IntPtr.Zero);
        }

        public void Dispose()
        {
            if (disposable)
            {
                id3DocumentImageBuffer_Dispose(out handle);
                System.GC.SuppressFinalize(this);
            }
        }

        ~ImageBuffer()
        {
            Dispose();
        }

        #region Clonable

        public object Clone()
        {
            var imageBuffer = new ImageBuffer();
            var hr = id3DocumentImageBuffer_CopyTo(handle, imageBuffer.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return imageBuffer;
        }

        #endregion Clonable


        #region Properties

        public System.IntPtr Handle { get { return handle; } }

        #endregion Properties

        #region Getters/Setters

        /// <summary>
        /// The first call passes a null array with dataSize -1 to ask for the size. The code treats
        /// a status of -1 as meaning the needed size was written into dataSize, so it allocates an
        /// array of that length and repeats the call. For example, a reported size of 1024 gives a
        /// 1024-byte array filled by the second call. If the first call returns 0, null is
        /// returned; any other nonzero status throws.
        /// </summary>
        public byte [] GetData()
        {
            byte [] data = null;

            int dataSize = -1;
            var hr = id3DocumentImageBuffer_GetData(handle, data, ref dataSize);
            if (hr == -1)
            {
                data = new byte [dataSize];
                hr = id3DocumentImageBuffer_GetData(handle, data, ref dataSize);
            }
            if (hr != 0)
                throw new DocumentException(hr);

            return (data);
        }

        /// <summary>
        /// No bytes are copied: the caller gets the pointer the native call returns, and this
        /// wrapper does not track how it is used afterwards.
        /// </summary>
        public System.IntPtr GetPixels()
        {
            var hr = id3DocumentImageBuffer_GetPixels(handle, out System.IntPtr pixels);
            if (hr != 0)
                throw new DocumentException(hr);

            return (pixels);
        }

        #endregion Getters/Setters
    }
}
