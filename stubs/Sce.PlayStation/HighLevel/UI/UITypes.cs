// Stand-in for the PlayStation Mobile SDK: UI value types, enums, touch event types and effects
// (Sce.PlayStation.HighLevel.UI).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sce.PlayStation.HighLevel.UI
{
	public struct UIColor
	{
		public float R, G, B, A;

		public UIColor( float r, float g, float b, float a )
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	/// <summary>
	/// A class, as in the SDK, so that label.Font.Size = n changes the label's own font.
	/// </summary>
	public class UIFont
	{
		public UIFont()
		{
			Size = 25;
		}

		public int Size { get; set; }
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	public enum VerticalAlignment
	{
		Top,
		Middle,
		Center,
		Bottom
	}

	public enum ImageScaleType
	{
		Stretch,
		Center,
		AspectInside
	}

	public enum ButtonStyle
	{
		Custom,
		Transparent
	}

	public enum ProgressBarStyle
	{
		Normal,
		Animation
	}

	public enum ScrollBarVisibility
	{
		ScrollingVisible
	}

	/// <summary>
	/// Only the default: Label wraps at any character.
	/// </summary>
	public enum LineBreak
	{
		Character
	}

	public enum TouchEventType
	{
		Down,
		Move,
		Up
	}

	public class TouchEvent
	{
		public TouchEventType Type;
	}

	public class TouchEventCollection : IEnumerable<TouchEvent>
	{
		private readonly List<TouchEvent> events = new List<TouchEvent>();

		internal TouchEventCollection( TouchEvent touch )
		{
			events.Add( touch );
		}

		public int Count
		{
			get { return events.Count; }
		}

		public TouchEvent this[ int index ]
		{
			get { return events[ index ]; }
		}

		public IEnumerator<TouchEvent> GetEnumerator()
		{
			return events.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return events.GetEnumerator();
		}
	}

	public class TouchEventArgs : EventArgs
	{
		internal TouchEventArgs( TouchEvent touch )
		{
			TouchEvents = new TouchEventCollection( touch );
		}

		public TouchEventCollection TouchEvents { get; private set; }
	}

	public class TextChangedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Effects run at once: nothing is animated.
	/// </summary>
	public abstract class Effect
	{
		public float Time { get; set; }
	}

	public class FadeInEffect : Effect
	{
	}

	public class FadeOutEffect : Effect
	{
	}
}
