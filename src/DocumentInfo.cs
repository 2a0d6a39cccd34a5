using System;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix
{
	namespace Document
	{
		/// <summary>
		/// Provides the information of a document.
		/// </summary>
		public class DocumentInfo : System.IDisposable
		{
			/// <summary>
			/// Every call below reports status as an int, with 0 meaning success. The string
			/// getters also use -1 to signal that a larger buffer is required.
			/// </summary>
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_Initialize" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_Initialize(
				[Out]
				out System.IntPtr phDocumentInfo) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_Dispose" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_Dispose(
				[Out]
				out System.IntPtr phDocumentInfo) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_CopyTo" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_CopyTo(
				System.IntPtr hDocumentInfoSrc , 
				System.IntPtr hDocumentInfoDst) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetCategory" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetCategory(
				System.IntPtr hdocumentInfo,
				[Out]
				out DocumentCategory category) ;
			
			/// <summary>
			/// String outputs come back as UTF-8 bytes in a caller-supplied array, whose length is
			/// passed by reference as the third argument.
			/// </summary>
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetCountry" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetCountry(
				System.IntPtr hdocumentInfo,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] country,
				ref int countrySize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetDate" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetDate(
				System.IntPtr hdocumentInfo,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] date,
				ref int dateSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetDescription" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetDescription(
				System.IntPtr hdocumentInfo,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] description,
				ref int descriptionSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetFormat" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetFormat(
				System.IntPtr hdocumentInfo,
				[Out]
				out DocumentFormat format) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetIdentifier" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetIdentifier(
				System.IntPtr hdocumentInfo,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] identifier,
				ref int identifierSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetMrzType" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetMrzType(
				System.IntPtr hdocumentInfo,
				[Out]
				out MrzType mrzType) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetName" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetName(
				System.IntPtr hdocumentInfo,
				[Out]
				[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
				byte[] name,
				ref int nameSize) ;
			
			[DllImport("id3Document.dll" , EntryPoint = "id3DocumentInfo_GetPageNumber" , CallingConvention = CallingConvention.Cdecl)]
			internal static extern int id3DocumentInfo_GetPageNumber(
				System.IntPtr hdocumentInfo,
				[Out]
				out int pageNumber) ;
			

			/// <summary>
			/// Ensures DocumentAssembly.Initialize has run before this type makes its first native
			/// call.
			/// </summary>
			static DocumentInfo()
			{
				DocumentAssembly.Initialize(null) ;
			}
			
			/// <included/>
			protected System.IntPtr handle = System.IntPtr.Zero ;
			
			/// <included/>
			protected bool disposable = true ;
			
			/// <summary>
			/// Initializes the result.
			/// </summary>
			public DocumentInfo()
			{
				var result = DocumentInfo.id3DocumentInfo_Initialize (out handle) ;
				if (result != 0) throw new DocumentException(result) ;
			}

			/// <summary>
			/// Initializes a new instance of the DocumentInfo class that wraps around an handle.
			/// </summary>
			public DocumentInfo(System.IntPtr handle)
			{
				this.handle = handle ;
				// Wrapping a non-zero handle leaves ownership with its source, and only a zero
				// handle yields a disposable instance.
				disposable = (handle == System.IntPtr.Zero) ;
			}
			

			/// <summary>
			/// Releases the unmanaged component.
			/// </summary>
			public void Dispose()
			{
				if (disposable)
				{
					// Skipped for wrapped handles, whose source remains responsible for releasing
					// them.
					DocumentInfo.id3DocumentInfo_Dispose (out handle) ;
					System.GC.SuppressFinalize(this) ;
				}
			}
					
	        /// <included/>
            ~DocumentInfo()
            {
                // Reaches the native release only for owned instances that were never disposed.
                Dispose() ;
            }
            
            /// <summary>
			/// Creates a deep copy of this instance.
			/// </summary>
			public object Clone()
			{
				// Created first so CopyTo writes into a native object already owned by the
				// returned instance.
				var result = new DocumentInfo() ;
				
				var error = DocumentInfo.id3DocumentInfo_CopyTo (handle , result.Handle) ;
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
			public DocumentCategory Category
			{
				get
				{
					// Properties do no caching: each read goes to the native object and may throw
					// DocumentException.
					return GetCategory() ;
				}
			}

			/// <included/>
			public string Country
			{
				get
				{
					return GetCountry() ;
				}
			}

			/// <included/>
			public string Date
			{
				get
				{
					return GetDate() ;
				}
			}

			/// <included/>
			public string Description
			{
				get
				{
					return GetDescription() ;
				}
			}

			/// <included/>
			public DocumentFormat Format
			{
				get
				{
					return GetFormat() ;
				}
			}

			/// <included/>
			public string Identifier
			{
				get
				{
					return GetIdentifier() ;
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

			/// <included/>
			public string Name
			{
				get
				{
					return GetName() ;
				}
			}

			/// <included/>
			public int PageNumber
			{
				get
				{
					return GetPageNumber() ;
				}
			}
			
			/// <summary>
			/// Gets the underlying category.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="DocumentCategory">The desired document category.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected DocumentCategory GetCategory()
			{
				int result = 0 ;
				// The out argument overwrites this starting value, and on a nonzero result the
				// throw discards it.
				DocumentCategory category = DocumentCategory.Unknown ;
				result = DocumentInfo.id3DocumentInfo_GetCategory (handle , out category) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return category ;
			}
			    
			/// <summary>
			/// Gets the issuing country of the underlying document.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired issuer.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetCountry()
			{
				byte[] byteArrayForcountry = null ;
				
				var countrySize = -1 ;
				// Two-step read: with a null buffer and a size of -1, a return of -1 means
				// countrySize now holds the required length.
				var error = DocumentInfo.id3DocumentInfo_GetCountry (handle , byteArrayForcountry , ref countrySize) ;

				if (error == -1)
				{
					// For example, a reported size of 4 allocates exactly 4 bytes for the second
					// call.
					byteArrayForcountry = new byte[countrySize] ;
					error = DocumentInfo.id3DocumentInfo_GetCountry (handle , byteArrayForcountry , ref countrySize) ;
				}
				if (error != 0) throw new DocumentException(error) ;
					
				// The decoded length comes from the size returned by the second call.
				return System.Text.Encoding.UTF8.GetString(byteArrayForcountry , 0 , countrySize) ;
			}
			    
			/// <summary>
			/// Gets the date of the underlying document.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired date.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetDate()
			{
				byte[] byteArrayFordate = null ;
				
				var dateSize = -1 ;
				// Uses the same size query as the country, and any code other than 0 or -1 fails
				// at once.
				var error = DocumentInfo.id3DocumentInfo_GetDate (handle , byteArrayFordate , ref dateSize) ;

				if (error == -1)
				{
					byteArrayFordate = new byte[dateSize] ;
					error = DocumentInfo.id3DocumentInfo_GetDate (handle , byteArrayFordate , ref dateSize) ;
				}
				// Also reached when the retry with the allocated buffer fails.
				if (error != 0) throw new DocumentException(error) ;
					
				return System.Text.Encoding.UTF8.GetString(byteArrayFordate , 0 , dateSize) ;
			}
			    
			/// <summary>
			/// Gets the full description of the underlying document.
			/// <returns>The desired description.</returns>
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired description.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetDescription()
			{
				byte[] byteArrayFordescription = null ;
				
				var descriptionSize = -1 ;
				// No fixed buffer size is assumed, because the length always comes from the native
				// side first.
				var error = DocumentInfo.id3DocumentInfo_GetDescription (handle , byteArrayFordescription , ref descriptionSize) ;

				if (error == -1)
				{
					byteArrayFordescription = new byte[descriptionSize] ;
					error = DocumentInfo.id3DocumentInfo_GetDescription (handle , byteArrayFordescription , ref descriptionSize) ;
				}
				if (error != 0) throw new DocumentException(error) ;
					
				return System.Text.Encoding.UTF8.GetString(byteArrayFordescription , 0 , descriptionSize) ;
			}
			    
			/// <summary>
			/// Gets the underlying format.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="DocumentFormat">The desired document format.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected DocumentFormat GetFormat()
			{
				int result = 0 ;
				// Placeholder only: on success the returned format always comes from the native
				// call.
				DocumentFormat format = DocumentFormat.Id1 ;
				result = DocumentInfo.id3DocumentInfo_GetFormat (handle , out format) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return format ;
			}
			    
			/// <summary>
			/// Gets the ID of the underlying document as defined by the ICAO document 9303.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired identifier.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetIdentifier()
			{
				byte[] byteArrayForidentifier = null ;
				
				var identifierSize = -1 ;
				// identifierSize goes in as -1, and a -1 result means it was replaced with the
				// needed byte count.
				var error = DocumentInfo.id3DocumentInfo_GetIdentifier (handle , byteArrayForidentifier , ref identifierSize) ;

				if (error == -1)
				{
					byteArrayForidentifier = new byte[identifierSize] ;
					error = DocumentInfo.id3DocumentInfo_GetIdentifier (handle , byteArrayForidentifier , ref identifierSize) ;
				}
				if (error != 0) throw new DocumentException(error) ;
					
				return System.Text.Encoding.UTF8.GetString(byteArrayForidentifier , 0 , identifierSize) ;
			}
			    
			/// <summary>
			/// Gets the type of the MRZ.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="MrzType">The desired MRZ type.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected MrzType GetMrzType()
			{
				int result = 0 ;
				// Same rule as for the category, so the placeholder never reaches the caller on
				// failure.
				MrzType mrzType = MrzType.MrvA ;
				result = DocumentInfo.id3DocumentInfo_GetMrzType (handle , out mrzType) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return mrzType ;
			}
			    
			/// <summary>
			/// Gets the name of the underlying document.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="string">The desired name.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected string GetName()
			{
				byte[] byteArrayForname = null ;
				
				var nameSize = -1 ;
				// The name is fetched like the other strings, in two native calls when the first
				// reports -1.
				var error = DocumentInfo.id3DocumentInfo_GetName (handle , byteArrayForname , ref nameSize) ;

				if (error == -1)
				{
					byteArrayForname = new byte[nameSize] ;
					error = DocumentInfo.id3DocumentInfo_GetName (handle , byteArrayForname , ref nameSize) ;
				}
				if (error != 0) throw new DocumentException(error) ;
					
				return System.Text.Encoding.UTF8.GetString(byteArrayForname , 0 , nameSize) ;
			}
			    
			/// <summary>
			/// Gets the number of pages of the underlying document.
			/// </summary>
			/// <remarks>
			/// <para>This method makes the following post-checks:</para>
			/// <para>\ref CheckInstance</para>
			/// </remarks>
			/// <return type="int">The desired number of pages.</return>
			/// <exception cref="DocumentException">When a technical error has occurred.</exception>
			protected int GetPageNumber()
			{
				int result = 0 ;
				int pageNumber = 0 ;
				// The page count is returned as the native side reports it, with no range check
				// here.
				result = DocumentInfo.id3DocumentInfo_GetPageNumber (handle , out pageNumber) ;
				
				if (result != 0) throw new DocumentException(result) ;
				
				return pageNumber ;
			}
		}
}
}
