using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sce.PlayStation.HighLevel.UI;
using ICSharpCode.SharpZipLib.Zip;
using calterex;

namespace Calterex
{
	/// <summary>
	/// Downloadable ("mod") content by kind and id: icons, change images, images, kabu animations,
	/// help pages and string tables. An entry is read from the zip archives downloaded into
	/// /Documents for the current language, else from the same name under /Application/assets/mod/.
	/// Entry names: icon/&lt;kind&gt;_&lt;id&gt;.png, changes/&lt;kind&gt;_&lt;id&gt;.png,
	/// image/&lt;kind&gt;_&lt;id&gt;.png, kabuanim/&lt;avatarId&gt;_&lt;1|2&gt;.png, help/&lt;index&gt;.png,
	/// string/&lt;kind&gt;.txt (UTF-8 lines "id=text", a literal \n in the text becomes CRLF).
	/// </summary>
	public class ModifyResource
	{
		private const string ASSETPATH = "/Application/assets/mod/";

		private string m_Locale;
		private List<ZipFile> m_Zips = new List<ZipFile>();
		// Entry name to the archive that holds it.
		private Dictionary<string, ZipFile> m_Entries = new Dictionary<string, ZipFile>();

		public ModifyResource(string locale)
		{
			m_Locale = locale;
		}

		/// <summary>
		/// Local name under /Documents of a downloaded archive. Any language containing "ja" uses
		/// "mod_ja_", every other one "mod_en_", the same split as SaveData.GetDownload.
		/// </summary>
		public static string FileName(string name, string language)
		{
			return (language.Contains("ja") ? "mod_ja_" : "mod_en_") + name;
		}

		// Closes the archives before the new version's files are written over them; until the next
		// Setup everything comes from the bundled folder.
		public void VersionCommit(GameBase game)
		{
			close();
		}

		/// <summary>
		/// Indexes every downloaded archive of the current language in ordinal name order, so an
		/// entry in a later archive replaces the same name in an earlier one. A file that is not a
		/// readable zip is skipped. Progress reaches 1 even when there is no archive.
		/// </summary>
		public void Setup(GameBase game)
		{
			ZipUtil.LoadStart = true;
			ZipUtil.Progress = 0.0f;
			close();

			string[] files = Directory.GetFiles(StorageUtil.getFilePath(""), FileName("*", m_Locale));
			Array.Sort(files, StringComparer.Ordinal);
			for (int i = 0; i < files.Length; i++)
			{
				try
				{
					ZipFile zip = new ZipFile(files[i]);
					m_Zips.Add(zip);
					foreach (ZipEntry entry in zip)
					{
						if (entry.IsFile) m_Entries[entry.Name] = zip;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
				ZipUtil.Progress = (float)(i + 1) / files.Length;
			}
			ZipUtil.Progress = 1.0f;
		}

		public void SetupFinish(GameBase game)
		{
			ZipUtil.LoadStart = false;
		}

		public ImageAsset LoadIcon(GameBase game, int kind, int id)
		{
			return load(game, "icon/" + kind + "_" + id + ".png");
		}

		public ImageAsset LoadChanges(GameBase game, int kind, int id)
		{
			return load(game, "changes/" + kind + "_" + id + ".png");
		}

		public ImageAsset LoadImage(GameBase game, int kind, int id)
		{
			return load(game, "image/" + kind + "_" + id + ".png");
		}

		// anime 1 = win, 2 = lose
		public ImageAsset LoadKabuAnim(GameBase game, int avatarId, int anime)
		{
			return load(game, "kabuanim/" + avatarId + "_" + anime + ".png");
		}

		public ImageAsset LoadHelp(GameBase game, int index)
		{
			return load(game, "help/" + index + ".png");
		}

		/// <summary>
		/// A new table on each call; empty when the kind has no file. Lines without "=" are
		/// skipped.
		/// </summary>
		public Dictionary<int, string> LoadString(GameBase game, int kind)
		{
			Dictionary<int, string> ret = new Dictionary<int, string>();
			string name = "string/" + kind + ".txt";
			byte[] data = read(name);
			if (data == null && File.Exists(ASSETPATH + name)) data = File.ReadAllBytes(ASSETPATH + name);
			if (data == null) return ret;

			using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int pos = line.IndexOf('=');
					if (pos > 0) ret[int.Parse(line.Substring(0, pos))] = line.Substring(pos + 1).Replace("\\n", "\r\n");
				}
			}
			return ret;
		}

		public void Unload(GameBase game, ImageAsset image)
		{
			ImageLoader.Unload(image);
		}

		// Null when neither an archive nor the bundled folder has the entry.
		private ImageAsset load(GameBase game, string name)
		{
			byte[] data = read(name);
			if (data != null) return ImageLoader.Load(game, data, 1);
			if (File.Exists(ASSETPATH + name)) return ImageLoader.LoadAsset(game, name, 1);
			return null;
		}

		// The bytes of a downloaded entry, or null.
		private byte[] read(string name)
		{
			ZipFile zip;
			if (!m_Entries.TryGetValue(name, out zip)) return null;
			using (Stream stream = zip.GetInputStream(zip.GetEntry(name)))
			using (MemoryStream work = new MemoryStream())
			{
				stream.CopyTo(work);
				return work.ToArray();
			}
		}

		private void close()
		{
			foreach (ZipFile zip in m_Zips) zip.Close();
			m_Zips.Clear();
			m_Entries.Clear();
		}
	}
}
