/*
 * Builds a SpriteData from a little-endian binary stream made of four sections read in a fixed
 * order: textures, sprite parts, nodes, then frame sequences. Each section looks up earlier ones
 * by numeric id through local dictionaries, so a section can only refer to ids that appeared
 * before it. Textures are loaded through the ContentManager and kept both in the id table and in
 * the result.
 */
using System.IO;
using System.Collections.Generic;

using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

using Hound.Graphics;

namespace Hound.Content
{
	/// <summary>
	/// スプライトデーター読み込みを行う
	/// </summary>
	public class SpriteDataReader : ContentReader
	{		
		/// <summary>
		/// Device handed to every SpriteImageNode built while reading nodes.
		/// </summary>
		private GraphicsDevice m_pDevice;
		
		public SpriteDataReader( GraphicsDevice graphicsdevice )
		{
			m_pDevice = graphicsdevice;
		}

		/// <summary>
		/// Format is one length byte followed by that many bytes, each byte widened straight to a
		/// char with no text decoding. A zero length gives "", and a zero byte inside the data ends
		/// the string early; the extra terminator slot stops the loop when no zero byte appears.
		/// </summary>
		private string _GetString( CompatibleEndianBinaryReader _file )
		{
			//	文字列を取得
			byte l_len = _file.ReadUInt8();
			if( 0 < l_len )
			{
				byte[] l_string = new byte[ l_len + 1];
				_file.Read( l_string, 0, l_len );
				l_string[l_len] = 0;
				string l_r = "";
				for( int i = 0; l_string[i] != 0; ++i )
				{
					l_r += (char)l_string[i];
				}
				l_r = l_r ?? "";
				return l_r;
			}
			//	文字列が空
			return "";
		}

		public override object Read( ContentManager content, File file )
		{
			//	読み込んで使用する
			CompatibleEndianBinaryReader l_file = new CompatibleEndianBinaryReader( file.Stream );
			//	リトルエンディアン
			l_file.LittleEndian = true;	
			SpriteData l_spriteData = new SpriteData();

			//	テクスチャ
			Dictionary<uint, Texture2D> l_texture2DTable = new Dictionary<uint, Texture2D>();
			uint l_texture2DNum = 0;
			l_texture2DNum = l_file.ReadUInt32();
			for( uint i = 0; i < l_texture2DNum; ++i )
			{
				uint l_id = l_file.ReadUInt32();
				// Texture paths are relative to the sprite file's own directory; for example
				// "sprites/a.bin" with name "t.png" gives "sprites/t.png". Root is cleared around
				// Load and then restored.
				string l_filepath = Path.GetDirectoryName( file.Filename ) + "/" + _GetString( l_file );
				string l_root = content.Root;
				content.Root = "";
				Texture2D l_texture = content.Load<Texture2D>(l_filepath);
				content.Root = l_root;
				l_texture2DTable[l_id] = l_texture;	//	キー：識別ID値：テクスチャ情報
				l_spriteData.Textures.Add( l_texture );
			}

			//	スプライトパーツ
			Dictionary<uint, SpriteParts> l_spriteTable = new Dictionary<uint, SpriteParts>();
			uint l_spritePartsNum = l_file.ReadUInt32();
			for( uint i = 0; i < l_spritePartsNum; ++i )
			{
				SpriteParts l_parts = new SpriteParts();
				uint l_id = l_file.ReadUInt32();
				uint l_teture2DId = l_file.ReadUInt32();
				// The texture id must have been read in the texture section, otherwise the
				// dictionary indexer throws KeyNotFoundException.
				l_parts.Texture = l_texture2DTable[l_teture2DId];
				CRectI32 l_rect = new CRectI32();
				l_rect.Left = l_file.ReadInt32();
				l_rect.Top = l_file.ReadInt32();
				l_rect.Right = l_file.ReadInt32();
				l_rect.Bottom = l_file.ReadInt32();
				// The file stores width and height, which are turned into edges here; Left 10 with
				// width 32 gives Right 42.
				l_rect.Right += l_rect.Left;
				l_rect.Bottom += l_rect.Top;
				l_parts.Rectangle = l_rect;
				int l_originX = l_file.ReadInt32();
				int l_originY = l_file.ReadInt32();
				l_parts.Origin.X =(int)l_originX;
				l_parts.Origin.Y =(int)l_originY;
				//	登録
				l_spriteTable[l_id] = l_parts;
			}

			//	ノード
			Dictionary<uint, SpriteNode> l_nodeTable = new Dictionary<uint, SpriteNode>();
			uint l_nodeNum = l_file.ReadUInt32();
			for( uint i = 0; i < l_nodeNum; ++i )
			{
				SpriteNode l_node = new SpriteNode();
				uint l_id = l_file.ReadUInt32();
				uint l_imageNum = l_file.ReadUInt32();

				for( uint j = 0; j < l_imageNum; ++j )
				{
					uint l_spriteId = l_file.ReadUInt32();
					
					SpriteImageNode l_image = new SpriteImageNode( m_pDevice );
					int l_x = l_file.ReadInt32();
					int l_y = l_file.ReadInt32();
					float l_scaleX = l_file.ReadSingle();
					float l_scaleY = l_file.ReadSingle();
					float l_radian = l_file.ReadSingle();
					l_image.SetPosition( new Vector2( l_x, l_y ) );
					l_image.SetScale( new Vector2( l_scaleX, l_scaleY ) );
					l_image.SetAngle( l_radian );
					l_image.AddSpriteParts( l_spriteTable[l_spriteId] );
					// Each image node holds exactly one part, so index 0 selects it.
					l_image.SetSpriteParts( 0 );
					l_node.AddNode( l_image );
				}
				l_nodeTable[l_id] = l_node;
			}

			//	フレーム
			uint l_frameNum = l_file.ReadUInt32();
			for( uint i = 0; i < l_frameNum; ++i )
			{
				SpriteFrameNode l_frame = new SpriteFrameNode();
				TimeLineController l_controller = new TimeLineController();
				string l_sequenceName = "";
				l_frame.SetController( l_controller );
				//	Sequenceの名前を採取
				l_sequenceName = _GetString( l_file );
				//	ループの有無
				byte l_loop = l_file.ReadUInt8();
				l_controller.SetLoop( l_loop != 0 );
				
				uint l_timelineNum = l_file.ReadUInt32();
				// The layer counts timeline entries in read order, so entry j creates a
				// part-change keyframe for layer j, and its node is added to the frame in that
				// same order.
				int l_layer = 0;
				for( uint j = 0; j < l_timelineNum; ++j )
				{	
					KeyFrame l_keyFrame = new KeyFrame();
					uint l_nodeid = l_file.ReadUInt32();
					uint l_partId = l_file.ReadUInt32();
					KeyFrame.CreatePartChangeAnime( ref l_keyFrame, l_partId, (uint)l_layer );
					l_controller.AddKeyFrame( l_keyFrame );
					// The node id must come from the node section already read.
					l_frame.AddSpriteFrame( l_nodeTable[l_nodeid] );
					++l_layer;
				}

				l_spriteData.Timelines.Add( l_controller );
				// A repeated sequence name replaces the earlier frame here, while that earlier
				// frame's controller stays in Timelines.
				l_spriteData.Sequences[l_sequenceName] = l_frame;
			}

			return l_spriteData;
		}

		public override string GetName()
		{
			return typeof( SpriteData ).FullName;
		}
	}
}
