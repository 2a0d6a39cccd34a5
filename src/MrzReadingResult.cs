using System;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix
{
	namespace Document
	{
		/// <summary>
		/// Describes the bounds of a detected MRZ
		/// </summary>
		public class MrzReadingResult : System.IDisposable
		{
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_Initialize" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_Initialize(
				[Out]
				out System.IntPtr phMrzReadingResult) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_Dispose" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_Dispose(
				[Out]
				out System.IntPtr phMrzReadingResult) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_CopyTo" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_CopyTo(
				System.IntPtr hMrzReadingResultSrc , 
				System.IntPtr hMrzReadingResultDst) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_GetBounds" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_GetBounds(
				System.IntPtr hmrzReadingResult , 
				System.IntPtr hbounds) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_GetConfidence" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_GetConfidence(
				System.IntPtr hmrzReadingResult,
				[Out]
				out float confidence) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_GetMrz" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_GetMrz(
				System.IntPtr hmrzReadingResult,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] mrz,
				ref int mrzSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentMrzReadingResult_GetMrzType" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentMrzReadingResult_GetMrzType(
				System.IntPtr hmrzReadingResult,
				[Out]
				out MrzType mrzType) ;
			

			/// <summary>
			/// Runs once before the type is first used, ahead of any native call it makes.
			/// </summary>
			static MrzReadingResult()
			{
				DocumentAssembly.Initialize(null) ;
			}
			
			/// <included/>
			protected System.IntPtr handle = System.IntPtr.Zero ;
			
			/// <included/>
			protected bool disposable = true ;
			
			/// <summary>
			/// Initializes the bounds.
			/// </summary>
			public MrzReadingResult()
			{
				var result = MrzReadingResult.id3DocumentMrzReadingResult_Initialize (out handle) ;
				if (result != 0) throw new DocumentException(result) ;
			}

			/// <summary>
			/// Initializes a new instance of the MrzReadingResult class that wraps around an handle.
			/// </summary>
			public MrzReadingResult(System.IntPtr handle)
			{
				this.handle = handle ;
				// Only an instance built from a zero handle is marked disposable. A wrapped
				// non-zero handle stays owned by its source and is never released here.
				disposable = (handle == System.IntPtr.Zero) ;
			}
			

			/// <summary>
			/// Releases the unmanaged component.
			/// </summary>
			public void Dispose()
			{
				if (disposable)
				{
					// The native release call overwrites the handle field through the out
					// argument.
					MrzReadingResult.id3DocumentMrzReadingResult_Dispose (out handle) ;
					System.GC.SuppressFinalize(this) ;
				}
			}
					
	        /// <included/>
            ~MrzReadingResult()
            {
                Dispose() ;
            }
            
            /// <summary>
			/// Creates a deep copy of this instance.
			/// </summary>
			public object Clone()
			{
				var result = new MrzReadingResult() ;
				
				// The target is allocated before copying, so the native call only fills an
				// existing result.
				var error = MrzReadingResult.id3DocumentMrzReadingResult_CopyTo (handle , result.Handle) ;
				if (error != 0) throw new DocumentException(error) ;

            	return result ;
            }
            

			/// <included/>
			public System.IntPtr Handle
			{
				get
				{
					return handle ;
				}
			}

			/// <included/>
			public PointList Bounds
			{
				get
				{
					// Each read builds a new PointList, so two reads return two distinct objects,
					// and the caller owns each one.
					return GetBounds() ;
				}
			}

			/// <included/>
			public float Confidence
			{
				get
				{
					return GetConfidence() ;
				}
			}

			/// <included/>
			public string Mrz
			{
				get
				{
					return GetMrz() ;
				}
			}

			/// <included/>
			public MrzType MrzType
			{
				get
				{
					return GetMrzType() ;
				}
			}
			
			/// <summary>
			/// Reads the points which describes the underlying MRZ.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following pre-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="PointList">The points defining the frame of the MRZ.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected PointList GetBounds()
			{
				// The native call fills this list through its handle rather than returning a new
				// one.
				PointList bounds = new PointList() ;
				int result = MrzReadingResult.id3DocumentMrzReadingResult_GetBounds (handle , bounds.Handle) ;
				if (result != 0) throw new DocumentException(result) ;
				
				return bounds;
			}
			    
			/// <summary>
			/// Gets the underlying confidence of the reading.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// <return type="float">The desired confidence rate. (higher is better).</return>
			/// </remarks>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected float GetConfidence()
			{
				int result = 0 ;
				float confidence = 0 ;
				result = MrzReadingResult.id3DocumentMrzReadingResult_GetConfidence (handle , out confidence) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return confidence ;
			}
			    
			/// <summary>
			/// Reads the MRZ part of the underlying document.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired MRZ part of the document.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetMrz()
			{
				byte[] byteArrayFormrz = null ;
				
				var mrzSize = -1 ;
				// This is a size query with no buffer and a size of -1. A result of -1 means
				// mrzSize now holds the bytes required.
				var error = MrzReadingResult.id3DocumentMrzReadingResult_GetMrz (handle , byteArrayFormrz , ref mrzSize) ;

				if (error == -1)
				{
					// Sized from the first call: for example, 12 reported bytes give a 12-byte
					// array, which the second call then fills.
					byteArrayFormrz = new byte[mrzSize] ;
					error = MrzReadingResult.id3DocumentMrzReadingResult_GetMrz (handle , byteArrayFormrz , ref mrzSize) ;
				}
				if (error != 0) throw new DocumentException(error) ;
					
				// Only mrzSize bytes are decoded as UTF-8, whatever the array length.
				return System.Text.Encoding.UTF8.GetString(byteArrayFormrz , 0 , mrzSize) ;
			}
			    
			/// <summary>
			/// Gets the type of the MRZ.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="MrzType">The desired type of MRZ.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected MrzType GetMrzType()
			{
				int result = 0 ;
				// This start value is never returned after a failure, because a nonzero result
				// throws first.
				MrzType mrzType = MrzType.MrvA ;
				result = MrzReadingResult.id3DocumentMrzReadingResult_GetMrzType (handle , out mrzType) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return mrzType ;
			}
		}
}
}
