/*
 * Wraps a native document detector. Its settings (confidence threshold, width ratio, model,
 * processing unit, thread count) are read and written through the native object on every property
 * access, and its operations find a document in an image and produce an aligned image from it.
 * DetectDocument and DetectDocumentByName each return a new DetectedDocument filled by native
 * code, and AlignDocument can then take that result together with the source image. Each call
 * checks the returned status and throws DocumentException on any nonzero value. A detector created
 * here is freed here; one wrapping a supplied nonzero handle is not.
 */
using System.Runtime.InteropServices;

namespace galnerix.Document
{
    public class DocumentDetector : System.IDisposable
    {
        /// <summary>
        /// Guarantees DocumentAssembly.Initialize runs before the first use of this type, ahead of
        /// any native detector call.
        /// </summary>
        static DocumentDetector()
        {
            DocumentAssembly.Initialize(null);
        }

        protected System.IntPtr handle = System.IntPtr.Zero;
        /// <summary>
        /// True for a detector created by the parameterless constructor, which must release its
        /// native object; false when wrapping a handle created elsewhere.
        /// </summary>
        protected bool disposable = true;

        #region Marshaling APIs

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_Initialize(out System.IntPtr phDocumentDetector);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_Dispose(out System.IntPtr phDocumentDetector);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_GetConfidenceThreshold(System.IntPtr hdocumentDetector, out int confidenceThreshold);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_SetConfidenceThreshold(System.IntPtr hdocumentDetector, int confidenceThreshold);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_GetDocumentWidthRatio(System.IntPtr hdocumentDetector, out float documentWidthRatio);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_SetDocumentWidthRatio(System.IntPtr hdocumentDetector, float documentWidthRatio);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_GetModel(System.IntPtr hdocumentDetector, out DocumentModel model);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_SetModel(System.IntPtr hdocumentDetector, DocumentModel model);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_GetProcessingUnit(System.IntPtr hdocumentDetector, out ProcessingUnit processingUnit);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_SetProcessingUnit(System.IntPtr hdocumentDetector, ProcessingUnit processingUnit);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_GetThreadCount(System.IntPtr hdocumentDetector, out int threadCount);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_SetThreadCount(System.IntPtr hdocumentDetector, int threadCount);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_AlignDocument(System.IntPtr hdocumentDetector, System.IntPtr hsourceImage, System.IntPtr hdetectedDocument, System.IntPtr halignedImage);

        /// <summary>
        /// detectionZone is passed by reference to the native function, but the managed wrappers
        /// pass their own parameter, so the caller's variable is never reassigned through it.
        /// </summary>
        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_DetectDocument(System.IntPtr hdocumentDetector, System.IntPtr himage, ref Rectangle detectionZone, System.IntPtr hdetectedDocument);
        /// <summary>
        /// documentName is marshalled as a raw byte array, so it must hold UTF-8 bytes ending in a
        /// zero byte, as DetectDocumentByName builds it.
        /// </summary>
        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentDetector_DetectDocumentByName(System.IntPtr hdocumentDetector, System.IntPtr himage, byte [] documentName, ref Rectangle detectionZone, System.IntPtr hdetectedDocument);

        #endregion Marshaling APIs

        public DocumentDetector()
        {
            // A nonzero status aborts construction with DocumentException, so no detector object
            // is returned to the caller.
            var hr = id3DocumentDetector_Initialize(out handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public DocumentDetector(System.IntPtr handle)
        {
            this.handle = handle;
            // Only a detector created here, or one wrapping Zero, is freed on Dispose; a supplied
            // nonzero handle stays owned by its source.
            disposable = (handle == System.IntPtr.Zero);
        }

        public void Dispose()
        {
            if (disposable)
            {
                id3DocumentDetector_Dispose(out handle);
                // Suppressing finalization after release keeps the finalizer from running Dispose
                // again.
                System.GC.SuppressFinalize(this);
            }
        }

        ~DocumentDetector()
        {
            Dispose();
        }

        #region Properties

        public System.IntPtr Handle { get { return handle; } }

        /// <summary>
        /// Every get and set goes straight to the native detector with no managed copy, so reading
        /// after a set returns whatever the native side holds, and a nonzero status from a setter
        /// throws DocumentException.
        /// </summary>
        public int ConfidenceThreshold { get { return GetConfidenceThreshold(); } set { SetConfidenceThreshold(value); } }

        public float DocumentWidthRatio { get { return GetDocumentWidthRatio(); } set { SetDocumentWidthRatio(value); } }

        public DocumentModel Model { get { return GetModel(); } set { SetModel(value); } }

        public ProcessingUnit ProcessingUnit { get { return GetProcessingUnit(); } set { SetProcessingUnit(value); } }

        public int ThreadCount { get { return GetThreadCount(); } set { SetThreadCount(value); } }

        #endregion Properties

        #region Getters/Setters

        protected int GetConfidenceThreshold()
        {
            var hr = id3DocumentDetector_GetConfidenceThreshold(handle, out int confidenceThreshold);
            if (hr != 0)
                throw new DocumentException(hr);
            return confidenceThreshold;
        }

        protected void SetConfidenceThreshold(int confidenceThreshold)
        {
            var hr = id3DocumentDetector_SetConfidenceThreshold(handle, confidenceThreshold);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        protected float GetDocumentWidthRatio()
        {
            var hr = id3DocumentDetector_GetDocumentWidthRatio(handle, out float documentWidthRatio);
            if (hr != 0)
                throw new DocumentException(hr);
            return documentWidthRatio;
        }

        protected void SetDocumentWidthRatio(float documentWidthRatio)
        {
            var hr = id3DocumentDetector_SetDocumentWidthRatio(handle, documentWidthRatio);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        protected DocumentModel GetModel()
        {
            var hr = id3DocumentDetector_GetModel(handle, out DocumentModel model);
            if (hr != 0)
                throw new DocumentException(hr);
            return model;
        }

        protected void SetModel(DocumentModel model)
        {
            var hr = id3DocumentDetector_SetModel(handle, model);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        protected ProcessingUnit GetProcessingUnit()
        {
            var hr = id3DocumentDetector_GetProcessingUnit(handle, out ProcessingUnit processingUnit);
            if (hr != 0)
                throw new DocumentException(hr);
            return processingUnit;
        }

        protected void SetProcessingUnit(ProcessingUnit processingUnit)
        {
            var hr = id3DocumentDetector_SetProcessingUnit(handle, processingUnit);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        protected int GetThreadCount()
        {
            var hr = id3DocumentDetector_GetThreadCount(handle, out int threadCount);
            if (hr != 0)
                throw new DocumentException(hr);
            return threadCount;
        }

        protected void SetThreadCount(int threadCount)
        {
            var hr = id3DocumentDetector_SetThreadCount(handle, threadCount);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        #endregion Getters/Setters

        /// <summary>
        /// Allocates an empty owned DocumentImage for the native call to write the aligned result
        /// into. sourceImage and detectedDocument are not disposed here and stay owned by the
        /// caller. The detectedDocument is normally one returned by DetectDocument or
        /// DetectDocumentByName for the same image.
        /// </summary>
        public DocumentImage AlignDocument(DocumentImage sourceImage, DetectedDocument detectedDocument)
        {
            var alignedImage = new DocumentImage();
            var hr = id3DocumentDetector_AlignDocument(handle, sourceImage.Handle, detectedDocument.Handle, alignedImage.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return alignedImage;
        }

        public DetectedDocument DetectDocument(DocumentImage image, Rectangle detectionZone)
        {
            // Created before the call because the native function writes into an existing
            // detected-document handle rather than returning a new one.
            var detectedDocument = new DetectedDocument();
            var hr = id3DocumentDetector_DetectDocument(handle, image.Handle, ref detectionZone, detectedDocument.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return detectedDocument;
        }

        public DetectedDocument DetectDocumentByName(DocumentImage image, string documentName, Rectangle detectionZone)
        {
            // Appends '\0' before encoding so the native side receives a zero-terminated UTF-8
            // string; for "abc" this yields four bytes, 61 62 63 00. A null name is passed as a
            // null array.
            var documentNameBytes = documentName != null ? System.Text.Encoding.UTF8.GetBytes(documentName + '\0') : null;
            var detectedDocument = new DetectedDocument();
            var hr = id3DocumentDetector_DetectDocumentByName(handle, image.Handle, documentNameBytes, ref detectionZone, detectedDocument.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return detectedDocument;
        }
    }
}
