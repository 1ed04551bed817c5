/*
 * Static helpers for reading and writing whole files under one of two roots, "/Documents" or
 * "/Temp", chosen per call or through DefaultAccess. Every file name is turned into a path by
 * _getFilePath, and writes go through a temporary file named by _getCachePath, which is then moved
 * over the target. The read and write methods report failure as null or false instead of throwing.
 * The Async variants run the same calls on a thread-pool thread and pass the result to a callback.
 * EmbeddedResource reads a whole manifest resource from an assembly into memory.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;

namespace Hound.Storage
{
	public static class StorageService
	{
		/// <summary>
		/// Receives a byte[] (or null) from ReadBinaryAsync and a boxed bool from WriteBinaryAsync.
		/// </summary>
		public delegate void AsyncResult(object result);

		public enum AccessType
		{
			Document,
			Temporary,
		}

		/// <summary>
		/// Used by every overload that takes no AccessType.
		/// </summary>
		private static AccessType _defaultaccess = AccessType.Document;
		public static AccessType DefaultAccess {
			get { return _defaultaccess; }
			set { _defaultaccess = value; }
		}


		#region trace
		/// <summary>
		/// Calls to Log and Error are compiled away unless STORAGELOG or STORAGEERROR is defined.
		/// </summary>
		[Conditional("STORAGELOG")]
		private static void Log(string log) {
			Console.WriteLine("StorageService :" + log);
		}

		[Conditional("STORAGEERROR")]
		private static void Error(string log) {
			Console.WriteLine("StorageService :" + log);
		}
		#endregion

		#region directory/path
		private static string _getDirectory(AccessType type) {
			if(type == AccessType.Document) {
				return "/Documents";
			} else {
				return "/Temp";
			}
		}

		private static string _getFilePath(string name, AccessType type) {
			var dir = _getDirectory(type);
			return string.Format("{0}/{1}", dir, name);
		}

		internal static string _getCachePath(string name, AccessType type) {
			var dir = _getDirectory(type);
			// For "save/data.bin" the slash is at 4, giving "/Documents/save/~data.bin.tmp"; with
			// no slash the index is -1, so the prefix is empty and the result is
			// "/Documents/~data.bin.tmp".
			var slash = name.LastIndexOf('/');
			return string.Format("{0}/{1}~{2}.tmp", dir, name.Substring(0, slash + 1), name.Substring(slash + 1));
		}

		public static string GetFullPath(string filename) {
			return GetFullPath(filename, DefaultAccess);
		}

		public static string GetFullPath(string filename, AccessType type) {
			return _getFilePath(filename, type);
		}

		public static bool FileExists(string filename) {
			return FileExists(filename, DefaultAccess);
		}

		public static bool FileExists(string filename, AccessType type) {
			var path = GetFullPath(filename, type);
			return System.IO.File.Exists(path);
		}

		public static long FileSize(string filename) {
			return FileSize(filename, DefaultAccess);
		}

		public static long FileSize(string filename, AccessType type) {
			if(FileExists(filename, type)) {
				var path = GetFullPath(filename, type);
				var info = new FileInfo(path);
				return info.Length;
			}
			// A missing file also reports 0, the same as an empty one.
			return 0;
		}

		public static bool FileDelete(string filename) {
			return FileDelete(filename, DefaultAccess);
		}

		public static bool FileDelete(string filename, AccessType type) {
			if(FileExists(filename, type)) {
				var path = GetFullPath(filename, type);
				System.IO.File.Delete(path);
				return true;
			}
			return false;
		}

		public static bool DirectoryClean() {
			return DirectoryClean(null, DefaultAccess);
		}

		public static bool DirectoryClean(AccessType type) {
			return DirectoryClean(null, type);
		}

		/// <summary>
		/// Removes the contents of the directory but keeps the directory itself; a null or empty
		/// dirname means the root for that access type.
		/// </summary>
		public static bool DirectoryClean(string dirname, AccessType type) {
			try {
				string directory = _getDirectory(type);
				if(!string.IsNullOrEmpty(dirname)) {
					directory = string.Format("{0}/{1}", directory, dirname);
				}

				// Files are deleted first and then each subdirectory recursively; any exception
				// stops the work and gives false, which can leave part of the contents in place.
				var files = Directory.GetFiles(directory);
				if(files != null) {
					foreach(string name in files) {
						System.IO.File.Delete(name);
					}
				}

				var dirs = Directory.GetDirectories(directory);
				if(dirs != null) {
					foreach(string dir in dirs) {
						Directory.Delete(dir, true);
					}
				}

				return true;
			} catch(Exception) {
			}
			return false;
		}

		/// <summary>
		/// Unlike DirectoryClean, exceptions from the delete are not caught here.
		/// </summary>
		public static bool DirectoryDelete(string dirname, AccessType type) {
			var directory = string.Format("{0}/{1}", _getDirectory(type), dirname);
			if(Directory.Exists(directory)) {
				Directory.Delete(directory, true);
				return true;
			}
			return false;
		}
		#endregion


		#region read
		public static byte[] ReadBinary(string filename) {
			return ReadBinary(filename, DefaultAccess);
		}

		public static byte[] ReadBinary(string filename, AccessType type) {
			try {
                byte[] result;

                var file = _getFilePath(filename, type);
                // The buffer is sized from stream.Length and filled with one Read call.
                using (var stream = new FileStream(file, FileMode.Open)) {
                    result = new byte[stream.Length];
                    stream.Read(result, 0, result.Length);
                    stream.Close();
                }
				    
                return result;
			} catch(Exception) {
                // Any failure, including a missing file, gives null rather than an exception.
                return null;
			}
		}

		public static void ReadBinaryAsync(string filename, AsyncResult result) {
			ReadBinaryAsync(filename, DefaultAccess, result);
		}

		public static void ReadBinaryAsync(string filename, AccessType type, AsyncResult result) {
			// The callback runs on a thread-pool thread, not on the caller's thread.
			ThreadPool.QueueUserWorkItem(state => {
				var source = ReadBinary(filename, type);
				if(result != null) {
					result(source);
				}
			});
		}
		#endregion

		#region write
		public static bool WriteBinary(string filename, byte[] source) {
			return WriteBinary(filename, source, DefaultAccess);
		}

		public static bool WriteBinary(string filename, byte[] source, AccessType type) {
			try {
				// 一旦キャッシュに書き込んで
				string tmp = _getCachePath(filename, type);
				// FileMode.Create truncates a leftover temporary file from an earlier write.
				using (var stream = new FileStream(tmp, FileMode.Create)) {
					stream.Write(source, 0, source.Length);
					stream.Close();
				}

				// 書き込みが終わったらキャッシュから移動させます
				string file = _getFilePath(filename, type);
				// The old file is deleted before the move since System.IO.File.Move fails when the target
				// exists; a failure between these two lines leaves only the .tmp copy.
				System.IO.File.Delete(file);
				System.IO.File.Move(tmp, file);
			} catch(Exception) {
				return false;
			}
			return true;
		}

		public static void WriteBinaryAsync(string filename, byte[] source, AsyncResult result) {
			WriteBinaryAsync(filename, source, DefaultAccess, result);
		}

		/// <summary>
		/// As with ReadBinaryAsync, the callback runs on a thread-pool thread and receives the
		/// success flag boxed as an object.
		/// </summary>
		public static void WriteBinaryAsync(string filename, byte[] source, AccessType type, AsyncResult result) {
			ThreadPool.QueueUserWorkItem(state => {
				var success = WriteBinary(filename, source, type);
				if(result != null) {
					result(success);
				}
			});
		}
		#endregion

		#region binary
		/// <summary>
		/// Searches the assembly that contains StorageService.
		/// </summary>
		public static byte[] EmbeddedResource(string resourcename) {
			return EmbeddedResource(resourcename, Assembly.GetExecutingAssembly());
		}

		public static byte[] EmbeddedResource(string resourcename, Assembly assembly) {
			// Gives null when no resource has that name, before any stream is opened.
			if(assembly.GetManifestResourceInfo(resourcename) == null) {
				return null;
			}
			using(var stream = assembly.GetManifestResourceStream(resourcename)) {
				// 一括でリソースを読む
				var bytes = new byte[stream.Length];
				stream.Read(bytes, 0, bytes.Length);
				return bytes;
			}
		}
		#endregion
	}
}
