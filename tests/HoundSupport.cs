using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Sce.PlayStation.Core.Graphics;

namespace Tests
{
	/// <summary>
	/// Small files the Hound tests write in the formats Hound and the stand-in read.
	/// </summary>
	public static class HoundFiles
	{
		/// <summary>
		/// A new empty folder under the system temp folder.
		/// </summary>
		public static string TempDir(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "hound-" + name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// An RGBA 8-bit PNG of the pixels (4 bytes each, rows from the top).
		/// </summary>
		public static byte[] Png(int width, int height, byte[] rgba)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				raw.Write(rgba, y * width * 4, width * 4);
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			header.Write(BigEndian((uint)width));
			header.Write(BigEndian((uint)height));
			header.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>
		/// A PNG of one colour.
		/// </summary>
		public static byte[] Png(int width, int height, byte r, byte g, byte b, byte a)
		{
			var rgba = new byte[width * height * 4];
			for (int i = 0; i < rgba.Length; i += 4)
			{
				rgba[i] = r;
				rgba[i + 1] = g;
				rgba[i + 2] = b;
				rgba[i + 3] = a;
			}
			return Png(width, height, rgba);
		}

		/// <summary>
		/// A black 24-bit BMP.
		/// </summary>
		public static byte[] Bmp(int width, int height)
		{
			int rowSize = (width * 3 + 3) & ~3;
			var bmp = new byte[54 + rowSize * height];
			bmp[0] = (byte)'B';
			bmp[1] = (byte)'M';
			BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
			BitConverter.GetBytes(54).CopyTo(bmp, 10);
			BitConverter.GetBytes(40).CopyTo(bmp, 14);
			BitConverter.GetBytes(width).CopyTo(bmp, 18);
			BitConverter.GetBytes(height).CopyTo(bmp, 22);
			BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
			BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
			BitConverter.GetBytes(rowSize * height).CopyTo(bmp, 34);
			return bmp;
		}

		/// <summary>
		/// A silent WAV file that lasts the given milliseconds (8-bit mono at 100 samples a second).
		/// </summary>
		public static byte[] Wav(int milliseconds)
		{
			int size = milliseconds / 10;
			var w = new BinaryWriter(new MemoryStream());
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + size);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(100);
			w.Write(100);
			w.Write((short)1);
			w.Write((short)8);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(size);
			w.Write(new byte[size]);
			return ((MemoryStream)w.BaseStream).ToArray();
		}

		/// <summary>
		/// A string as SpriteDataReader reads it: one length byte, then the bytes.
		/// </summary>
		public static void ShortString(BinaryWriter w, string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.ASCII.GetBytes(s));
		}

		/// <summary>
		/// A string as the model readers read it: an int length, then the bytes.
		/// </summary>
		public static void IntString(BinaryWriter w, string s)
		{
			w.Write(s.Length);
			w.Write(Encoding.ASCII.GetBytes(s));
		}

		public static byte[] BigEndian(uint value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		public static byte[] BigEndian(ushort value)
		{
			return new[] { (byte)(value >> 8), (byte)value };
		}

		public static byte[] BigEndian(float value)
		{
			return BigEndian(BitConverter.SingleToUInt32Bits(value));
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			png.Write(BigEndian((uint)data.Length));
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
			data.CopyTo(typeAndData, 4);
			png.Write(typeAndData);
			png.Write(BigEndian(Crc32(typeAndData)));
		}

		private static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}

	/// <summary>
	/// Reads what Hound computed and keeps in its own private state (the stand-in keeps no draws).
	/// </summary>
	public static class Peek
	{
		public static object Field(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null)
				{
					return field.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static object Static(Type type, string name)
		{
			return type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
		}

		/// <summary>
		/// The vertex array a Hound.Graphics.VertexBuffer keeps after Unlock(false).
		/// </summary>
		public static IList Vertices(object houndVertexBuffer)
		{
			return (IList)Field(houndVertexBuffer, "vertices");
		}

		/// <summary>
		/// The level-0 pixels of a stand-in texture (RGBA).
		/// </summary>
		public static byte[] Pixels(Texture2D texture)
		{
			return (byte[])typeof(Texture2D).GetProperty("Pixels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(texture);
		}
	}

	/// <summary>
	/// An HTTP server on a free port of 127.0.0.1 that answers every request with
	/// "METHOD /path body".
	/// </summary>
	public sealed class EchoServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		public string Url { get; private set; }

		public EchoServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				string body;
				using (var reader = new StreamReader(context.Request.InputStream))
				{
					body = reader.ReadToEnd();
				}
				byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Stop();
			listener.Close();
		}
	}
}
