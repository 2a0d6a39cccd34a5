using System;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix.Document
{
	// Image class used by the Document SDK
	public class DocumentImage : IDisposable
	{
		/// <summary>
		/// As in the reader, every import is Cdecl and returns 0 on success. The wrapper methods
		/// turn any other status into a DocumentException.
		/// </summary>
		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Initialize), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Initialize(out IntPtr phDocumentImage);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Dispose), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Dispose(out IntPtr phDocumentImage);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_CopyTo), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_CopyTo(IntPtr hDocumentImageSrc, IntPtr hDocumentImageDst);

		/// <summary>
		/// dataSize is passed by reference because it is both an input and an output. GetData and
		/// ToBuffer read it back as the required length after a -1 status.
		/// </summary>
		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetData), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetData(IntPtr hdocumentImage, byte[] data, ref int dataSize);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetHeight), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetHeight(IntPtr hdocumentImage, out int height);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetPixelDepth), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetPixelDepth(IntPtr hdocumentImage, out int pixelDepth);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetPixelFormat), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetPixelFormat(IntPtr hdocumentImage, out PixelFormat pixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetStride), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetStride(IntPtr hdocumentImage, out int stride);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetWidth), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetWidth(IntPtr hdocumentImage, out int width);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Compare), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Compare(IntPtr hdocumentImage, IntPtr hcmpDocumentImage, out float result);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_CorrectGamma), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_CorrectGamma(IntPtr hdocumentImage, int contrast, int brightness, float gamma);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Crop), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Crop(IntPtr hdocumentImage, int left, int top, int width, int height, IntPtr hdocumentImageCrop);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Downscale), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Downscale(IntPtr hdocumentImage, int maxSize, out float scaleRatio);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_DownscaleTo), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_DownscaleTo(IntPtr hdocumentImage, IntPtr hdstDocumentImage, int maxSize, out float scaleRatio);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ExtractRoi), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ExtractRoi(IntPtr hdocumentImage, ref Rectangle bounds, IntPtr hdocumentImageRoi);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ExtractRoiWithColor), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ExtractRoiWithColor(IntPtr hdocumentImage, ref Rectangle bounds, int colorRed, int colorGreen, int colorBlue, IntPtr hdocumentImageRoi);

		/// <summary>
		/// Without a MarshalAs attribute, these bool parameters marshal as 4-byte Win32 BOOL
		/// values.
		/// </summary>
		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Flip), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Flip(IntPtr hdocumentImage, bool flipHorizontally, bool flipVertically);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_FlipTo), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_FlipTo(IntPtr hdocumentImage, bool flipHorizontally, bool flipVertically, IntPtr hdstDocumentImage);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_FromBuffer), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_FromBuffer(IntPtr hdocumentImage, byte[] data, int dataSize, PixelFormat pixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_FromFile), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_FromFile(IntPtr hdocumentImage, byte[] filepath, PixelFormat pixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_FromRawBuffer), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_FromRawBuffer(IntPtr hdocumentImage, byte[] pixels, int pixelsSize, int width, int height, int stride, PixelFormat srcPixelFormat, PixelFormat dstPixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_FromYuvPlanes), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_FromYuvPlanes(IntPtr hdocumentImage, byte[] yPlane, int yPlaneSize, byte[] uPlane, int uPlaneSize, byte[] vPlane, int vPlaneSize, int yWidth, int yHeight, int uvPixelStride, int uvRowStride, PixelFormat dstPixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_GetPixels), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_GetPixels(IntPtr hdocumentImage, out IntPtr pixels);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Pad), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Pad(IntPtr hdocumentImage, int top, int left, int bottom, int right, int colorRed, int colorGreen, int colorBlue);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Reallocate), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Reallocate(IntPtr hdocumentImage, int width, int height, PixelFormat pixelFormat);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Resize), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Resize(IntPtr hdocumentImage, int width, int height);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ResizeTo), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ResizeTo(IntPtr hdocumentImage, int width, int height, IntPtr hdstDocumentImage);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Rotate), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Rotate(IntPtr hdocumentImage, int angle);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_RotateTo), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_RotateTo(IntPtr hdocumentImage, int angle, IntPtr hdstDocumentImage);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Set), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Set(IntPtr hdocumentImage, int width, int height, PixelFormat pixelFormat, IntPtr pixels);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ToBuffer), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ToBuffer(IntPtr hdocumentImage, ImageFormat documentImageFormat, float compressionLevel, byte[] data, ref int dataSize);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ToBufferObject), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ToBufferObject(IntPtr hdocumentImage, ImageFormat documentImageFormat, float compressionLevel, IntPtr hbuffer);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ToFile), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ToFile(IntPtr hdocumentImage, byte[] filepath, float compressionLevel);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_ToRawBuffer), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_ToRawBuffer(IntPtr hdocumentImage, PixelFormat pixelFormat, IntPtr hbuffer);

		[DllImport("id3Document.dll", EntryPoint = nameof(id3DocumentImage_Transpose), CallingConvention = CallingConvention.Cdecl)]
		internal static extern int id3DocumentImage_Transpose(IntPtr hdocumentImage);

		/// <summary>
		/// The static constructor runs once, so DocumentAssembly.Initialize always completes before
		/// any native call made through this class.
		/// </summary>
		static DocumentImage()
		{
			DocumentAssembly.Initialize(null);
		}

		protected IntPtr handle = IntPtr.Zero;
		protected bool disposable = true;

		/// <summary>
		/// Creates an image instance
		/// </summary>
		public DocumentImage()
		{
			int ret = id3DocumentImage_Initialize(out handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		/// Attach an existing image instance from handle
		/// </summary>
		public DocumentImage(IntPtr handle)
		{
			this.handle = handle;
			// Only a zero handle is marked disposable here. An attached non-zero handle is never
			// freed by this object, so ownership and lifetime stay with the caller.
			disposable = handle == IntPtr.Zero;
		}

		/// <summary>
		/// Frees an image instance
		/// </summary>
		public void Dispose()
		{
			if (disposable)
			{
				id3DocumentImage_Dispose(out handle);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Frees an owned native image if Dispose was never called. Dispose suppresses this
		/// finalizer once the instance has been freed.
		/// </summary>
		~DocumentImage()
		{
			Dispose();
		}

		#region Clone
		/// <summary>
		/// Returns a copy of image instance
		/// </summary>
		public object Clone()
		{
			// The clone owns a separate native instance that CopyTo fills, so it is disposed
			// independently of this image. If CopyTo fails, the clone is dropped and freed only by
			// its finalizer.
			DocumentImage cloned = new DocumentImage();
			int ret = id3DocumentImage_CopyTo(handle, cloned.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return cloned;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the internal handle
		/// </summary>
		public IntPtr Handle
		{ get { return handle; } }

		/// <summary>
		/// Gets the pixel data
		/// </summary>
		public byte[] Data
		{ get { return GetData(); } }

		/// <summary>
		/// Gets the height of the image
		/// </summary>
		public int Height
		{ get { return GetHeight(); } }

		/// <summary>
		/// Gets the pixel depth
		/// </summary>
		public int PixelDepth
		{ get { return GetPixelDepth(); } }

		/// <summary>
		/// Gets the pixel format
		/// </summary>
		public PixelFormat PixelFormat
		{ get { return GetPixelFormat(); } }

		/// <summary>
		/// Gets the stride of the image
		/// </summary>
		public int Stride
		{ get { return GetStride(); } }

		/// <summary>
		/// Gets the width of the image
		/// </summary>
		public int Width
		{ get { return GetWidth(); } }
		#endregion

		#region Internal Properties
		// Returns a byte array containing the pixel data
		protected byte[] GetData()
		{
			// This is a two-call size query. The first call passes no buffer and a size of -1. A
			// -1 status means dataSize now holds the length the native side needs.
			byte[] data = null;
			int dataSize = -1;
			int ret = id3DocumentImage_GetData(handle, data, ref dataSize);
			if (ret == -1)
			{
				// The array is sized exactly to the reported length before the second call fills
				// it.
				data = new byte[dataSize];
				ret = id3DocumentImage_GetData(handle, data, ref dataSize);
			}
			// Any status other than 0 after either call is raised. If the first call already
			// returns 0, data stays null and null is returned.
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return data;
		}

		// Returns an integer containing the height of the image
		protected int GetHeight()
		{
			int ret, height;
			// Each size and format getter queries the native image on every call and nothing is
			// cached. Values therefore reflect any in-place resize, rotate, pad or reallocate done
			// before the read.
			ret = id3DocumentImage_GetHeight(handle, out height);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return height;
		}

		// Returns an integer containing the pixel depth
		protected int GetPixelDepth()
		{
			int ret, pixelDepth;
			ret = id3DocumentImage_GetPixelDepth(handle, out pixelDepth);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return pixelDepth;
		}

		// Returns the pixel format
		protected PixelFormat GetPixelFormat()
		{
			int ret;
			PixelFormat pixelFormat;
			ret = id3DocumentImage_GetPixelFormat(handle, out pixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return pixelFormat;
		}

		// Returns an integer containing the stride of the image
		protected int GetStride()
		{
			int ret, stride;
			ret = id3DocumentImage_GetStride(handle, out stride);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return stride;
		}

		// Returns an integer containing the width of the image
		protected int GetWidth()
		{
			int ret, width;
			ret = id3DocumentImage_GetWidth(handle, out width);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return width;
		}
		#endregion

		/// <summary>
		///Computes a distance between two images
		/// </summary>
		/// <param name="cmpDocumentImage">second image to compare with</param>
		/// <returns>Distance distribution between two images,which is a real non-negative number less than 1. The bigger it is, the more different the images are. The distribution 0 means the images are identical.</returns>
		public float Compare(DocumentImage cmpDocumentImage)
		{
			int ret;
			float result;
			// A null cmpDocumentImage throws NullReferenceException here, before any native call.
			ret = id3DocumentImage_Compare(handle, cmpDocumentImage.Handle, out result);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return result;
		}

		/// <summary>
		///Corrects image gamma, brightness and contrast
		/// </summary>
		/// <param name="contrast">contrast value, -100(min) ~ 100(max); 0 - no change</param>
		/// <param name="brightness">brightness value, -100(min) ~ 100(max); 0 - no change</param>
		/// <param name="gamma">gamma value, greater than 0; 1 - no change</param>
		public void CorrectGamma(int contrast, int brightness, float gamma)
		{
			int ret = id3DocumentImage_CorrectGamma(handle, contrast, brightness, gamma);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Crops the image using the specified rectangle
		/// </summary>
		/// <param name="left">cropped rectangle left</param>
		/// <param name="top">cropped rectangle top</param>
		/// <param name="width">cropped rectangle width</param>
		/// <param name="height">cropped rectangle height</param>
		/// <returns>cropped image</returns>
		public DocumentImage Crop(int left, int top, int width, int height)
		{
			// The result is a new owned image that the caller must dispose. On failure it is not
			// returned and is freed only by its finalizer. The same holds for ExtractRoi and the
			// static loaders.
			DocumentImage cropped = new DocumentImage();
			int ret = id3DocumentImage_Crop(handle, left, top, width, height, cropped.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return cropped;
		}

		/// <summary>
		///Downscales the image inplace based on a maximum size
		/// </summary>
		/// <param name="maxSize">maximum allowed size. The maximum size is either the width or the height of the image. Both of them are inspected.</param>
		/// <returns>resizing ratio</returns>
		public float Downscale(int maxSize)
		{
			int ret;
			float scaleRatio;
			ret = id3DocumentImage_Downscale(handle, maxSize, out scaleRatio);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return scaleRatio;
		}

		/// <summary>
		///Downscales the image to a specified image based on a maximum size
		/// </summary>
		/// <param name="dstDocumentImage">resized image to receive the result</param>
		/// <param name="maxSize">maximum allowed size. The maximum size is either the width or the height of the image. Both of them are inspected.</param>
		/// <returns>resizing ratio</returns>
		public float DownscaleTo(DocumentImage dstDocumentImage, int maxSize)
		{
			int ret;
			float scaleRatio;
			// dstDocumentImage must already exist, because only its handle is passed. The caller
			// creates it, keeps it, and disposes it.
			ret = id3DocumentImage_DownscaleTo(handle, dstDocumentImage.Handle, maxSize, out scaleRatio);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return scaleRatio;
		}

		/// <summary>
		///Extracts image ROI bounding rectangle with transparent color
		/// </summary>
		/// <param name="bounds">containing ROI points</param>
		/// <returns>New image; the extracted ROI is placed against the same location but all other pixels is transparent.</returns>
		public DocumentImage ExtractRoi(Rectangle bounds)
		{
			DocumentImage extractedRoi = new DocumentImage();
			// bounds is passed by reference because the native function takes a pointer to the
			// rectangle.
			int ret = id3DocumentImage_ExtractRoi(handle, ref bounds, extractedRoi.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return extractedRoi;
		}

		/// <summary>
		///Extracts image ROI bounding rectangle with specified color
		/// </summary>
		/// <param name="bounds">The rectangle bounding ROI.</param>
		/// <param name="colorRed">The red color component specified that will be filled with all other pixels.</param>
		/// <param name="colorGreen">The green color component specified that will be filled with all other pixels.</param>
		/// <param name="colorBlue">The blue color component specified that will be filled with all other pixels.</param>
		/// <returns>New image; the extracted ROI is placed against the same location but all other pixels is filled with specified color.</returns>
		public DocumentImage ExtractRoiWithColor(Rectangle bounds, int colorRed, int colorGreen, int colorBlue)
		{
			DocumentImage extractedRoi = new DocumentImage();
			int ret = id3DocumentImage_ExtractRoiWithColor(handle, ref bounds, colorRed, colorGreen, colorBlue, extractedRoi.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return extractedRoi;
		}

		/// <summary>
		///Flips the image inplace about the horizontal, vertical or both axes
		/// </summary>
		/// <param name="flipHorizontally">perform horizontal flipping TRUE or not FALSE</param>
		/// <param name="flipVertically">perform vertical flipping TRUE or not FALSE</param>
		public void Flip(bool flipHorizontally, bool flipVertically)
		{
			int ret = id3DocumentImage_Flip(handle, flipHorizontally, flipVertically);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Flips the image about the horizontal, vertical or both axes
		/// </summary>
		/// <param name="flipHorizontally">perform horizontal flipping TRUE or not FALSE</param>
		/// <param name="flipVertically">perform vertical flipping TRUE or not FALSE</param>
		/// <param name="dstDocumentImage">flipped image</param>
		public void FlipTo(bool flipHorizontally, bool flipVertically, DocumentImage dstDocumentImage)
		{
			int ret = id3DocumentImage_FlipTo(handle, flipHorizontally, flipVertically, dstDocumentImage.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Loads an image from provided buffer
		/// </summary>
		/// <param name="data">compressed data</param>
		/// <param name="pixelFormat">required pixel format of an image instance to be loaded</param>
		/// <returns>image</returns>
		public static DocumentImage FromBuffer(byte[] data, PixelFormat pixelFormat)
		{
			DocumentImage image = new DocumentImage();
			// The size is taken from data.Length, so it always matches the array that is passed.
			// Null data passes a null pointer with a size of 0.
			int ret = id3DocumentImage_FromBuffer(image.Handle, data, data != null ? data.Length : 0, pixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return image;
		}

		/// <summary>
		///Loads an image from provided file
		/// </summary>
		/// <param name="filepath">path to the file</param>
		/// <param name="pixelFormat">required pixel format of an image instance to be loaded</param>
		/// <returns>image</returns>
		public static DocumentImage FromFile(string filepath, PixelFormat pixelFormat)
		{
			DocumentImage image = new DocumentImage();
			// Default DllImport string marshalling would use the ANSI code page, so the path is
			// encoded to UTF-8 by hand and NUL-terminated. For example, "a.png" becomes 6 bytes,
			// and a non-ASCII character takes two or more bytes. A null path passes a null
			// pointer.
			byte[] filepath_bytes = filepath != null ? Encoding.UTF8.GetBytes(filepath + "\0") : null;
			int ret = id3DocumentImage_FromFile(image.Handle, filepath_bytes, pixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return image;
		}

		/// <summary>
		///Fills an image from raw buffer
		/// </summary>
		/// <param name="pixels">Raw pixel data</param>
		/// <param name="width">Image width</param>
		/// <param name="height">Image height</param>
		/// <param name="stride">Input image stride</param>
		/// <param name="srcPixelFormat">Input image pixel format</param>
		/// <param name="dstPixelFormat">Required pixel format of an image instance to be created from raw pixels</param>
		/// <returns>image</returns>
		public static DocumentImage FromRawBuffer(byte[] pixels, int width, int height, int stride, PixelFormat srcPixelFormat, PixelFormat dstPixelFormat)
		{
			DocumentImage image = new DocumentImage();
			// pixels.Length is passed as the buffer size. Width, height and stride describe the
			// layout inside that buffer. Rows lie stride bytes apart, so a 100x50 image with
			// stride 300 spans 300 * 50 = 15000 bytes.
			int ret = id3DocumentImage_FromRawBuffer(image.Handle, pixels, pixels != null ? pixels.Length : 0, width, height, stride, srcPixelFormat, dstPixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return image;
		}

		/// <summary>
		///Creates and fills an image from raw YUV metadata
		/// </summary>
		/// <param name="yPlane">Y plane data</param>
		/// <param name="uPlane">U plane data</param>
		/// <param name="vPlane">V plane data</param>
		/// <param name="yWidth">Image width</param>
		/// <param name="yHeight">Image height</param>
		/// <param name="uvPixelStride">uv pixel stride</param>
		/// <param name="uvRowStride">uv row stride</param>
		/// <param name="dstPixelFormat">Required pixel format of an image instance to be created from yuv metadata</param>
		/// <returns>image</returns>
		public static DocumentImage FromYuvPlanes(byte[] yPlane, byte[] uPlane, byte[] vPlane, int yWidth, int yHeight, int uvPixelStride, int uvRowStride, PixelFormat dstPixelFormat)
		{
			DocumentImage image = new DocumentImage();
			// Each plane is passed with its own length, and a null plane becomes a null pointer
			// with length 0. uvPixelStride is the byte step between neighbouring chroma samples,
			// and uvRowStride is the step between chroma rows.
			int ret = id3DocumentImage_FromYuvPlanes(image.Handle, yPlane, (yPlane != null ? yPlane.Length : 0), uPlane, (uPlane != null ? uPlane.Length : 0), vPlane, (vPlane != null ? vPlane.Length : 0), yWidth, yHeight, uvPixelStride, uvRowStride, dstPixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return image;
		}

		/// <summary>
		///Gets pointer to the image pixels
		/// </summary>
		/// <returns>pixels</returns>
		public IntPtr GetPixels()
		{
			int ret;
			IntPtr pixels;
			// The returned pointer is not copied into managed memory. It is only meaningful while
			// this image's native instance exists, so keep the image alive and undisposed while
			// using it.
			ret = id3DocumentImage_GetPixels(handle, out pixels);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return pixels;
		}

		/// <summary>
		///Pads an image inplace making image dimensions multiple to a specified values
		/// </summary>
		/// <param name="top">Top pad value</param>
		/// <param name="left">Left pad value</param>
		/// <param name="bottom">Bottom pad value</param>
		/// <param name="right">Right pad value</param>
		/// <param name="colorRed">The red color component specified that will be filled with all pad pixels</param>
		/// <param name="colorGreen">The green color component specified that will be filled with all pad pixels</param>
		/// <param name="colorBlue">The blue color component specified that will be filled with all pad pixels</param>
		public void Pad(int top, int left, int bottom, int right, int colorRed, int colorGreen, int colorBlue)
		{
			int ret = id3DocumentImage_Pad(handle, top, left, bottom, right, colorRed, colorGreen, colorBlue);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Reallocates image pixels; previous pixel data is released.
		/// </summary>
		/// <param name="width">image width</param>
		/// <param name="height">image height</param>
		/// <param name="pixelFormat">pixel format</param>
		public void Reallocate(int width, int height, PixelFormat pixelFormat)
		{
			// Per the summary the previous pixel data is released, so any pointer obtained from
			// GetPixels before this call must not be used afterwards.
			int ret = id3DocumentImage_Reallocate(handle, width, height, pixelFormat);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Resizes the image inplace
		/// </summary>
		/// <param name="width">new image width</param>
		/// <param name="height">new image height</param>
		public void Resize(int width, int height)
		{
			// The width and height given here are taken as the new size. To keep proportions,
			// scale both by the same factor: for example, 400x300 resized to width 200 needs
			// height 150.
			int ret = id3DocumentImage_Resize(handle, width, height);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Resizes the image to a specified image
		/// </summary>
		/// <param name="width">new image width</param>
		/// <param name="height">new image height</param>
		/// <param name="dstDocumentImage">resized image</param>
		public void ResizeTo(int width, int height, DocumentImage dstDocumentImage)
		{
			int ret = id3DocumentImage_ResizeTo(handle, width, height, dstDocumentImage.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Rotates the clockwise by a multiple of 90 degree
		/// </summary>
		/// <param name="angle">angle in degrees, multiple by 90</param>
		public void Rotate(int angle)
		{
			// A rotation of 90 or 270 degrees swaps the two dimensions, so a 640x480 image becomes
			// 480x640. Re-read Width and Height afterwards.
			int ret = id3DocumentImage_Rotate(handle, angle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Rotates the image to a specified images
		/// </summary>
		/// <param name="angle">angle in degrees, multiple by 90</param>
		/// <param name="dstDocumentImage">rotated image</param>
		public void RotateTo(int angle, DocumentImage dstDocumentImage)
		{
			int ret = id3DocumentImage_RotateTo(handle, angle, dstDocumentImage.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Creates an image and fills it with given data. Data is copied to a new buffer.
		/// </summary>
		/// <param name="width">image width</param>
		/// <param name="height">image height</param>
		/// <param name="pixelFormat">image pixel format</param>
		/// <param name="pixels">pixels array</param>
		/// <returns>image</returns>
		public static DocumentImage Set(int width, int height, PixelFormat pixelFormat, IntPtr pixels)
		{
			DocumentImage image = new DocumentImage();
			// Per the summary the pixels are copied into a new buffer, so the caller's memory may
			// be released once this returns. It must hold at least height rows of the given format
			// when the call is made.
			int ret = id3DocumentImage_Set(image.Handle, width, height, pixelFormat, pixels);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return image;
		}

		/// <summary>
		///Saves the image to a provided buffer
		/// </summary>
		/// <param name="documentImageFormat">image encoding format JPEG_IMAGE, PNG_IMAGE or PNM_IMAGE.</param>
		/// <param name="compressionLevel">For JPEG - compression quality Q, where 0 - minimal(worst) quality, large file size 100 - maximal(best) quality, small file size eg, 90 - visually lossless. For PNG - compression level where 0 - minimal(fast) compression, large file size 9 - maximal(slow) compression, small file size</param>
		/// <returns>Returns data array</returns>
		public byte[] ToBuffer(ImageFormat documentImageFormat, float compressionLevel)
		{
			byte[] data = null;
			int dataSize = -1;
			// This uses the same two-call size pattern as GetData. The encoded length depends on
			// the format and compressionLevel, so it is asked for first and then a buffer of that
			// size is filled.
			int ret = id3DocumentImage_ToBuffer(handle, documentImageFormat, compressionLevel, data, ref dataSize);
			if (ret == -1)
			{
				data = new byte[dataSize];
				ret = id3DocumentImage_ToBuffer(handle, documentImageFormat, compressionLevel, data, ref dataSize);
			}
			// If the first call already returns 0, no buffer is allocated and null is returned.
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
			return data;
		}

		/// <summary>
		///Saves the image as PNG/JPEG/PNM to a provided buffer object
		/// </summary>
		/// <param name="documentImageFormat">image encoding format JPEG_IMAGE, PNG_IMAGE or PNM_IMAGE.</param>
		/// <param name="compressionLevel">For JPEG - compression quality Q, where 0 - minimal(worst) quality, large file size 100 - maximal(best) quality, small file size eg, 90 - visually lossless. For PNG - compression level where 0 - minimal(fast) compression, large file size 9 - maximal(slow) compression, small file size</param>
		/// <param name="buffer">buffer object receiving the encoded data</param>
		public void ToBufferObject(ImageFormat documentImageFormat, float compressionLevel, ImageBuffer buffer)
		{
			// The encoded data goes into the caller's ImageBuffer through its handle instead of
			// into a managed array. A null buffer throws NullReferenceException before the native
			// call.
			int ret = id3DocumentImage_ToBufferObject(handle, documentImageFormat, compressionLevel, buffer.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Saves the image as PNG/JPEG to a provided file
		/// </summary>
		/// <param name="filepath">path to the file</param>
		/// <param name="compressionLevel">For JPEG - compression quality Q, where 0 - minimal(worst) quality, large file size 100 - maximal(best) quality, small file size eg, 90 - visually lossless. For PNG - compression level where 0 - minimal(fast) compression, large file size 9 - maximal(slow) compression, small file size</param>
		public void ToFile(string filepath, float compressionLevel)
		{
			// This path is encoded the same way as in FromFile: UTF-8 with a trailing NUL, and
			// null becomes a null pointer.
			byte[] filepath_bytes = filepath != null ? Encoding.UTF8.GetBytes(filepath + "\0") : null;
			int ret = id3DocumentImage_ToFile(handle, filepath_bytes, compressionLevel);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Fills a raw buffer with image data with the specified pixel format
		/// </summary>
		/// <param name="pixelFormat">Required pixel format of a output raw data</param>
		/// <param name="buffer">Decoded raw image buffer</param>
		public void ToRawBuffer(PixelFormat pixelFormat, ImageBuffer buffer)
		{
			// The caller owns buffer and must keep it alive. A null buffer throws
			// NullReferenceException before the native call.
			int ret = id3DocumentImage_ToRawBuffer(handle, pixelFormat, buffer.Handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}

		/// <summary>
		///Transposes the image inplace
		/// </summary>
		public void Transpose()
		{
			// Transposing swaps rows and columns, so a 640x480 image becomes 480x640.
			int ret = id3DocumentImage_Transpose(handle);
			if (ret != 0)
			{
				throw new DocumentException(ret);
			}
		}
	}
}
