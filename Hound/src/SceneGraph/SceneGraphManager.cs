/*
 * Holds the top-level nodes, the draw events and the current camera. Update advances every node
 * and then prepares each draw event. Draw hands control to each draw event, which calls back
 * Draw(drawEvent, gameTime) to walk the nodes once per pass.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Hound.SceneGraph
{
	public class SceneGraphManager : System.IDisposable
	{
		private List<Node> nodes = new List<Node> ();
		public List<DrawEvent> drawEvents = new List<DrawEvent> ();
		private CameraNode currentCamera;

		public CameraNode CurrentCamera
		{
			set { currentCamera = value; }
			get { return currentCamera; }
		}

		public virtual void Dispose ()
		{
			foreach (Node n in nodes)
				n.Dispose ();

			currentCamera.Dispose ();

			foreach (DrawEvent drawEvent in drawEvents)
				drawEvent.Dispose ();
		}

		public void Update (GameTime gameTime)
		{
			foreach (Node n in nodes)
				n.Update (gameTime);

			foreach (DrawEvent drawEvent in drawEvents)
				drawEvent.Prepare (gameTime);
		}

		public void Draw (GameTime gameTime)
		{
			foreach (DrawEvent drawEvent in drawEvents)
				drawEvent.Draw (this, gameTime);
		}

		/// <summary>
		/// A DrawEvent calls this for each pass it draws; BasicDrawEvent calls it twice per frame.
		/// </summary>
		public void Draw (DrawEvent drawEvent, GameTime gameTime)
		{
			foreach (Node n in nodes)
				n.Draw (drawEvent, gameTime);
		}

		public void AddDrawEvent (DrawEvent drawEvent)
		{
			drawEvents.Add (drawEvent);
		}

		public void AddNode (Node node)
		{
			nodes.Add (node);
		}

		/// <summary>
		/// Removes the node from the top-level list only and does not dispose it.
		/// </summary>
		public void RemoveChild (Node node)
		{
			nodes.Remove (node);
		}
	}
}
