/*
 * Exposes the native DLL's license functions as static .NET methods: activating or reactivating a
 * license to a file path or into a returned byte array, checking a license from a path or buffer
 * (optionally with a card challenge), and reading license properties such as hardware codes,
 * names, module values and remaining days. The methods share one shape: string arguments become
 * NUL-terminated UTF-8 arrays or null, output buffers are preallocated and retried once when the
 * native call returns -1, and any nonzero status left after that is thrown as a DocumentException.
 * The static constructor runs DocumentAssembly.Initialize(null) before the first call.
 */
using System;
using System.Runtime.InteropServices;

namespace galnerix.Document {

	public static class DocumentLicense {

		/// <summary>
		/// Every string parameter in these declarations is a byte array that the public wrappers
		/// fill with NUL-terminated UTF-8. For [Out] arrays and license buffers, the paired ref int
		/// carries the buffer length in, and the wrappers read it back as the produced or needed
		/// length.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_Activate(byte[] hardwareCode, byte[] login, byte[] password, byte[] productReference, byte[] commentary, byte[] path);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ActivateActivationKey(byte[] hardwareCode, byte[] activationKey, byte[] commentary, byte[] path);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ActivateActivationKeyBuffer(byte[] hardwareCode, byte[] activationKey, byte[] commentary, byte[] licenseFileBuffer, ref int licenseFileBufferSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ActivateBuffer(byte[] hardwareCode, byte[] login, byte[] password, byte[] productReference, byte[] commentary, byte[] licenseFileBuffer, ref int licenseFileBufferSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ActivateSerialKey(byte[] hardwareCode, byte[] serialKey, byte[] commentary, byte[] path);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ActivateSerialKeyBuffer(byte[] hardwareCode, byte[] serialKey, byte[] commentary, byte[] licenseFileBuffer, ref int licenseFileBufferSize);

		/// <summary>
		/// Every wrapper in this class passes IntPtr.Zero as optionalParameter.
		/// </summary>
		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_CheckLicense(byte[] licensePath, IntPtr optionalParameter);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_CheckLicenseBuffer(byte[] licenseData, int licenseDataSize, IntPtr optionalParameter);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_CheckLicenseBufferWithCard(byte[] licenseData, int licenseDataSize, byte[] challengeR1, ref int challengeR1Size);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_CheckLicenseWithCard(byte[] licensePath, byte[] challengeR1, ref int challengeR1Size);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_CheckModule(byte[] moduleName);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_FinalizeCheckLicenseWithCard(byte[] cryptogram, int cryptogramSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetExpiryDate([Out()] byte[] expiryDate, ref int expiryDateSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetExternalDriveHardwareCode(LicenseHardwareCodeType hardwareCodeType, [Out()] byte[] code, ref int codeSize, byte[] externalDrivePath);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetHostHardwareCode(LicenseHardwareCodeType hardwareCodeType, [Out()] byte[] code, ref int codeSize, IntPtr optionalParameter);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicenseFileHardwareCode([Out()] byte[] licenseFileHardwareCode, ref int licenseFileHardwareCodeSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicenseFileSerial([Out()] byte[] licenseFileSerial, ref int licenseFileSerialSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicenseName([Out()] byte[] licenseName, ref int licenseNameSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicenseOwner([Out()] byte[] licenseOwner, ref int licenseOwnerSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicensePath([Out()] byte[] licensePath, ref int licensePathSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetLicenseType(out LicenseType documentLicenseType);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetModuleCount(out int count);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetModuleName(int index, [Out()] byte[] name, ref int nameSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetModuleValue(byte[] name, out int value);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetProductReference([Out()] byte[] productReference, ref int productReferenceSize);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_GetRemainingDays(out int remainingDays);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_Reactivate(byte[] hardwareCode, byte[] productReference, byte[] path);

		[DllImport("id3Document.dll", CallingConvention=CallingConvention.Cdecl)]
		internal static extern int id3DocumentLicense_ReactivateBuffer(byte[] hardwareCode, byte[] productReference, byte[] licenseFileBuffer, ref int licenseFileBufferSize);

		/// <summary>
		/// Because it is a static constructor, it runs before any static member is first touched,
		/// so DocumentAssembly.Initialize(null) comes ahead of every native license call made
		/// through this class.
		/// </summary>
		static DocumentLicense() {
			DocumentAssembly.Initialize(null);
		}

		/// <summary>
		/// Converts all six strings independently. Any of them may be null and is then sent as a
		/// null pointer; nothing here checks which ones the native call requires. Nothing is
		/// returned, and only the status is checked.
		/// </summary>
		public static void Activate(string hardwareCode, string login, string password, string productReference, string commentary, string path) {
			// Appending "\0" before encoding puts the terminator inside the array itself, because
			// the native side receives these arguments as byte pointers with no length.
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __login = (login != null) ? System.Text.Encoding.UTF8.GetBytes(login+"\0") : null;
			byte[] __password = (password != null) ? System.Text.Encoding.UTF8.GetBytes(password+"\0") : null;
			byte[] __productReference = (productReference != null) ? System.Text.Encoding.UTF8.GetBytes(productReference+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			byte[] __path = (path != null) ? System.Text.Encoding.UTF8.GetBytes(path+"\0") : null;
			int result = DocumentLicense.id3DocumentLicense_Activate(__hardwareCode, __login, __password, __productReference, __commentary, __path);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Same marshalling as Activate, with an activation key in place of login, password and
		/// product reference.
		/// </summary>
		public static void ActivateActivationKey(string hardwareCode, string activationKey, string commentary, string path) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __activationKey = (activationKey != null) ? System.Text.Encoding.UTF8.GetBytes(activationKey+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			byte[] __path = (path != null) ? System.Text.Encoding.UTF8.GetBytes(path+"\0") : null;
			int __result = DocumentLicense.id3DocumentLicense_ActivateActivationKey(__hardwareCode, __activationKey, __commentary, __path);
			if (__result != 0) {
				throw new DocumentException(__result);
			}
		}

		/// <summary>
		/// Returns the license file content as bytes instead of taking a path. A 2048-byte buffer
		/// is tried first. On status 0 the array is trimmed to the reported length, so 1500 bytes
		/// reported gives a 1500-byte array. On -1 a new array of the reported length is allocated
		/// and the call is repeated once. A second -1 or any other nonzero status throws.
		/// </summary>
		public static byte[] ActivateActivationKeyBuffer(string hardwareCode, string activationKey, string commentary) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __activationKey = (activationKey != null) ? System.Text.Encoding.UTF8.GetBytes(activationKey+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			// 2048 is only the first size tried; the length actually used comes back through the
			// ref argument.
			byte[] __result = new byte[2048];
			int __returnLicenseFileBufferSize = 2048;
			int result = DocumentLicense.id3DocumentLicense_ActivateActivationKeyBuffer(__hardwareCode, __activationKey, __commentary, __result, ref __returnLicenseFileBufferSize);
			if(result == 0) {
				Array.Resize(ref __result, __returnLicenseFileBufferSize);
			}
			// Second attempt after a -1 status. The fresh array has exactly the length the native
			// call reported, so no trim follows. Example: 2048 bytes tried, 3000 reported, and a
			// 3000-byte array is filled and returned.
			if(result == -1) {
				__result = new byte[__returnLicenseFileBufferSize];
				result = DocumentLicense.id3DocumentLicense_ActivateActivationKeyBuffer(__hardwareCode, __activationKey, __commentary, __result, ref __returnLicenseFileBufferSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __result;
		}

		/// <summary>
		/// Buffer counterpart of Activate, with the same string marshalling. The license content is
		/// returned as a byte array through the same sequence as ActivateActivationKeyBuffer: a
		/// 2048-byte first try, a trim on success and a single retry on -1.
		/// </summary>
		public static byte[] ActivateBuffer(string hardwareCode, string login, string password, string productReference, string commentary) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __login = (login != null) ? System.Text.Encoding.UTF8.GetBytes(login+"\0") : null;
			byte[] __password = (password != null) ? System.Text.Encoding.UTF8.GetBytes(password+"\0") : null;
			byte[] __productReference = (productReference != null) ? System.Text.Encoding.UTF8.GetBytes(productReference+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			byte[] __result = new byte[2048];
			int __returnLicenseFileBufferSize = 2048;
			int result = DocumentLicense.id3DocumentLicense_ActivateBuffer(__hardwareCode, __login, __password, __productReference, __commentary, __result, ref __returnLicenseFileBufferSize);
			if(result == 0) {
				Array.Resize(ref __result, __returnLicenseFileBufferSize);
			}
			if(result == -1) {
				__result = new byte[__returnLicenseFileBufferSize];
				result = DocumentLicense.id3DocumentLicense_ActivateBuffer(__hardwareCode, __login, __password, __productReference, __commentary, __result, ref __returnLicenseFileBufferSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __result;
		}

		/// <summary>
		/// Same as ActivateActivationKey but sends a serial key. The status is the only output.
		/// </summary>
		public static void ActivateSerialKey(string hardwareCode, string serialKey, string commentary, string path) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __serialKey = (serialKey != null) ? System.Text.Encoding.UTF8.GetBytes(serialKey+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			byte[] __path = (path != null) ? System.Text.Encoding.UTF8.GetBytes(path+"\0") : null;
			int result = DocumentLicense.id3DocumentLicense_ActivateSerialKey(__hardwareCode, __serialKey, __commentary, __path);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Serial-key form of the buffer activation. It uses the same 2048-byte first attempt, trim
		/// on status 0 and one retry sized by the reported length.
		/// </summary>
		public static byte[] ActivateSerialKeyBuffer(string hardwareCode, string serialKey, string commentary) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __serialKey = (serialKey != null) ? System.Text.Encoding.UTF8.GetBytes(serialKey+"\0") : null;
			byte[] __commentary = (commentary != null) ? System.Text.Encoding.UTF8.GetBytes(commentary+"\0") : null;
			byte[] __result = new byte[2048];
			int __returnLicenseFileBufferSize = 2048;
			int result = DocumentLicense.id3DocumentLicense_ActivateSerialKeyBuffer(__hardwareCode, __serialKey, __commentary, __result, ref __returnLicenseFileBufferSize);
			if(result == 0) {
				Array.Resize(ref __result, __returnLicenseFileBufferSize);
			}
			if(result == -1) {
				__result = new byte[__returnLicenseFileBufferSize];
				result = DocumentLicense.id3DocumentLicense_ActivateSerialKeyBuffer(__hardwareCode, __serialKey, __commentary, __result, ref __returnLicenseFileBufferSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __result;
		}

		/// <summary>
		/// Sends the path with IntPtr.Zero for the optional parameter. No value comes back, so
		/// success is signalled only by the absence of an exception.
		/// </summary>
		public static void CheckLicense(string licensePath) {
			byte[] __licensePath = (licensePath != null) ? System.Text.Encoding.UTF8.GetBytes(licensePath+"\0") : null;
			IntPtr __optionalParameter = IntPtr.Zero;
			int result = DocumentLicense.id3DocumentLicense_CheckLicense(__licensePath, __optionalParameter);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Checks license bytes already in memory. A null array is sent with length 0.
		/// </summary>
		public static void CheckLicenseBuffer(byte[] licenseData) {
			IntPtr __optionalParameter = IntPtr.Zero;
			// The length is taken from the whole array, so every byte of licenseData is sent.
			int __licenseDataSize = (licenseData != null) ? licenseData.Length : 0;
			int result = DocumentLicense.id3DocumentLicense_CheckLicenseBuffer(licenseData, __licenseDataSize, __optionalParameter);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Starts from a 16-byte challenge buffer. On success the array is cut to the reported
		/// size, so 8 reported gives 8 bytes. On -1 the array is reallocated to the reported size
		/// and the call is repeated once, after which any nonzero status throws.
		/// </summary>
		public static byte[] CheckLicenseBufferWithCard(byte[] licenseData) {
			int __licenseDataSize = (licenseData != null) ? licenseData.Length : 0;
			byte[] __challengeR1 = new byte[16];
			int __challengeR1Size = 16;
			int result = DocumentLicense.id3DocumentLicense_CheckLicenseBufferWithCard(licenseData, __licenseDataSize, __challengeR1, ref __challengeR1Size);
			if(result == 0) {
				Array.Resize(ref __challengeR1, __challengeR1Size);
			}
			if(result == -1) {
				__challengeR1 = new byte[__challengeR1Size];
				result = DocumentLicense.id3DocumentLicense_CheckLicenseBufferWithCard(licenseData, __licenseDataSize, __challengeR1, ref __challengeR1Size);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __challengeR1;
		}

		/// <summary>
		/// Path form of CheckLicenseBufferWithCard. It uses the same 16-byte first attempt, trim on
		/// success and single retry on -1.
		/// </summary>
		public static byte[] CheckLicenseWithCard(string licensePath) {
			byte[] __licensePath = (licensePath != null) ? System.Text.Encoding.UTF8.GetBytes(licensePath+"\0") : null;
			byte[] __returnChallengeR1 = new byte[16];
			int __returnChallengeR1Size = 16;
			int result = DocumentLicense.id3DocumentLicense_CheckLicenseWithCard(__licensePath, __returnChallengeR1, ref __returnChallengeR1Size);
			if(result == 0) {
				Array.Resize(ref __returnChallengeR1, __returnChallengeR1Size);
			}
			if(result == -1) {
				__returnChallengeR1 = new byte[__returnChallengeR1Size];
				result = DocumentLicense.id3DocumentLicense_CheckLicenseWithCard(__licensePath, __returnChallengeR1, ref __returnChallengeR1Size);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __returnChallengeR1;
		}

		/// <summary>
		/// Status-only check of one module name. A nonzero status throws, so a normal return is the
		/// only positive outcome.
		/// </summary>
		public static void CheckModule(string moduleName) {
			byte[] __moduleName = (moduleName != null) ? System.Text.Encoding.UTF8.GetBytes(moduleName+"\0") : null;
			int result = DocumentLicense.id3DocumentLicense_CheckModule(__moduleName);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Sends the cryptogram with its full array length; a null array is sent with length 0.
		/// </summary>
		public static void FinalizeCheckLicenseWithCard(byte[] cryptogram) {
			int __cryptogramSize = (cryptogram != null) ? cryptogram.Length : 0;
			int result = DocumentLicense.id3DocumentLicense_FinalizeCheckLicenseWithCard(cryptogram, __cryptogramSize);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Text getter pattern shared by the string-returning methods below. A 256-byte buffer is
		/// tried first, with one retry sized by the reported length on -1. The first size bytes are
		/// then copied into an exactly sized array and decoded as UTF-8. There is no Array.Resize
		/// here; the copy does the trimming. For example, 10 bytes reported out of 256 yields a
		/// string built from those 10 bytes.
		/// </summary>
		public static string GetExpiryDate() {
			byte[] __expiryDate = new byte[256];
			int __expiryDateSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetExpiryDate(__expiryDate, ref __expiryDateSize);
			if(result == -1) {
				__expiryDate = new byte[__expiryDateSize];
				result = DocumentLicense.id3DocumentLicense_GetExpiryDate(__expiryDate, ref __expiryDateSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __expiryDateBis = new byte[__expiryDateSize];
			Array.Copy(__expiryDate, 0, __expiryDateBis, 0, __expiryDateSize);
			return System.Text.Encoding.UTF8.GetString(__expiryDateBis, 0,__expiryDateSize);
		}

		/// <summary>
		/// externalDrivePath defaults to null and is then passed as a null pointer.
		/// hardwareCodeType is passed through unchanged to both calls. The method follows the
		/// 256-byte try, single retry and exact-length decode described for GetExpiryDate.
		/// </summary>
		public static string GetExternalDriveHardwareCode(LicenseHardwareCodeType hardwareCodeType, string externalDrivePath = null) {
			byte[] __code = new byte[256];
			int __codeSize = 256;
			byte[] __externalDrivePath = (externalDrivePath != null) ? System.Text.Encoding.UTF8.GetBytes(externalDrivePath+"\0") : null;
			int result = DocumentLicense.id3DocumentLicense_GetExternalDriveHardwareCode(hardwareCodeType, __code, ref __codeSize, __externalDrivePath);
			if(result == -1) {
				__code = new byte[__codeSize];
				result = DocumentLicense.id3DocumentLicense_GetExternalDriveHardwareCode(hardwareCodeType, __code, ref __codeSize, __externalDrivePath);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __codeBis = new byte[__codeSize];
			Array.Copy(__code, 0, __codeBis, 0, __codeSize);
			return System.Text.Encoding.UTF8.GetString(__codeBis, 0,__codeSize);
		}

		/// <summary>
		/// Same sequence, with IntPtr.Zero as the optional parameter in both calls. The retry
		/// therefore repeats the first call exactly, apart from the larger buffer.
		/// </summary>
		public static string GetHostHardwareCode(LicenseHardwareCodeType hardwareCodeType) {
			byte[] __code = new byte[256];
			int __codeSize = 256;
			IntPtr __optionalParameter = IntPtr.Zero;
			int result = DocumentLicense.id3DocumentLicense_GetHostHardwareCode(hardwareCodeType, __code, ref __codeSize, __optionalParameter);
			if(result == -1) {
				__code = new byte[__codeSize];
				result = DocumentLicense.id3DocumentLicense_GetHostHardwareCode(hardwareCodeType, __code, ref __codeSize, __optionalParameter);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __codeBis = new byte[__codeSize];
			Array.Copy(__code, 0, __codeBis, 0, __codeSize);
			return System.Text.Encoding.UTF8.GetString(__codeBis, 0,__codeSize);
		}

		/// <summary>
		/// Uses the same 256-byte first buffer, one retry on -1 and exact-length UTF-8 decode as
		/// GetExpiryDate.
		/// </summary>
		public static string GetLicenseFileHardwareCode() {
			byte[] __licenseFileHardwareCode = new byte[256];
			int __licenseFileHardwareCodeSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetLicenseFileHardwareCode(__licenseFileHardwareCode, ref __licenseFileHardwareCodeSize);
			if(result == -1) {
				__licenseFileHardwareCode = new byte[__licenseFileHardwareCodeSize];
				result = DocumentLicense.id3DocumentLicense_GetLicenseFileHardwareCode(__licenseFileHardwareCode, ref __licenseFileHardwareCodeSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __licenseFileHardwareCodeBis = new byte[__licenseFileHardwareCodeSize];
			Array.Copy(__licenseFileHardwareCode, 0, __licenseFileHardwareCodeBis, 0, __licenseFileHardwareCodeSize);
			return System.Text.Encoding.UTF8.GetString(__licenseFileHardwareCodeBis, 0,__licenseFileHardwareCodeSize);
		}

		/// <summary>
		/// Reads the serial text with the shared 256-byte, retry-once pattern; only the reported
		/// byte count is decoded.
		/// </summary>
		public static string GetLicenseFileSerial() {
			byte[] __licenseFileSerial = new byte[256];
			int __licenseFileSerialSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetLicenseFileSerial(__licenseFileSerial, ref __licenseFileSerialSize);
			if(result == -1) {
				__licenseFileSerial = new byte[__licenseFileSerialSize];
				result = DocumentLicense.id3DocumentLicense_GetLicenseFileSerial(__licenseFileSerial, ref __licenseFileSerialSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __licenseFileSerialBis = new byte[__licenseFileSerialSize];
			Array.Copy(__licenseFileSerial, 0, __licenseFileSerialBis, 0, __licenseFileSerialSize);
			return System.Text.Encoding.UTF8.GetString(__licenseFileSerialBis, 0,__licenseFileSerialSize);
		}

		/// <summary>
		/// Same buffer handling as the other text getters: 256 bytes first, one resize on -1, and a
		/// decode of the reported length.
		/// </summary>
		public static string GetLicenseName() {
			byte[] __licenseName = new byte[256];
			int __licenseNameSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetLicenseName(__licenseName, ref __licenseNameSize);
			if(result == -1) {
				__licenseName = new byte[__licenseNameSize];
				result = DocumentLicense.id3DocumentLicense_GetLicenseName(__licenseName, ref __licenseNameSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __licenseNameBis = new byte[__licenseNameSize];
			Array.Copy(__licenseName, 0, __licenseNameBis, 0, __licenseNameSize);
			return System.Text.Encoding.UTF8.GetString(__licenseNameBis, 0,__licenseNameSize);
		}

		/// <summary>
		/// Owner text is fetched with the shared 256-byte try and single retry, then decoded from
		/// exactly the reported length.
		/// </summary>
		public static string GetLicenseOwner() {
			byte[] __licenseOwner = new byte[256];
			int __licenseOwnerSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetLicenseOwner(__licenseOwner, ref __licenseOwnerSize);
			if(result == -1) {
				__licenseOwner = new byte[__licenseOwnerSize];
				result = DocumentLicense.id3DocumentLicense_GetLicenseOwner(__licenseOwner, ref __licenseOwnerSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __licenseOwnerBis = new byte[__licenseOwnerSize];
			Array.Copy(__licenseOwner, 0, __licenseOwnerBis, 0, __licenseOwnerSize);
			return System.Text.Encoding.UTF8.GetString(__licenseOwnerBis, 0,__licenseOwnerSize);
		}

		/// <summary>
		/// The path text comes back through the same 256-byte first attempt and one retry. Only the
		/// reported bytes are decoded.
		/// </summary>
		public static string GetLicensePath() {
			byte[] __licensePath = new byte[256];
			int __licensePathSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetLicensePath(__licensePath, ref __licensePathSize);
			if(result == -1) {
				__licensePath = new byte[__licensePathSize];
				result = DocumentLicense.id3DocumentLicense_GetLicensePath(__licensePath, ref __licensePathSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __licensePathBis = new byte[__licensePathSize];
			Array.Copy(__licensePath, 0, __licensePathBis, 0, __licensePathSize);
			return System.Text.Encoding.UTF8.GetString(__licensePathBis, 0,__licensePathSize);
		}

		/// <summary>
		/// The out value is returned only when the status is 0; otherwise the exception is thrown
		/// before it is read.
		/// </summary>
		public static LicenseType GetLicenseType() {
			int result;
			LicenseType __documentLicenseType;
			result = DocumentLicense.id3DocumentLicense_GetLicenseType(out __documentLicenseType);
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __documentLicenseType;
		}

		/// <summary>
		/// Returns the count only after a zero status. No buffer is involved, so there is no -1
		/// retry.
		/// </summary>
		public static int GetModuleCount() {
			int result, __count;
			result = DocumentLicense.id3DocumentLicense_GetModuleCount(out __count);
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __count;
		}

		/// <summary>
		/// The index goes to the native call unchecked here, and an index the native call rejects
		/// surfaces as a DocumentException. Both attempts use the same index, and the name is
		/// decoded with the 256-byte, retry-once pattern.
		/// </summary>
		public static string GetModuleName(int index) {
			byte[] __name = new byte[256];
			int __nameSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetModuleName(index, __name, ref __nameSize);
			if(result == -1) {
				__name = new byte[__nameSize];
				result = DocumentLicense.id3DocumentLicense_GetModuleName(index, __name, ref __nameSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __nameBis = new byte[__nameSize];
			Array.Copy(__name, 0, __nameBis, 0, __nameSize);
			return System.Text.Encoding.UTF8.GetString(__nameBis, 0,__nameSize);
		}

		/// <summary>
		/// The name is converted to NUL-terminated UTF-8 inline, and a null name is sent as null.
		/// There is no -1 retry, because the result is a single int.
		/// </summary>
		public static int GetModuleValue(string name) {
			int result, __value;
			result = DocumentLicense.id3DocumentLicense_GetModuleValue((name != null) ? System.Text.Encoding.UTF8.GetBytes(name+"\0") : null, out __value);
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __value;
		}

		public static string GetProductReference() {
			byte[] __productReference = new byte[256];
			int __productReferenceSize = 256;
			int result = DocumentLicense.id3DocumentLicense_GetProductReference(__productReference, ref __productReferenceSize);
			if(result == -1) {
				__productReference = new byte[__productReferenceSize];
				result = DocumentLicense.id3DocumentLicense_GetProductReference(__productReference, ref __productReferenceSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			byte[] __productReferenceBis = new byte[__productReferenceSize];
			Array.Copy(__productReference, 0, __productReferenceBis, 0, __productReferenceSize);
			return System.Text.Encoding.UTF8.GetString(__productReferenceBis, 0,__productReferenceSize);
		}

		/// <summary>
		/// Returns the native count as given, with no clamping. Whatever int the native side
		/// reports, zero or negative included, passes through.
		/// </summary>
		public static int GetRemainingDays() {
			int result, __remainingDays;
			result = DocumentLicense.id3DocumentLicense_GetRemainingDays(out __remainingDays);
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __remainingDays;
		}

		/// <summary>
		/// Path form of reactivation. The three strings are each optional at this layer and are
		/// sent as null pointers when null, and the status is the only output.
		/// </summary>
		public static void Reactivate(string hardwareCode, string productReference, string path) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __productReference = (productReference != null) ? System.Text.Encoding.UTF8.GetBytes(productReference+"\0") : null;
			byte[] __path = (path != null) ? System.Text.Encoding.UTF8.GetBytes(path+"\0") : null;
			int result = DocumentLicense.id3DocumentLicense_Reactivate(__hardwareCode, __productReference, __path);
			if(result != 0) {
				throw new DocumentException(result);
			}
		}

		/// <summary>
		/// Returns the reactivated license content as bytes. It uses the same 2048-byte first
		/// attempt, trim on status 0 and single retry on -1 as the other Buffer methods.
		/// </summary>
		public static byte[] ReactivateBuffer(string hardwareCode, string productReference) {
			byte[] __hardwareCode = (hardwareCode != null) ? System.Text.Encoding.UTF8.GetBytes(hardwareCode+"\0") : null;
			byte[] __productReference = (productReference != null) ? System.Text.Encoding.UTF8.GetBytes(productReference+"\0") : null;
			byte[] __result = new byte[2048];
			int __returnLicenseFileBufferSize = 2048;
			int result = DocumentLicense.id3DocumentLicense_ReactivateBuffer(__hardwareCode, __productReference, __result, ref __returnLicenseFileBufferSize);
			if(result == 0) {
				Array.Resize(ref __result, __returnLicenseFileBufferSize);
			}
			if(result == -1) {
				__result = new byte[__returnLicenseFileBufferSize];
				result = DocumentLicense.id3DocumentLicense_ReactivateBuffer(__hardwareCode, __productReference, __result, ref __returnLicenseFileBufferSize);
			}
			if(result != 0) {
				throw new DocumentException(result);
			}
			return __result;
		}
	}
}
