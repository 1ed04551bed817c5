/*
 * Wraps a touchable image button built from UI widgets: a panel holding the button image, a press
 * mask, a label and a custom-styled Button that catches touches. Reset creates the widgets and
 * hooks the Button's events once; TouchActive then swaps the handler delegates in or out, and
 * OnEvented lets a per-frame caller read a press exactly once.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class ImageButtonView
	{
		protected Panel		view;
		protected ImageBox	back;
		protected ImageBox	mask;
		protected Label		label;
		protected Button	collide;
		protected bool		onevent;

		/// <summary>
		/// Swappable targets for the Button's events; null means the button ignores touches.
		/// </summary>
		protected EventHandler<TouchEventArgs> collidebutton;
		protected EventHandler<TouchEventArgs> collidetouch;

		public void Reset( SceneBase scene, ContainerWidget parent, ImageAsset buttonimage, ImageAsset maskimage, Vector2 point )
		{
			// This overload sizes the button from the image's own width and height.
			Reset( scene, parent, buttonimage, maskimage, new Rectangle( point.X, point.Y, buttonimage.Width, buttonimage.Height ) );
		}
		public void Reset( SceneBase scene, ContainerWidget parent, ImageAsset buttonimage, ImageAsset maskimage, Rectangle rect )
		{
			view	= scene.PSMUIView( parent, LocalScreen.Rect( scene, rect.X, rect.Y, rect.Width, rect.Height ) );
			back	= scene.PSMUIImageView( view, LocalScreen.Rect( scene, 0, 0, rect.Width, rect.Height ) );
			back.Image				= buttonimage;
			back.ImageScaleType		= ImageScaleType.Center;
			mask	= scene.PSMUIImageView( view, LocalScreen.Rect( scene, 0, 0, rect.Width, rect.Height ) );
			mask.Image				= maskimage;
			mask.ImageScaleType		= ImageScaleType.Center;
			label	= scene.PSMUITextView( view, LocalScreen.Rect( scene, 0, 0, rect.Width, rect.Height ) );
			collide	= scene.PSMUIButtonView( view, LocalScreen.Rect( scene, 0, 0, rect.Width, rect.Height ) );
			collide.Style		= ButtonStyle.Custom;
			// These forwarders are subscribed once and call whatever delegate is current, so
			// enabling or disabling never needs to unsubscribe.
			collide.ButtonAction	+= delegate( object sender, TouchEventArgs e ) {
				if ( collidebutton != null ) collidebutton( sender, e );
			};
			collide.TouchEventReceived	+= delegate( object sender, TouchEventArgs e ) {
				if ( collidetouch != null ) collidetouch( sender, e );
			};
			TouchActive( false );
		}
		public void SetImage( ImageAsset buttonimage )
		{
			back.Image				= buttonimage;
			back.ImageScaleType		= ImageScaleType.Center;
		}
		public void TouchActive( bool flag )
		{
			if ( flag == true )
			{
				collidebutton	= delegate( object sender, TouchEventArgs e ) {
					onevent		= true;
				};
				// The mask shows while a finger is down and is hidden on lift or on any move, so
				// dragging drops the pressed look.
				collidetouch	= delegate( object sender, TouchEventArgs e ) {
					TouchEventArgs eve = e;
					if ( eve.TouchEvents != null && eve.TouchEvents.Count > 0 ) {
						if ( eve.TouchEvents[0].Type == TouchEventType.Down ) {
							mask.Visible	= true;
						} else if ( eve.TouchEvents[0].Type == TouchEventType.Up ) {
							mask.Visible	= false;
						} else if ( eve.TouchEvents[0].Type == TouchEventType.Move ) {
							mask.Visible	= false;
						}
					}
				};
			}
			else
			{
				collidebutton	= null;
				collidetouch	= null;
				mask.Visible	= false;
				onevent		= false;
			}
		}
		public void TouchDisable()
		{
			TouchActive( false );
			back.Visible	= false;
		}
		/// <summary>
		/// Read-and-clear: a press is reported on one call only, so polling each frame sees it
		/// once.
		/// </summary>
		public bool OnEvented()
		{
			bool	flag = onevent;
			onevent		= false;
			return flag;
		}
	};
} // Calterex
