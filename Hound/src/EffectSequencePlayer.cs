/*
 * Plays one effect sequence at a fixed position. The constructor emits the first frame's elements.
 * Each Update advances the sequence time, switches frameIndex when the time enters a later frame's
 * window, and emits that frame's elements into the EffectManager. A frame is resolved through
 * EffectList from frame ID to parts to asset texture. Update returns false once the time reaches
 * the last frame's Time, and the manager then drops the player.
 */
using Sce.PlayStation.Core;

namespace Hound
{
	internal class EffectSequencePlayer
	{
		EffectManager effectManager;
		EffectList effectList;
		EffectSequence sequence;
		Vector3 position;

		/// <summary>
		/// フレームインデックス
		/// </summary>
		private int frameIndex = 0;
		/// <summary>
		/// シーケンスの時間
		/// </summary>
		private int time = 0;
		public EffectSequencePlayer(EffectManager effectManager, EffectList effectList, EffectSequence sequence, Vector3 position)
		{
			this.effectManager = effectManager;
			this.effectList = effectList;
			this.sequence = sequence;
			this.position = position;
			Frame();
		}
		public bool Update(GameTime gameTime)
		{
			//時間を進める
			time += (int)gameTime.Elapsed;
			//時間がオーバー？
			if (time >= sequence.FrameList[sequence.FrameList.Count - 1].Time)
			{
				return false;
			}
			time %= sequence.FrameList[sequence.FrameList.Count - 1].Time;
			for (int i = 0; i < sequence.FrameList.Count; i++)
			{
				int start = 0;
				if (start <= time && time < sequence.FrameList[i].Time)
				{
					if (i != frameIndex)
					{
						frameIndex = i;
						Frame();
					}
					break;
				}
				start = sequence.FrameList[i].Time;
			}
			return true;
		}
		private void Frame()
		{
			EffectSequenceFrame seqFrame = sequence.FrameList[frameIndex];
			EffectFrame frame = effectList.FrameList[(int)seqFrame.FrameID];
			foreach (var parts in frame.FrameList)
			{
				EffectParts partsFrame = effectList.PartsList[(int)parts.PartsID];
				EffectAsset asset = effectList.AssetList[(int)partsFrame.AssetID];
				EffectElement element = new EffectElement();
				element.Position = position;
				element.Texture = asset.Texture;
				element.TextureHash = asset.Texture.GetHashCode();
				// Life is the time left until this frame's end time, so the elements expire when
				// the next frame takes over; for example, a frame end of 300 with time 120 gives
				// 180 ms.
				element.Life = seqFrame.Time - time;
				// Normalizes the pixel rectangle to 0..1 as (left, top, right, bottom).
				element.Cut = new Vector4(partsFrame.X / asset.Texture.Width, partsFrame.Y / asset.Texture.Height, (partsFrame.X / asset.Texture.Width) + (partsFrame.Width / asset.Texture.Width), (partsFrame.Y / asset.Texture.Height) + (partsFrame.Height / asset.Texture.Height));
				effectManager.AddEffectElement(element);
			}
		}
	}
}
