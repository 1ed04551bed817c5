/*
 * Turns an XML file into an AudioData. The file has an AudioData root holding Bgm and Se elements,
 * whose AudioAsset children carry Filename and Loop attributes. The whole file is read into memory
 * first, and a short read raises an exception. The list order from the XML is kept, and it is the
 * order AudioManager indexes by.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Hound.Audio;

namespace Hound.Content
{
	public class AudioDataReader  : ContentReader
	{
		public override object Read(ContentManager content, File file) {
			int len = (int)file.Length;
			byte[] data = new byte[len];
			if (file.Read(data, len) != len) {
				throw new Exception();
			}

			XmlSerializer serializer = new XmlSerializer(typeof(AudioDataXML));
			AudioDataXML xml = (AudioDataXML)serializer.Deserialize(new MemoryStream(data));

			AudioData result = new AudioData();
			// Asset filenames are later joined to this directory, so they are relative to the XML
			// file's own folder.
			result.RootDir = Path.GetDirectoryName(file.Filename);

			foreach (var bgm in xml.Bgm.AudioAsset) {
				AudioAsset asset = new AudioAsset();
				asset.Filename = bgm.Filename;
				asset.Loop = bgm.Loop;
				result.Bgm.Add(asset);
			}
			foreach (var se in xml.Se.AudioAsset) {
				AudioAsset asset = new AudioAsset();
				asset.Filename = se.Filename;
				asset.Loop = se.Loop;
				result.Se.Add(asset);
			}

			return result;
		}

		public override string GetName() {
			return typeof(AudioData).FullName;
		}

		[XmlRoot("AudioData")]
		public class AudioDataXML
		{
			[XmlElement("Bgm")]
			public BgmXML Bgm;
			[XmlElement("Se")]
			public SeXML Se;
		}
		public class BgmXML
		{
			[XmlElement("AudioAsset")]
			public AudioAssetXML[] AudioAsset;
		}
		public class SeXML
		{
			[XmlElement("AudioAsset")]
			public AudioAssetXML[] AudioAsset;
		}
		public class AudioAssetXML
		{
			[XmlAttribute("Filename")]
			public string Filename;
			[XmlAttribute("Loop")]
			public bool Loop;
		}
	}
}
