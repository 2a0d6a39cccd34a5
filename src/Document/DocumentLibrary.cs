/*
 * Wraps the native DLL's library-level entry points as static .NET methods: reading the library
 * version, and loading or unloading document templates and models from a file path or an in-memory
 * buffer. Each public method converts its arguments to native form, calls the matching extern and
 * turns any nonzero status into a DocumentException. The static constructor runs
 * DocumentAssembly.Initialize(null) before any of these methods is first used.
 */
using System;
using System.Runtime.InteropServices;

namespace galnerix.Document {

	public static class DocumentLibrary {

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_GetVersion([Out()] byte[] libraryVersion, ref int libraryVersionSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_GetVersionEx(out LibVersion version);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_LoadDocumentTemplate(byte[] path);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_LoadDocumentTemplateBuffer(byte[] buffer, int bufferSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_LoadModel(byte[] modelPath, DocumentModel documentModel, ProcessingUnit processingUnit);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_LoadModelBuffer(byte[] modelBuffer, int modelBufferSize, DocumentModel documentModel, ProcessingUnit processingUnit);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_UnloadDocumentTemplate(byte[] documentName);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLibrary_UnloadModel(DocumentModel documentModel, ProcessingUnit processingUnit);

		/// <summary>
		/// As a static constructor it runs before the first access to any static member of this
		/// class, the extern declarations included, so DocumentAssembly.Initialize(null) precedes
		/// every native call made through this class.
		/// </summary>
		static DocumentLibrary() {
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// Uses a probe-and-retry pattern: an 8-byte buffer is tried first, and a -1 status is
		/// taken to mean the buffer was too small, with the needed length written back into the
		/// size variable. Example: if the native side reports 12, a 12-byte buffer is allocated and
		/// the call is repeated once. The string is decoded from exactly the returned byte count,
		/// and any nonzero status left after the retry throws.
		/// </summary>
		public static string GetVersion() {
			byte[] __libraryVersion = new byte[8];
			int __libraryVersionSize = 8;
			int result = DocumentLibrary.id3DocumentLibrary_GetVersion(__libraryVersion, ref __libraryVersionSize);
			if(result == -1) {
				__libraryVersion = new byte[__libraryVersionSize];
				result = DocumentLibrary.id3DocumentLibrary_GetVersion(__libraryVersion, ref __libraryVersionSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return System.Text.Encoding.UTF8.GetString(__libraryVersion, 0, __libraryVersionSize);
		}

		public static LibVersion GetVersionEx() {
			int result;
			LibVersion __version;
			result = DocumentLibrary.id3DocumentLibrary_GetVersionEx(out __version);
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __version;
		}

		public static void LoadDocumentTemplate(string path) {
			// Strings go to native code as UTF-8 with an explicit trailing NUL. A null path is
			// passed as a null pointer rather than as an empty string, so how to treat it is left
			// to the native call.
			int result = DocumentLibrary.id3DocumentLibrary_LoadDocumentTemplate((path != null) ? System.Text.Encoding.UTF8.GetBytes(path+"\0") : null);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		public static void LoadDocumentTemplateBuffer(byte[] buffer) {
			// A null buffer is sent with size 0 instead of throwing here. Any rejection comes back
			// as a nonzero status and surfaces as a DocumentException.
			int __bufferSize = (buffer != null) ? buffer.Length : 0;
			int result = DocumentLibrary.id3DocumentLibrary_LoadDocumentTemplateBuffer(buffer, __bufferSize);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// The model is identified by the DocumentModel and ProcessingUnit pair, which UnloadModel
		/// takes in the same form.
		/// </summary>
		public static void LoadModel(string modelPath, DocumentModel documentModel, ProcessingUnit processingUnit) {
			int result = DocumentLibrary.id3DocumentLibrary_LoadModel((modelPath != null) ? System.Text.Encoding.UTF8.GetBytes(modelPath+"\0") : null, documentModel, processingUnit);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Same pair-based identification as LoadModel, but the model bytes come from memory. A
		/// null buffer is sent with length 0.
		/// </summary>
		public static void LoadModelBuffer(byte[] modelBuffer, DocumentModel documentModel, ProcessingUnit processingUnit) {
			int __modelBufferSize = (modelBuffer != null) ? modelBuffer.Length : 0;
			int result = DocumentLibrary.id3DocumentLibrary_LoadModelBuffer(modelBuffer, __modelBufferSize, documentModel, processingUnit);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		public static void UnloadDocumentTemplate(string documentName) {
			int result = DocumentLibrary.id3DocumentLibrary_UnloadDocumentTemplate((documentName != null) ? System.Text.Encoding.UTF8.GetBytes(documentName+"\0") : null);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		public static void UnloadModel(DocumentModel documentModel, ProcessingUnit processingUnit) {
			int result = DocumentLibrary.id3DocumentLibrary_UnloadModel(documentModel, processingUnit);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}
	}
}
