using System;
using System.IO;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
	/// <summary>
	/// Sets up the native engine for this assembly. On Linux .NET would look for "id3Document.dll"
	/// under names the engine does not have, so a resolver maps it to libid3Document.so.
	/// </summary>
	public static class DocumentAssembly
	{
		private static readonly object lock_ = new object();
		private static bool initialized_;

		/// <summary>
		/// Installs the resolver once; later calls do nothing. The library is loaded from path (a
		/// folder, or the library file itself) when given, else by the normal search: the
		/// application's folder, then LD_LIBRARY_PATH.
		/// </summary>
		public static void Initialize(string path)
		{
			lock (lock_)
			{
				if (initialized_)
					return;
				initialized_ = true;
				NativeLibrary.SetDllImportResolver(typeof(DocumentAssembly).Assembly, (name, assembly, searchPath) =>
				{
					if (name != "id3Document.dll")
						return IntPtr.Zero;
					if (path != null)
						return NativeLibrary.Load(Directory.Exists(path) ? Path.Combine(path, "libid3Document.so") : path);
					return NativeLibrary.Load("libid3Document.so", assembly, searchPath);
				});
			}
		}
	}
}
