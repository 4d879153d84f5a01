/*
 * Builds and shows a borderless, top-most promotion dialog centred on the screen. The static Show
 * method is the only way in: it creates the form through the private constructor, fills the title,
 * text and optional image, and picks which buttons appear from its arguments and from whether a
 * fixed browser and mail client executable exist under Program Files. The chosen links are kept in
 * per-instance fields that the click handlers later pass as the argument to those executables.
 * Show blocks until Done closes the form, then disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Reflection;
using System.Resources;
using System.Diagnostics;

namespace Rockabilly.Common
{
	/// <summary>
	/// A RockaBox, displayed in the center of the screen. 
	/// A private dialog used to tell the user about the latest and greatest promotions. 
	/// </summary>
	public class PromotionBox : RockaBox
	{
		/// <summary>
		/// Opens a quoted argument that the TellFriend and Feedback handlers close with a trailing
		/// quote after the stored link.
		/// </summary>
		const string EMAIL_URL_PREFIX = @"/mailurl:mailto:""";
		private System.Windows.Forms.PictureBox pictureBox_Logo;
		private System.Windows.Forms.Label label_Title;
		private System.Windows.Forms.PictureBox pictureBox_Advertisement;
		private System.Windows.Forms.Label label_Advertisement;
		private System.Windows.Forms.Button button_Purchase;
		private System.Windows.Forms.Button button_Download1;
		private System.Windows.Forms.Button button_Download2;
		private System.Windows.Forms.Button button_TellFriend;
		private System.Windows.Forms.Button button_Feedback;
		private System.Windows.Forms.Button button_Continue;

		/// <summary>
		/// Filled by Show only for buttons it makes visible, and read by the matching click handler
		/// as the program argument.
		/// </summary>
		private string DOWNLOAD1_URL = "";
		private string DOWNLOAD2_URL = "";
		private string TELLFRIEND_URL = "";
		private string FEEDBACK_URL = "";
		private readonly string EMAIL_CLIENT = 
			Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
			@"\Outlook Express\msimn.exe";
		private readonly string WEB_BROWSER = 
			Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
			@"\Internet Explorer\iexplore.exe";
		/// <summary>
		/// Set once in the constructor from File.Exists on the two fixed paths; Show reads them to
		/// hide every button whose program is absent.
		/// </summary>
		private bool CanEmail = false;
		private bool CanBrowse = false;

		private System.ComponentModel.Container components = null;

		#region Construction

		/// <summary>
		/// Private, so every instance comes from Show; the two file checks here decide which button
		/// groups Show may reveal.
		/// </summary>
		private PromotionBox()
		{
			MAX_OPACITY = 0.8;
			if (File.Exists(EMAIL_CLIENT)) CanEmail = true;
			if (File.Exists(WEB_BROWSER)) CanBrowse = true;
			InitializeComponent();
			Bitmap bm;
			// Runs after InitializeComponent, which sets a resource background that this image
			// replaces. The top-left pixel colour is treated as the backdrop, read before
			// MakeTransparent changes it. Matching TransparencyKey makes that colour see-through
			// on the borderless form.
			bm = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Promo.MessageScroller.png"));
			Color backdrop = bm.GetPixel(0,0);
			bm.MakeTransparent(backdrop);
			this.BackgroundImage = bm;
			this.TransparencyKey = backdrop;
		}
		/// <summary>
		/// Shows the promotion message to the user.
		/// </summary>
		public static void Show(string PromoTitle, string Promotion, Stream ImageStream, 
			bool ShowPurchase,
			string Download1_Title, string Download1_URL, 
			string Download2_Title, string Download2_URL, 
			string TellFriend_URL, string Feedback_URL) {
			PromotionBox pb = new PromotionBox();
			pb.Text = PromoTitle;
			pb.label_Title.Text = PromoTitle;
			pb.label_Advertisement.Text = Promotion;
			// A null stream leaves the picture box empty, and a stream that fails to decode is
			// swallowed by the empty catch, so the dialog still opens. The stream is not closed
			// here.
			if (ImageStream!=null) {
				try {
					pb.pictureBox_Advertisement.Image = Image.FromStream(ImageStream);
				} catch {}
			}
			// URLs and visibility are applied only when the browser or mail client file was found
			// when the dialog was built; otherwise the buttons that would start it are hidden.
			if (pb.CanBrowse) {
				if (ShowPurchase) {
					pb.button_Purchase.Visible = true;
				} else {
					pb.button_Purchase.Visible = false;
				}
				// Only the title decides visibility: a non-empty title shows the button with
				// whatever URL was passed, and an empty one hides it. These strings are read
				// through Length, so they must not be null when this branch runs.
				if (Download1_Title.Length>0) {
					pb.button_Download1.Text = Download1_Title;
					pb.DOWNLOAD1_URL = Download1_URL;
					pb.button_Download1.Visible = true;
				} else {
					pb.button_Download1.Visible = false;
				}
				if (Download2_Title.Length>0) {
					pb.button_Download2.Text = Download2_Title;
					pb.DOWNLOAD2_URL = Download2_URL;
					pb.button_Download2.Visible = true;
				} else {
					pb.button_Download2.Visible = false;
				}
			} else {
				pb.button_Purchase.Visible = false;
				pb.button_Download1.Visible = false;
				pb.button_Download2.Visible = false;
			}
			if (pb.CanEmail) {
				// Here the link itself decides visibility, since these two buttons keep their
				// designer captions.
				if (TellFriend_URL.Length>0) {
					pb.TELLFRIEND_URL = TellFriend_URL;
					pb.button_TellFriend.Visible = true;
				} else {
					pb.button_TellFriend.Visible = false;
				}
				if (Feedback_URL.Length>0) {
					pb.FEEDBACK_URL = Feedback_URL;
					pb.button_Feedback.Visible = true;
				} else {
					pb.button_Feedback.Visible = false;
				}
			} else {
				pb.button_TellFriend.Visible = false;
				pb.button_Feedback.Visible = false;
			}
			// This blocks until the dialog is closed, for example by Done. A closed modal dialog
			// is only hidden, so it is disposed here.
			pb.ShowDialog();
			pb.Dispose();
		}

		#endregion


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The form, both pictures and both labels forward mouse events to the
		/// RockaBox_Mouse handlers, while the buttons get only Click handlers. Opacity starts at 0.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PromotionBox));
			this.pictureBox_Logo = new System.Windows.Forms.PictureBox();
			this.label_Title = new System.Windows.Forms.Label();
			this.pictureBox_Advertisement = new System.Windows.Forms.PictureBox();
			this.label_Advertisement = new System.Windows.Forms.Label();
			this.button_Purchase = new System.Windows.Forms.Button();
			this.button_Download1 = new System.Windows.Forms.Button();
			this.button_Download2 = new System.Windows.Forms.Button();
			this.button_TellFriend = new System.Windows.Forms.Button();
			this.button_Feedback = new System.Windows.Forms.Button();
			this.button_Continue = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox_Logo
			// 
			this.pictureBox_Logo.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox_Logo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Logo.Image")));
			this.pictureBox_Logo.Location = new System.Drawing.Point(488, 0);
			this.pictureBox_Logo.Name = "pictureBox_Logo";
			this.pictureBox_Logo.Size = new System.Drawing.Size(152, 144);
			this.pictureBox_Logo.TabIndex = 0;
			this.pictureBox_Logo.TabStop = false;
			this.pictureBox_Logo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseUp);
			this.pictureBox_Logo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseMove);
			this.pictureBox_Logo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseDown);
			// 
			// label_Title
			// 
			this.label_Title.BackColor = System.Drawing.Color.Transparent;
			this.label_Title.Font = new System.Drawing.Font("Impact", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Title.ForeColor = System.Drawing.Color.Navy;
			this.label_Title.Location = new System.Drawing.Point(40, 24);
			this.label_Title.Name = "label_Title";
			this.label_Title.Size = new System.Drawing.Size(448, 80);
			this.label_Title.TabIndex = 1;
			this.label_Title.Text = "Title";
			this.label_Title.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseUp);
			this.label_Title.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseMove);
			this.label_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseDown);
			// 
			// pictureBox_Advertisement
			// 
			this.pictureBox_Advertisement.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox_Advertisement.Location = new System.Drawing.Point(8, 208);
			this.pictureBox_Advertisement.Name = "pictureBox_Advertisement";
			this.pictureBox_Advertisement.Size = new System.Drawing.Size(408, 320);
			this.pictureBox_Advertisement.TabIndex = 2;
			this.pictureBox_Advertisement.TabStop = false;
			this.pictureBox_Advertisement.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseUp);
			this.pictureBox_Advertisement.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseMove);
			this.pictureBox_Advertisement.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseDown);
			// 
			// label_Advertisement
			// 
			this.label_Advertisement.BackColor = System.Drawing.Color.Transparent;
			this.label_Advertisement.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Advertisement.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.label_Advertisement.Location = new System.Drawing.Point(64, 96);
			this.label_Advertisement.Name = "label_Advertisement";
			this.label_Advertisement.Size = new System.Drawing.Size(352, 112);
			this.label_Advertisement.TabIndex = 3;
			this.label_Advertisement.Text = "Promotional Text Goes Here";
			this.label_Advertisement.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseUp);
			this.label_Advertisement.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseMove);
			this.label_Advertisement.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseDown);
			// 
			// button_Purchase
			// 
			this.button_Purchase.BackColor = System.Drawing.Color.Lavender;
			this.button_Purchase.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Purchase.BackgroundImage")));
			this.button_Purchase.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Purchase.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_Purchase.Image = ((System.Drawing.Image)(resources.GetObject("button_Purchase.Image")));
			this.button_Purchase.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_Purchase.Location = new System.Drawing.Point(416, 152);
			this.button_Purchase.Name = "button_Purchase";
			this.button_Purchase.Size = new System.Drawing.Size(200, 32);
			this.button_Purchase.TabIndex = 4;
			this.button_Purchase.Text = "Purchase Online";
			this.button_Purchase.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_Purchase.Click += new System.EventHandler(this.button_Purchase_Click);
			// 
			// button_Download1
			// 
			this.button_Download1.BackColor = System.Drawing.Color.Lavender;
			this.button_Download1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Download1.BackgroundImage")));
			this.button_Download1.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Download1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_Download1.Image = ((System.Drawing.Image)(resources.GetObject("button_Download1.Image")));
			this.button_Download1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_Download1.Location = new System.Drawing.Point(416, 192);
			this.button_Download1.Name = "button_Download1";
			this.button_Download1.Size = new System.Drawing.Size(200, 32);
			this.button_Download1.TabIndex = 5;
			this.button_Download1.Text = "Download";
			this.button_Download1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_Download1.Click += new System.EventHandler(this.button_Download1_Click);
			// 
			// button_Download2
			// 
			this.button_Download2.BackColor = System.Drawing.Color.Lavender;
			this.button_Download2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Download2.BackgroundImage")));
			this.button_Download2.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Download2.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_Download2.Image = ((System.Drawing.Image)(resources.GetObject("button_Download2.Image")));
			this.button_Download2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_Download2.Location = new System.Drawing.Point(416, 232);
			this.button_Download2.Name = "button_Download2";
			this.button_Download2.Size = new System.Drawing.Size(200, 32);
			this.button_Download2.TabIndex = 6;
			this.button_Download2.Text = "Download";
			this.button_Download2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_Download2.Click += new System.EventHandler(this.button_Download2_Click);
			// 
			// button_TellFriend
			// 
			this.button_TellFriend.BackColor = System.Drawing.Color.Lavender;
			this.button_TellFriend.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_TellFriend.BackgroundImage")));
			this.button_TellFriend.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_TellFriend.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_TellFriend.Image = ((System.Drawing.Image)(resources.GetObject("button_TellFriend.Image")));
			this.button_TellFriend.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_TellFriend.Location = new System.Drawing.Point(416, 272);
			this.button_TellFriend.Name = "button_TellFriend";
			this.button_TellFriend.Size = new System.Drawing.Size(200, 32);
			this.button_TellFriend.TabIndex = 7;
			this.button_TellFriend.Text = "Tell a friend";
			this.button_TellFriend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_TellFriend.Click += new System.EventHandler(this.button_TellFriend_Click);
			// 
			// button_Feedback
			// 
			this.button_Feedback.BackColor = System.Drawing.Color.Lavender;
			this.button_Feedback.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Feedback.BackgroundImage")));
			this.button_Feedback.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Feedback.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_Feedback.Image = ((System.Drawing.Image)(resources.GetObject("button_Feedback.Image")));
			this.button_Feedback.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_Feedback.Location = new System.Drawing.Point(416, 312);
			this.button_Feedback.Name = "button_Feedback";
			this.button_Feedback.Size = new System.Drawing.Size(200, 32);
			this.button_Feedback.TabIndex = 8;
			this.button_Feedback.Text = "Tell us what you think";
			this.button_Feedback.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_Feedback.Click += new System.EventHandler(this.button_Feedback_Click);
			// 
			// button_Continue
			// 
			this.button_Continue.BackColor = System.Drawing.Color.Lavender;
			this.button_Continue.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Continue.BackgroundImage")));
			this.button_Continue.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Continue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.button_Continue.Image = ((System.Drawing.Image)(resources.GetObject("button_Continue.Image")));
			this.button_Continue.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button_Continue.Location = new System.Drawing.Point(416, 352);
			this.button_Continue.Name = "button_Continue";
			this.button_Continue.Size = new System.Drawing.Size(200, 32);
			this.button_Continue.TabIndex = 9;
			this.button_Continue.Text = "Done";
			this.button_Continue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button_Continue.Click += new System.EventHandler(this.button_Continue_Click);
			// 
			// PromotionBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSlateGray;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(642, 536);
			this.Controls.Add(this.button_Continue);
			this.Controls.Add(this.button_Feedback);
			this.Controls.Add(this.button_TellFriend);
			this.Controls.Add(this.button_Download2);
			this.Controls.Add(this.button_Download1);
			this.Controls.Add(this.button_Purchase);
			this.Controls.Add(this.label_Advertisement);
			this.Controls.Add(this.pictureBox_Advertisement);
			this.Controls.Add(this.label_Title);
			this.Controls.Add(this.pictureBox_Logo);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PromotionBox";
			this.Opacity = 0;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RockaBox_MouseMove);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Each launch handler starts the fixed browser or mail executable with one argument, then
		/// disposes the Process object at once, which releases only this handle and leaves the
		/// started program running. Any start failure is shown as the full exception text.
		/// </summary>
		private void button_Purchase_Click(object sender, System.EventArgs e)
		{
			try {
				Process p = new Process();
				// The store link is fixed here and ignores the Show arguments; Show only decides
				// whether this button is visible.
				p.StartInfo = new ProcessStartInfo(WEB_BROWSER, "http://store5.esellerate.net/store/catalog.aspx?s=STORE_ID&pc=");
				p.Start();
				p.Dispose();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		private void button_Download1_Click(object sender, System.EventArgs e)
		{
			try {
				Process p = new Process();
				p.StartInfo = new ProcessStartInfo(WEB_BROWSER, DOWNLOAD1_URL);
				p.Start();
				p.Dispose();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		private void button_Download2_Click(object sender, System.EventArgs e)
		{
			try {
				Process p = new Process();
				p.StartInfo = new ProcessStartInfo(WEB_BROWSER, DOWNLOAD2_URL);
				p.Start();
				p.Dispose();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		private void button_TellFriend_Click(object sender, System.EventArgs e)
		{
			try {
				Process p = new Process();
				// The URL is appended to the prefix exactly as given, with no escaping, and the
				// quote that the prefix opens is closed after it.
				p.StartInfo = new ProcessStartInfo(EMAIL_CLIENT, EMAIL_URL_PREFIX + TELLFRIEND_URL + "\"");
				p.Start();
				p.Dispose();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		private void button_Feedback_Click(object sender, System.EventArgs e)
		{
			try {
				Process p = new Process();
				// Same argument shape as TellFriend, built from FEEDBACK_URL.
				p.StartInfo = new ProcessStartInfo(EMAIL_CLIENT, EMAIL_URL_PREFIX + FEEDBACK_URL + "\"");
				p.Start();
				p.Dispose();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		private void button_Continue_Click(object sender, System.EventArgs e)
		{
			// Ending the modal loop returns control to Show, which then disposes the form.
			this.Close();
		}
	}
}
