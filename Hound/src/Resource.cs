/*
 * Returns the bytes of a resource embedded in the executing assembly, looked up by manifest name,
 * and throws FileNotFoundException when no such resource exists.
 */
using System.IO;
using System.Reflection;

namespace Hound
{
	public static class Resource
	{
		public static byte[] GetBinary (string resourceName)
		{
			Assembly assembly = Assembly.GetExecutingAssembly ();

			if (assembly.GetManifestResourceInfo (resourceName) == null)
				throw new FileNotFoundException("File not found.", resourceName);

			using (Stream stream = assembly.GetManifestResourceStream (resourceName))
			{
				byte[] buffer = new byte[stream.Length];
				stream.Read (buffer, 0, buffer.Length);
				return buffer;
			}
		}
	}
}
