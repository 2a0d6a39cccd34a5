using System;
using System.Runtime.InteropServices;
using System.Text;

namespace galnerix
{
	namespace Document
	{
		/// <summary>
		/// Represents a Document framework exception.
		/// </summary>
		[System.SerializableAttribute]
		public class DocumentException : System.Exception
		{
			/// <summary>
			/// Gets the native error code.
			/// </summary>
			public Int32 ErrorCode { get; }

			/// <summary>
			/// Gets the native message, or the given message when there is no native code.
			/// </summary>
			public override string Message
			{ 
				get 
				{ 
					// The text is looked up from the native side on every read. PtrToStringAnsi
					// returns null if the native call returns a null pointer. Without a native
					// code, the message given to the constructor is kept.
					if (ErrorCode == 0) return base.Message;
					return Marshal.PtrToStringAnsi(id3Document_GetDocumentErrorMessage(ErrorCode));
				}
			}

			[DllImport("id3Document.dll", EntryPoint = "id3Document_GetDocumentErrorMessage", CallingConvention = CallingConvention.Cdecl)]
			internal static extern System.IntPtr id3Document_GetDocumentErrorMessage(int value);

			/// <summary>
			/// Runs once before the type is first used, ahead of any native call it makes.
			/// </summary>
			static DocumentException()
			{
				DocumentAssembly.Initialize(null) ;
			}
            
			/// <summary>
			/// Initializes a new instance of the DocumentException class default constructor.
			/// </summary>
			public DocumentException() : base() {}

			/// <summary>
			/// Initializes a new instance of the DocumentException class with the given native error code.
			/// </summary>
			public DocumentException(Int32 error)
			{
				// No message is stored, and the text is resolved from this code when Message is
				// read.
				ErrorCode = error;
			}
            
			/// <summary>
            /// Initializes a new instance of the DocumentException class with the given message without a native error code.
            /// </summary>
            /// <param name="message">The message that describes the error.</param>
            public DocumentException(string message) : base(message) {}

			/// <summary>
            /// Initializes a new instance of the documentException class with a specified error message and a reference to the inner exception that is the cause of this exception.
            /// </summary>
            /// <param name="message">The message that describes the error.</param>
            /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
            public DocumentException(string message, Exception innerException) : base(message, innerException) {}

			/// <summary>
			/// Initializes a new instance of the DocumentException class from a serialized data.
			/// </summary>
			/// <param name="info">The stream holding the serialized data.</param>
          	/// <param name="context">The context holding the serialized data.</param>
           	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
            protected DocumentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context) 
			{
				// Reads back the string that GetObjectData wrote under "Error", so the key and
				// decimal format must match on both sides.
				ErrorCode = Int32.Parse(info.GetString("Error"));
          	}
			
            /// <summary>
			/// Serializes the current object.
			/// </summary>
			/// <param name="info">The stream.</param>
          	/// <param name="context">The context.</param>
			public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				// Checked before info is used, since the key must be written into it.
				if (info == null) throw new ArgumentNullException("info");
				info.AddValue("Error", ErrorCode.ToString());
				// The base call stores the standard exception fields, which the serialization
				// constructor restores through base(info, context).
				base.GetObjectData(info, context);
			}
		}
}
}
