// Stand-in for the game's server: the ids that exist in this world and the downloadable data
// archive (blank white PNGs and short texts), laid out as ModifyResource reads it.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GameServer
{
	static class Data
	{
		// The one archive the version check names; the game fetches <download base> + this name.
		public const string FileName = "data001.zip";

		// Ids by Server.ITEMKIND_*: 1 item, 2 kabu icon, 3 avatar part, 4 stamp.
		public static readonly int[] Items = { 100, 200, 201, 300, 301, 302 };
		public static readonly int[] Icons = { 1, 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 13, 14, 15, 16, 17, 18, 20, 21, 22, 23 };
		public static readonly int[] Avatars = { 1, 2, 3, 4, 301, 302, 303, 304, 305, 306, 601, 602, 603, 604 };
		public static readonly int[] Stamps = { 1, 2, 3, 4, 401, 402, 403, 404 };

		static readonly Dictionary<int, string> ItemNames = new Dictionary<int, string> {
			{ 100, "Coin" }, { 200, "Midori kabu" }, { 201, "Stamina" }, { 300, "Slow" }, { 301, "Grow" }, { 302, "Lock" } };

		static byte[] archive;

		public static byte[] Archive()
		{
			if (archive != null) return archive;
			var png = new Dictionary<(int, int), byte[]>();
			Func<int, int, byte[]> white = (w, h) => png.TryGetValue((w, h), out var b) ? b : png[(w, h)] = Png(w, h);
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				Action<string, byte[]> add = (name, bytes) => { using (var s = zip.CreateEntry(name).Open()) s.Write(bytes, 0, bytes.Length); };
				var kinds = new[] { (1, Items), (2, Icons), (3, Avatars), (4, Stamps) };
				foreach (var (kind, ids) in kinds)
					foreach (int id in ids)
					{
						add("icon/" + kind + "_" + id + ".png", white(96, 96));
						if (kind > 1) add("image/" + kind + "_" + id + ".png", white(128, 128));
						if (kind == 4) add("changes/4_" + id + ".png", white(128, 128));
					}
				// Win and lose poses: three 128x128 cells from y = 1 (SceneBattle.CalcWakutinAnimation).
				foreach (int id in Icons)
				{
					add("kabuanim/" + id + "_1.png", white(128, 385));
					add("kabuanim/" + id + "_2.png", white(128, 385));
				}
				for (int i = 0; i < 6; i++) add("help/" + i + ".png", white(600, 800));
				for (int kind = 1; kind <= 10; kind++) add("string/" + kind + ".txt", Encoding.UTF8.GetBytes(Strings(kind)));
			}
			return archive = ms.ToArray();
		}

		// String table <kind> as "id=text" lines (Server.STRINGS_*); every id the server hands out is in it.
		static string Strings(int kind)
		{
			IEnumerable<string> lines;
			switch (kind)
			{
			case 1: lines = Avatars.Select(id => id + "=" + (id < 301 ? "Wallpaper " + id : id < 601 ? "Desk " + (id - 300) : "Trinket " + (id - 600))); break;
			case 2: lines = new[] { "1=Basic series", "2=Spring series", "3=Event series" }; break;
			case 3: lines = new[] { "1=Monthly cup 1", "2=Monthly cup 2" }; break;
			case 4: lines = new[] { "1=Weekly challenge 1", "2=Weekly challenge 2" }; break;
			case 5: lines = Icons.Select(id => id + "=Kabu " + id); break;
			case 6: lines = Enumerable.Range(1, 10).Select(t => t + "=" + (t == 1 ? "Login bonus" : t == 2 ? "Welcome gift" : t == 3 || t == 10 ? "Prize of %1" : "Gift")); break;
			case 7: lines = Stamps.Select(id => id + "=" + (id < 401 ? "Start stamp " + id : "End stamp " + (id - 400))); break;
			case 8: lines = new[] { "1=Basic stamps", "2=Event stamps" }; break;
			case 9: lines = ItemNames.Select(p => p.Key + "=" + p.Value); break;
			default: lines = new[] { "1=Rules\\nLine up three or more of one colour to clear them.\\nThis text comes from the stand-in server." }; break;
			}
			return string.Join("\n", lines) + "\n";
		}

		// A white w x h RGBA PNG: signature, IHDR, one zlib IDAT of filter-0 scanlines, IEND.
		static byte[] Png(int w, int h)
		{
			var raw = new byte[(w * 4 + 1) * h];
			for (int y = 0; y < h; y++) Array.Fill(raw, (byte)0xFF, y * (w * 4 + 1) + 1, w * 4);
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
			ihdr[8] = 8; ihdr[9] = 6;
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
			s.Write(head); s.Write(data); s.Write(tail);
		}
	}
}
