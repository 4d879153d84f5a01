using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rockabilly.Common
{
	/// <summary>
	/// A borderless box that fades in when it loads, up to MAX_OPACITY, and that the user moves
	/// by dragging it, or any control wired to its mouse handlers, with the left mouse button.
	/// </summary>
	public class RockaBox : Form
	{
		/// <summary>
		/// The opacity that the fade-in stops at. A box that sets none ends fully opaque.
		/// </summary>
		protected double MAX_OPACITY = 1.0;
		private System.Windows.Forms.Timer timer_FadeIn;
		private bool Dragging = false;
		private Point DragStartMouse;
		private Point DragStartLocation;

		public RockaBox()
		{
			timer_FadeIn = new System.Windows.Forms.Timer();
			timer_FadeIn.Interval = 40;
			timer_FadeIn.Tick += new System.EventHandler(this.timer_FadeIn_Tick);
			this.Load += new System.EventHandler(this.RockaBox_Load);
		}

		private void RockaBox_Load(object sender, System.EventArgs e)
		{
			timer_FadeIn.Start();
		}

		private void timer_FadeIn_Tick(object sender, System.EventArgs e)
		{
			double opacity = Math.Min(this.Opacity + 0.1, MAX_OPACITY);
			this.Opacity = opacity;
			if (opacity >= MAX_OPACITY) timer_FadeIn.Stop();
		}

		protected void RockaBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				// e.X and e.Y belong to whichever control sent the event, so the drag is worked
				// out in screen coordinates.
				Dragging = true;
				DragStartMouse = Control.MousePosition;
				DragStartLocation = this.Location;
			}
		}

		protected void RockaBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (Dragging) {
				Point mouse = Control.MousePosition;
				this.Location = new Point(DragStartLocation.X + mouse.X - DragStartMouse.X,
					DragStartLocation.Y + mouse.Y - DragStartMouse.Y);
			}
		}

		protected void RockaBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Dragging = false;
		}
	}
}
