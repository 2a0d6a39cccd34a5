/*
 * Wraps one native detected-document object behind a handle, exposing its bounds, confidence, info
 * and orientation as properties that each make a fresh native call. Every native function returns
 * a status code, and any nonzero status is thrown as DocumentException, so a getter either returns
 * a value or throws. An instance built by the parameterless constructor owns its handle and frees
 * it in Dispose or the finalizer. An instance that wraps a nonzero handle passed in does not free
 * it. Clone allocates a new native object and copies this one into it.
 */
using System.Runtime.InteropServices;

namespace galnerix.Document
{
    public class DetectedDocument : System.IDisposable
    {
        /// <summary>
        /// Runs once, before the first instance or static member of this type is used, so
        /// DocumentAssembly.Initialize is called before any native function below.
        /// </summary>
        static DetectedDocument()
        {
            DocumentAssembly.Initialize(null);
        }

        protected System.IntPtr handle = System.IntPtr.Zero;
        /// <summary>
        /// True when this wrapper frees the native object on Dispose; false for a wrapper around a
        /// handle supplied from outside.
        /// </summary>
        protected bool disposable = true;

        #region Marshaling APIs

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_Initialize(out System.IntPtr phDetectedDocument);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_Dispose(out System.IntPtr phDetectedDocument);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_CopyTo(System.IntPtr hDetectedDocumentSrc, System.IntPtr hDetectedDocumentDst);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_GetBounds(System.IntPtr hdetectedDocument, System.IntPtr hbounds);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_SetBounds(System.IntPtr hdetectedDocument, System.IntPtr hbounds);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_GetConfidence(System.IntPtr hdetectedDocument, out int confidence);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_GetInfo(System.IntPtr hdetectedDocument, System.IntPtr hinfo);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DetectedDocument_GetOrientation(System.IntPtr hdetectedDocument, out DocumentOrientation orientation);
        #endregion Marshaling APIs

        public DetectedDocument()
        {
            var hr = id3DetectedDocument_Initialize(out handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public DetectedDocument(System.IntPtr handle)
        {
            this.handle = handle;
            // A nonzero handle comes from elsewhere and stays owned by its source, so this wrapper
            // never frees it; passing Zero keeps disposable true.
            disposable = (handle == System.IntPtr.Zero);
        }

        public void Dispose()
        {
            if (disposable)
            {
                id3DetectedDocument_Dispose(out handle);
                // Once the native object is released the finalizer has nothing left to do, so it
                // is suppressed. For a non-owning wrapper the finalizer still runs and calls
                // Dispose, which then does nothing.
                System.GC.SuppressFinalize(this);
            }
        }

        ~DetectedDocument()
        {
            Dispose();
        }

        #region Clonable

        public object Clone()
        {
            // CopyTo writes into an existing destination, so a new owning instance is created
            // first and then filled by the copy.
            var detectedDocument = new DetectedDocument();
            var hr = id3DetectedDocument_CopyTo(handle, detectedDocument.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return detectedDocument;
        }

        #endregion Clonable


        #region Properties

        public System.IntPtr Handle { get { return handle; } }

        public PointList Bounds { get { return GetBounds(); } set { SetBounds(value); } }

        public int Confidence { get { return GetConfidence(); } }

        public DocumentInfo Info { get { return GetInfo(); } }

        public DocumentOrientation Orientation { get { return GetOrientation(); } }

        #endregion Properties

        #region Getters/Setters

        /// <summary>
        /// Creates an empty owned PointList and has the native call fill it, so each read of Bounds
        /// yields a new list that the caller is responsible for disposing. To change the bounds,
        /// assign a list through the Bounds setter, which passes its handle to SetBounds.
        /// </summary>
        protected PointList GetBounds()
        {
            var pointList = new PointList();
            var hr = id3DetectedDocument_GetBounds(handle, pointList.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return pointList;
        }

        protected void SetBounds(PointList bounds)
        {
            var hr = id3DetectedDocument_SetBounds(handle, bounds.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        protected int GetConfidence()
        {
            var hr = id3DetectedDocument_GetConfidence(handle, out int confidence);
            if (hr != 0)
                throw new DocumentException(hr);
            return confidence;
        }

        protected DocumentInfo GetInfo()
        {
            var documentInfo = new DocumentInfo();
            var hr = id3DetectedDocument_GetInfo(handle, documentInfo.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return documentInfo;
        }

        protected DocumentOrientation GetOrientation()
        {
            var hr = id3DetectedDocument_GetOrientation(handle, out DocumentOrientation orientation);
            if (hr != 0)
                throw new DocumentException(hr);
            return orientation;
        }

        #endregion Getters/Setters
    }
}
