/*
 * Plain data holders for sprite animation. NamedFrame labels a frame with a time, a type and the
 * name of a frame to jump to. SpriteCommand carries per-sprite draw parameters that mirror
 * SpriteBatch.Draw's arguments. SpriteData groups textures, a root node, timelines and named
 * sequences.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace Hound.Graphics
{
    public class NamedFrame
    {
        public string Name;
        public int Time;
        public NamedFrameType Type;
        public string JumpFrame;

        public NamedFrame()
        {
        }
    }

    public class SpriteCommand
    {
        public Vector2 Position;
        public CRectI32 SourceRectangle;
	    public CRectI32 DestinationRectangle;
	    public Color Color;                   
        public float Rotation;
        public Vector2 Origin;
        public Vector2 Scale;  
        public SpriteEffect Effects;       
        public float LayerDepth;          

        public SpriteCommand()
        {
            this.Scale = Vector2.Zero;           
            this.Effects = SpriteEffect.None;    
            this.LayerDepth = 0.0f;
		    this.Color = Hound.Color.White;
        }
    }

    public class SpriteData
    {
        public List<Texture2D> Textures = new List<Texture2D>();
        public SpriteNode Nodes = null;
        public List<TimeLineController> Timelines = new List<TimeLineController>();
        /// <summary>
        /// Looks up a sequence's root node by its string name.
        /// </summary>
        public Dictionary<string, SpriteNode> Sequences = new Dictionary<string, SpriteNode>();
    }
}
