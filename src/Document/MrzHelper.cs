/*
 * Wraps two native routines for MRZ text. Check returns whether the text is valid for an MrzType,
 * and Decode returns its fields in a new StringDict. Both pass the text as NUL-terminated UTF-8
 * and throw DocumentException on any nonzero return code.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
	public static class MrzHelper
	{
		/// <summary>
		/// Runs before either method's first use, so the library is initialized before any native
		/// call.
		/// </summary>
		static MrzHelper( )
		{ DocumentAssembly.Initialize( null ); }

		[DllImport( "id3Document.dll", CallingConvention = CallingConvention.Cdecl )]
		internal static extern int id3DocumentMrzHelper_Check( byte []text, MrzType type, out bool validity );

		public static bool Check( string text, MrzType type )
		{
			int error;
			bool validity;

			error = id3DocumentMrzHelper_Check( ( ( text != null ) ? Encoding.UTF8.GetBytes( text + "\0" ) : null ),
				type, out validity );
				if ( error != 0 )
					throw new DocumentException( error );

			return validity;
		}

		[DllImport( "id3Document.dll", CallingConvention = CallingConvention.Cdecl )]
		internal static extern int id3DocumentMrzHelper_Decode( byte []text, MrzType type, IntPtr hfields );

		public static StringDict Decode( string text, MrzType type )
		{
			int error;
			byte []bText = ( text != null ) ? Encoding.UTF8.GetBytes( text + "\0" ) : null;
			StringDict dict = new StringDict( );

			// The native routine fills dict through its handle, so dict is created before the
			// call.
			error = id3DocumentMrzHelper_Decode( bText, type, dict.Handle );
			if ( error != 0 )
				throw new DocumentException( error );

			return dict;
		}
	}
}
