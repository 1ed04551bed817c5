/*
 * Loads the sound catalogue from a fixed XML file at construction and turns it into two ordered
 * lists, Bgm and Se, each entry holding a file name and a loop flag. The nested XML classes only
 * shape deserialization, and the constructor copies each entry out of them so callers see plain
 * AudioAsset objects. List position becomes the index AudioManager later uses to pick a sound.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using System.IO;

namespace Calterex
{
    /// <summary>
    /// One catalogue entry: a file name relative to RootDir and whether playback should repeat.
    /// </summary>
    public class AudioAsset
    {
        public string Filename;
        public bool Loop;

        public AudioAsset() {
        }
    }

    //! Audio管理
    public class AudioData
    {
        public string RootDir;
        public List<AudioAsset> Bgm = new List<AudioAsset>();
        public List<AudioAsset> Se = new List<AudioAsset>();

        public AudioData()
        {
			// The whole XML is read into memory and deserialized from a MemoryStream. Entries keep
			// document order, which fixes each sound's index.
			byte[] buffer = File.ReadAllBytes("/Application/assets/sound/AudioData.xml");
			XmlSerializer serializer = new XmlSerializer(typeof(AudioDataXML));
			AudioDataXML data = (AudioDataXML)serializer.Deserialize(new MemoryStream(buffer));

            RootDir = "/Application/assets/sound";

            foreach (AudioAssetXML xml in data.Bgm.AudioAsset)
            {
                AudioAsset Asset = new AudioAsset();
                Asset.Filename = xml.Filename;
				Asset.Loop = xml.Loop;
                Bgm.Add(Asset);
            }
            foreach (AudioAssetXML xml in data.Se.AudioAsset)
            {
                AudioAsset Asset = new AudioAsset();
                Asset.Filename = xml.Filename;
				Asset.Loop = xml.Loop;
                Se.Add(Asset);
            }
        }

        [XmlRootAttribute("AudioData")]
        public class AudioDataXML
        {
            [XmlElementAttribute("Bgm")]
            public BgmXML Bgm;

            [XmlElementAttribute("Se")]
            public SeXML Se;
        }

        public class BgmXML
        {
            [XmlElementAttribute("AudioAsset")]
            public AudioAssetXML[] AudioAsset;
        }

        public class SeXML
        {
            [XmlElementAttribute("AudioAsset")]
            public AudioAssetXML[] AudioAsset;
        }

        public class AudioAssetXML
        {
            [XmlAttributeAttribute("Filename")]
            public string Filename;

			[XmlAttributeAttribute("Loop")]
			public bool Loop;
        }
    }
}
