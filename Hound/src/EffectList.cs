using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace Hound
{
	/// <summary>
	/// Effect data that EffectManager plays: named sequences of frames, each frame a list of parts
	/// cut from the assets' textures.
	/// </summary>
	public class EffectList
	{
		public Dictionary<string, EffectSequence> SequenceList = new Dictionary<string, EffectSequence>();
		public List<EffectFrame> FrameList = new List<EffectFrame>();
		public List<EffectParts> PartsList = new List<EffectParts>();
		public List<EffectAsset> AssetList = new List<EffectAsset>();
	}

	/// <summary>
	/// Frames of one sequence; Time is the frame's end time in ms.
	/// </summary>
	public class EffectSequence
	{
		public List<EffectSequenceFrame> FrameList = new List<EffectSequenceFrame>();
	}

	public class EffectSequenceFrame
	{
		public int FrameID;
		public int Time;
	}

	/// <summary>
	/// The parts shown together in one frame.
	/// </summary>
	public class EffectFrame
	{
		public List<EffectFrameParts> FrameList = new List<EffectFrameParts>();
	}

	public class EffectFrameParts
	{
		public int PartsID;
	}

	/// <summary>
	/// A pixel rectangle of an asset's texture.
	/// </summary>
	public class EffectParts
	{
		public int AssetID;
		public float X;
		public float Y;
		public float Width;
		public float Height;
	}

	public class EffectAsset
	{
		public Texture2D Texture;
	}
}
