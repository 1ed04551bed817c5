/*
 * Builds one tappable avatar card inside a parent container: a background frame, the avatar image,
 * a name label under it, a mask overlay and a button covering most of the card. Reset picks the
 * image and the name from the mod cache by the numeric type, then creates the widgets in that
 * stacking order. A tap on the button goes to the handler most recently stored by
 * SetOnClickListener. IsClickListen lets a shared handler tell which card raised the event.
 * GetImage and GetString are virtual, so subclasses can change what the card shows.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using LabelUI = Sce.PlayStation.HighLevel.UI.Label;
using Rectangle = Sce.PlayStation.Core.Rectangle;
using Collections = System.Collections.Generic;
using IO = System.IO;
using Math = System.Math;
using Sound = Sce.PlayStation.Core.Audio.Sound;
using SoundPlayer = Sce.PlayStation.Core.Audio.SoundPlayer;
using Task = System.Threading.Tasks.Task;
using Text = System.Text;
using Touch = Sce.PlayStation.Core.Input.Touch;
using TouchData = Sce.PlayStation.Core.Input.TouchData;
using Texture2D = Sce.PlayStation.Core.Graphics.Texture2D;
using Timer = System.Timers.Timer;
using Zip = ICSharpCode.SharpZipLib.Zip;

namespace Calterex
{
	public class AvatarIcon
	{
		private int type;
		private int id;
		private ContainerWidget	view;
		private ImageBox			back;
		private ImageBox			icon;
		private LabelUI			name;
		private ImageBox			mask;
		private Button			collide;
		
		private ImageAsset		avatarimage;
		private string avatarname;
		
		private EventHandler<TouchEventArgs> collideevent;
		
		/// <summary>
		/// Load failures are caught and only logged, so the widgets below are still built. The name
		/// field is assigned only when the table holds the id, so a failed lookup leaves the name
		/// from an earlier Reset in place.
		/// </summary>
		public virtual void Reset(SceneBase scene, ModCache mods, ContainerWidget parent, Vector2 point, int type, int id)
		{
			this.type = type;
			this.id = id;
			
			//Pick up image and string
			try
			{
				ImageAsset avatar = null;
				Collections.Dictionary<int,string> avatarstring = null;
				
				// Type 0 takes icon category 2 with the kabu name table, and types 1, 2 and 3 all
				// take category 3 with the avatar name table. Any other type leaves avatar null,
				// which then clears the stored image.
				if (this.type==0)
				{
					avatar = mods.LoadIcon(scene, 2, this.id);
					avatarstring = scene.Data().Mods.LoadString(scene.Game(),Server.STRINGS_KABUNAME);
				}
				else if (this.type==1)
				{
					avatar = mods.LoadIcon(scene, 3, this.id);
					avatarstring = scene.Data().Mods.LoadString(scene.Game(),Server.STRINGS_AVATARNAME);
				}
				else if (this.type==2)
				{
					avatar = mods.LoadIcon(scene, 3, this.id);
					avatarstring = scene.Data().Mods.LoadString(scene.Game(),Server.STRINGS_AVATARNAME);
				}
				else if (this.type==3)
				{
					avatar = mods.LoadIcon(scene, 3, this.id);
					avatarstring = scene.Data().Mods.LoadString(scene.Game(),Server.STRINGS_AVATARNAME);
				}

				this.avatarimage = avatar;
				if (avatarstring!=null && avatarstring.ContainsKey(this.id))
				{
					string avatarname = avatarstring[this.id];
					// Names longer than eight characters get a line break after the eighth, e.g.
					// "ABCDEFGHIJ" shows as "ABCDEFGH" over "IJ" inside the 42-unit-high label.
					if (avatarname.Length>8) { avatarname = avatarname.Insert(8,"\n"); }
					this.avatarname = avatarname;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
			}


			// The card is 132 by 172 units, the extra 40 holding the name; every rectangle passes
			// through LocalScreen.Rect with the scene.
			view  = scene.PSMUIView(parent,LocalScreen.Rect(scene,point.X,point.Y,132,132+40));

			back  = scene.PSMUIImageView(view,LocalScreen.Rect(scene,0,0,132,132+40));
			back .Image = scene.Data().BmpIcon;
			back .ImageScaleType =ImageScaleType.Stretch;

			icon  = scene.PSMUIImageView(view,LocalScreen.Rect(scene,18,8,96,97));
			// Goes through the virtual getter, so an override can supply a different image from
			// the one loaded above; the name label does the same with GetString.
			icon .Image = GetImage(scene,mods);
			icon .ImageScaleType =ImageScaleType.Stretch;

			name  = scene.PSMUITextView(view, LocalScreen.Rect(scene,0,110,132,42));
			name.VerticalAlignment =VerticalAlignment.Top;
			name.HorizontalAlignment =HorizontalAlignment.Center;
			name.Font.Size = LocalScreen.FontSize(scene,16);
			name.TextColor = new UIColor(1.0f,1.0f,1.0f,1.0f);
			name.Text  = GetString(scene);

			// The mask covers the whole card and starts visible until MaskVisible changes it.
			mask  = scene.PSMUIImageView(view,LocalScreen.Rect(scene,0,0,132,132+40));
			mask .Image = scene.Data().BmpIconMask;
			mask .ImageScaleType =ImageScaleType.Stretch;
			mask.Visible = true;

			// The hit area is 112 by 152 from the top-left corner, smaller than the 132 by 172
			// card.
			collide   = scene.PSMUIButtonView(view,LocalScreen.Rect(scene,  0,  0,112,152));
			collide .Style = ButtonStyle.Custom;
			// The handler reads collideevent at tap time, so a listener set after Reset still
			// takes effect, and a tap does nothing while it is null.
			collide.ButtonAction +=(sender,e) => {
				if (collideevent!=null) { collideevent(sender,e); }
			};
		}
		public virtual void Resume(SceneBase scene, ModCache mods)
		{
		}

		public virtual void Pause(SceneBase scene)
		{
		}

		public virtual ImageAsset GetImage(SceneBase scene, ModCache mods)
		{
			return avatarimage;
		}

		public virtual string GetString(SceneBase scene)
		{
			return avatarname;
		}

	public virtual void MaskVisible(bool flag)
		{
			mask.Visible = flag;
		}

		public virtual void SetOnClickListener(EventHandler<TouchEventArgs> l)
		{
			collideevent = l;
		}

		public virtual bool IsClickListen(Button b)
		{
			return (this.collide==b);
		}
	}
}
