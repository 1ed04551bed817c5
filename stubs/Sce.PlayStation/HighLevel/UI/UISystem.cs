// Stand-in for the PlayStation Mobile SDK: UISystem, the UI Scene and its RootWidget
// (Sce.PlayStation.HighLevel.UI). Render draws nothing; Update hands the touches to the widgets.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>
	/// Screen-sized, at the origin; it takes no touch itself.
	/// </summary>
	public class RootWidget : ContainerWidget
	{
		internal RootWidget()
		{
			TouchResponse = false;
			SetSize( UISystem.ScreenWidth, UISystem.ScreenHeight );
		}
	}

	public class Scene
	{
		public Scene()
		{
			RootWidget = new RootWidget();
		}

		public RootWidget RootWidget { get; private set; }
	}

	/// <summary>
	/// Touch routing in screen pixels (origin top left, Y down), from TouchData X and Y in -0.5..0.5:
	/// - Down: the topmost widget under the finger (children before their parent, last added first;
	///   invisible widgets and their children, and widgets with TouchResponse false, skipped) gets a
	///   TouchEvent Down and keeps the finger (by TouchData.ID); a Button gets pressed.
	/// - Move (only when the finger moved): goes to that widget; a Button is pressed only while the
	///   finger is on it.
	/// - Up: goes to that widget; a Button pressed by that finger and still under it fires
	///   ButtonAction. Canceled is an Up that fires nothing.
	/// While a Dialog is shown, the topmost one takes the touches instead of the scene.
	/// </summary>
	public static class UISystem
	{
		private class Finger
		{
			public Widget Widget;
			public float X, Y;
		}

		private static readonly object sync = new object();
		private static Scene scene;
		private static readonly List<Dialog> dialogs = new List<Dialog>();
		private static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
		private static readonly List<EditableText> editing = new List<EditableText>();

		internal static float ScreenWidth = 960.0f;
		internal static float ScreenHeight = 544.0f;

		public static void Initialize( GraphicsContext graphics )
		{
			ScreenWidth = graphics.Screen.Width;
			ScreenHeight = graphics.Screen.Height;
			scene = null;
			fingers.Clear();
			lock( sync )
			{
				dialogs.Clear();
			}
		}

		public static void SetScene( Scene newScene, object transition )
		{
			scene = newScene;
			fingers.Clear();
		}

		public static void Render()
		{
		}

		public static void Update( List<TouchData> touchDataList )
		{
			foreach( var edit in editing.ToArray() )
			{
				if( edit.PollInput() ) editing.Remove( edit );
			}
			if( touchDataList == null ) return;
			foreach( var data in touchDataList.ToArray() )
			{
				float x = ( data.X + 0.5f ) * ScreenWidth;
				float y = ( data.Y + 0.5f ) * ScreenHeight;
				Widget root = TouchRoot();
				Finger finger;
				fingers.TryGetValue( data.ID, out finger );
				if( data.Status == TouchStatus.Down )
				{
					if( finger != null )
					{
						// A second Down without an Up: the old press ends without firing.
						fingers.Remove( data.ID );
						finger.Widget.ReceiveTouch( new TouchEvent { Type = TouchEventType.Up }, false );
					}
					Widget hit = root != null ? root.HitTest( x, y ) : null;
					if( hit == null ) continue;
					fingers[ data.ID ] = new Finger { Widget = hit, X = x, Y = y };
					hit.ReceiveTouch( new TouchEvent { Type = TouchEventType.Down }, true );
				}
				else if( data.Status == TouchStatus.Move )
				{
					if( finger == null || ( finger.X == x && finger.Y == y ) ) continue;
					finger.X = x;
					finger.Y = y;
					bool inside = finger.Widget.IsShownIn( root ) && finger.Widget.Contains( x, y );
					finger.Widget.ReceiveTouch( new TouchEvent { Type = TouchEventType.Move }, inside );
				}
				else if( data.Status == TouchStatus.Up || data.Status == TouchStatus.Canceled )
				{
					if( finger == null ) continue;
					fingers.Remove( data.ID );
					bool inside = data.Status == TouchStatus.Up
						&& finger.Widget.IsShownIn( root ) && finger.Widget.Contains( x, y );
					finger.Widget.ReceiveTouch( new TouchEvent { Type = TouchEventType.Up }, inside );
				}
			}
		}

		private static Widget TouchRoot()
		{
			lock( sync )
			{
				if( dialogs.Count > 0 ) return dialogs[ dialogs.Count - 1 ];
			}
			return scene != null ? scene.RootWidget : null;
		}

		internal static void ShowDialog( Dialog dialog )
		{
			lock( sync )
			{
				dialogs.Remove( dialog );
				dialogs.Add( dialog );
			}
		}

		internal static void HideDialog( Dialog dialog )
		{
			lock( sync )
			{
				dialogs.Remove( dialog );
			}
		}

		internal static void Watch( EditableText edit )
		{
			if( !editing.Contains( edit ) ) editing.Add( edit );
		}
	}
}
