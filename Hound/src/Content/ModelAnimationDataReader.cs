/*
 * Parses a binary animation file into a ModelAnimationData: an optional animation name, then a
 * count of key sets. Each key set holds a name, matrix keys that are kept, and position, rotation,
 * scale and effect keys that are read only to move past them. The format has no offsets, so every
 * field must be read in file order, and leaving out one read would shift all later values. Each
 * key set is linked to its parent animation and stored both in list order and by name.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.IO;
using Hound.Graphics;

namespace Hound.Content
{
	public class ModelAnimationDataReader : ContentReader
	{
		public override object Read (ContentManager content, File file)
		{
			byte[] buffer = new byte[file.Length];
			file.Read(buffer, (int)file.Length);

			var stream = new System.IO.MemoryStream(buffer);
			var br = new CompatibleEndianBinaryReader(stream);
			br.LittleEndian = true;	// iPHONE ですので

			var anim = new ModelAnimationData();

			// レイアウト ラッパーをアニメーション再生するのでその名前つけたい
			// .animdata に名前がつけられていないそうです
			var strlen = br.ReadInt32();
			// A length of zero or less means no name, so Name keeps its default and no bytes are
			// consumed.
			if (strlen > 0)
				anim.Name = System.Text.Encoding.ASCII.GetString (br.ReadBytes (strlen));

			var keySetCount = br.ReadUInt32();
			for (uint i = 0; i < keySetCount; ++i)
			{
				var keyset = new ModelAnimationKeySet();

				keyset.Parent = anim;
				
				strlen = br.ReadInt32();
				if (strlen > 0)
					keyset.Name = System.Text.Encoding.ASCII.GetString (br.ReadBytes (strlen));

				// Each matrix key is a uint time followed by 16 floats, 68 bytes in all.
				var matrixKeySetCount = br.ReadUInt32();
				for (uint j = 0; j < matrixKeySetCount; ++j)
				{
					var key = new MatrixKeySet();
					var time = br.ReadUInt32();
					key.Time = time;
					key.Transform = new Matrix4 (
						br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle(),
						br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle(),
						br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle(),
						br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle()
					);

					keyset.MatrixKeyList.Add (key);
				}

				/*
				 * PS3 用 移動前
				 * サポート対象に加えるのは後
				 * 3ds の animdata に以下みあたらないのでサポートせず */

				var posKeySetCount = br.ReadUInt32();
				// Position keys are 16 bytes each (a time plus three floats). They are read and
				// dropped so that the stream stays in step for the next block.
				if (posKeySetCount != 0)
					System.Console.WriteLine("アニメーションデータに位置キーセットが含まれていますがサポートされていません。");
				for (uint j = 0; j < posKeySetCount; ++j)
				{
					var time = br.ReadUInt32();
					var vec3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
				}

				// Rotation keys are 20 bytes each, a time plus a four-float quaternion, and are
				// discarded in the same way.
				var rotKeySetCount = br.ReadUInt32();
				if (rotKeySetCount != 0)
					System.Console.WriteLine("アニメーションデータに回転キーセットが含まれていますがサポートされていません。");
				for (uint j = 0; j < rotKeySetCount; ++j)
				{
					var time = br.ReadUInt32();
					var quat = new Quaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
				}

				var sclKeySetCount = br.ReadUInt32();
				if (sclKeySetCount != 0)
					System.Console.WriteLine("アニメーションデータにスケールキーセットが含まれていますがサポートされていません。");
				for (uint j = 0; j < sclKeySetCount; ++j)
				{
					var time = br.ReadUInt32();
					var vec3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
				}

				/*
				 * エフェクトキーセットは無い予定
				 */
				var uvKeySetCount = br.ReadUInt32();
				if (uvKeySetCount != 0)
					System.Console.WriteLine("アニメーションデータにエフェクトキーセットが含まれていますがサポートされていません。");
				// Each effect key has a time and a length-prefixed ASCII file name, and both are
				// read and discarded.
				for (uint j = 0; j < uvKeySetCount; ++j)
				{
					var time = br.ReadUInt32();
					var fileNameLength = br.ReadInt32();
					if (fileNameLength > 0)
					{
						var fileName = System.Text.Encoding.ASCII.GetString (br.ReadBytes (fileNameLength));
					}
				}

				// The key set is registered under keyset.Name, which stays unset when its length
				// field was zero or less.
				anim.KeySetList.Add(keyset);
				// 辞書登録
				anim.KeySetMap.Add (keyset.Name, keyset);
			}
			return anim;
		}

		public override string GetName()
		{
			return typeof(ModelAnimationData).FullName;
		}
	}
}
