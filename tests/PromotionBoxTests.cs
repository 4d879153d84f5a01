/*
 * Drives PromotionBox.Show as a program would: Show starts the blocking call on a background
 * thread, keeps any exception it throws in uiFailure, and polls Application.OpenForms until a new
 * box has a handle and is visible. Every later read or action on the box goes through On, which
 * runs a delegate on the box's own thread and waits for its result. PressDone clicks Done and
 * checks that Show returned without throwing, so each test ends with it before any further Show.
 * The shared ui and uiFailure fields are why the tests run one at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rockabilly.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rockabilly.Common.Tests
{
	/// <summary>
	/// Each test calls PromotionBox.Show as a program does, on a thread of its own, and works the
	/// open dialog from the test's thread. The buttons' tests need the stand-ins in stubs/
	/// installed where the code looks, and MONO_IOMAP=all.
	/// </summary>
	public class PromotionBoxTests
	{
		/// <summary>
		/// The address the Purchase button is expected to open, compared as text with the first
		/// line that its click logs.
		/// </summary>
		const string STORE_URL = "http://store5.esellerate.net/store/catalog.aspx?s=STORE_ID&pc=";
		Thread ui;
		Exception uiFailure;

		Form Show(Stream image, bool showPurchase, string download1Title, string download1Url,
			string download2Title, string download2Url, string tellFriendUrl, string feedbackUrl)
		{
			// A box that an earlier, failed test left open is not this one.
			Form[] earlier = Application.OpenForms.OfType<PromotionBox>().ToArray();
			// An exception escaping a thread would end the test process, so it is kept here for
			// PressDone to assert on instead.
			ui = new Thread(() => {
				try {
					PromotionBox.Show("Summer Sale", "Half price this week.", image, showPurchase,
						download1Title, download1Url, download2Title, download2Url, tellFriendUrl, feedbackUrl);
				} catch (Exception ex) { uiFailure = ex; }
			});
			ui.IsBackground = true;
			// The dialog's thread needs a single-threaded apartment, as Main's STAThread gives a
			// real program.
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Form box = null;
			// The checks run left to right, so On is reached only once a handle exists;
			// BeginInvoke on a box without a handle would throw.
			WaitFor(() => (box = Application.OpenForms.OfType<PromotionBox>().Except(earlier).FirstOrDefault()) != null
				&& box.IsHandleCreated && On(box, () => box.Visible));
			return box;
		}

		Form Show()
		{
			return Show(null, true, "Demo", "http://example.com/demo.exe", "Skins", "http://example.com/skins.zip",
				"friend@example.com?subject=Look at this", "us@example.com?subject=What I think");
		}

		void PressDone(Form box)
		{
			// Posted without waiting, because the click ends Show and the Join below does the
			// waiting.
			box.BeginInvoke((Action)(() => Get<Button>(box, "button_Continue").PerformClick()));
			Assert.True(ui.Join(10000), "Show did not return after Done");
			Assert.Null(uiFailure);
		}

		/// <summary>
		/// The ten-second WaitOne turns a hung dialog into a failed assertion instead of a test
		/// that never ends.
		/// </summary>
		static T On<T>(Form box, Func<T> f)
		{
			IAsyncResult result = box.BeginInvoke(f);
			Assert.True(result.AsyncWaitHandle.WaitOne(10000), "the dialog did not answer");
			return (T)box.EndInvoke(result);
		}

		static T Get<T>(Form box, string name) where T : Control { return (T)box.Controls[name]; }

		/// <summary>
		/// Up to 200 tries 50 ms apart, about ten seconds; a condition that already holds returns
		/// before any sleep.
		/// </summary>
		static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; !condition(); i++) {
				Assert.True(i < 200, "timed out");
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// Only the size matters here; Position goes back to 0 so the reader starts at the PNG
		/// header, not at the end.
		/// </summary>
		static Stream Picture(int width, int height)
		{
			MemoryStream stream = new MemoryStream();
			new Bitmap(width, height).Save(stream, ImageFormat.Png);
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void Show_ShowsTitleTextAndPicture_UntilDone()
		{
			Form box = Show(Picture(30, 20), true, "Demo", "http://example.com/demo.exe", "", "", "", "");
			Assert.Equal("Summer Sale", On(box, () => box.Text));
			Assert.Equal("Summer Sale", On(box, () => Get<Label>(box, "label_Title").Text));
			Assert.Equal("Half price this week.", On(box, () => Get<Label>(box, "label_Advertisement").Text));
			Assert.Equal(new Size(30, 20), On(box, () => Get<PictureBox>(box, "pictureBox_Advertisement").Image.Size));
			// The test expects the box's TransparencyKey to be the colour of the top-left pixel of
			// its embedded backdrop image.
			Color backdrop = new Bitmap(typeof(PromotionBox).Assembly.GetManifestResourceStream("Promo.MessageScroller.png")).GetPixel(0, 0);
			Assert.Equal(backdrop, On(box, () => box.TransparencyKey));
			PressDone(box);
		}

		[Fact]
		public void Show_WithUnreadableImage_LeavesPictureEmpty()
		{
			// Three bytes are no image, and the box is expected to show it without throwing.
			Form box = Show(new MemoryStream(new byte[] { 1, 2, 3 }), false, "", "", "", "", "", "");
			Assert.Null(On(box, () => Get<PictureBox>(box, "pictureBox_Advertisement").Image));
			PressDone(box);
		}

		[Fact]
		public void Box_FadesInToMaxOpacity_AndStays()
		{
			Form box = Show();
			// The test expects the fade to stop at 0.8; 500 ms more is over twelve 40 ms ticks,
			// which would show any further change.
			WaitFor(() => On(box, () => box.Opacity) == 0.8);
			Thread.Sleep(500);
			Assert.Equal(0.8, On(box, () => box.Opacity));
			PressDone(box);
		}

		[Fact]
		public void Dragging_AWiredControl_MovesTheBox_AndMovingWithoutPressDoesNot()
		{
			Form box = Show();
			Label title = On(box, () => Get<Label>(box, "label_Title"));
			Point start = On(box, () => box.Location);
			Point pointer = On(box, () => title.PointToScreen(new Point(10, 10)));
			// Sets the pointer, raises the mouse event on the title, and gives the box's location after it.
			Func<string, Point, Point> mouse = (what, at) => On(box, () => {
				// RockaBox reads Control.MousePosition rather than e.X and e.Y, so the pointer
				// itself has to be moved.
				Cursor.Position = at;
				// OnMouseDown, OnMouseMove and OnMouseUp are protected, so reflection raises the
				// title's events as a real mouse would.
				typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(title, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
				return box.Location;
			});
			// With pointer P, a move before any press leaves the box at start; after Down at P and
			// Move to P+(40,25) it sits at start+(40,25), and after Up a move to P+(90,90) no
			// longer shifts it.
			Assert.Equal(start, mouse("Move", pointer + new Size(30, 20)));
			mouse("Down", pointer);
			mouse("Move", pointer + new Size(40, 25));
			Assert.Equal(start + new Size(40, 25), mouse("Up", pointer + new Size(40, 25)));
			Assert.Equal(start + new Size(40, 25), mouse("Move", pointer + new Size(90, 90)));
			PressDone(box);
		}

		[Fact]
		public void Buttons_FollowTheArguments()
		{
			string[] names = { "button_Purchase", "button_Download1", "button_Download2", "button_TellFriend", "button_Feedback" };
			Form box = Show();
			Assert.All(names, name => Assert.True(On(box, () => Get<Button>(box, name).Visible), name));
			Assert.Equal("Demo", On(box, () => Get<Button>(box, "button_Download1").Text));
			Assert.Equal("Skins", On(box, () => Get<Button>(box, "button_Download2").Text));
			PressDone(box);
			box = Show(null, false, "", "", "", "", "", "");
			Assert.All(names, name => Assert.False(On(box, () => Get<Button>(box, name).Visible), name));
			PressDone(box);
			// Without the browser and the mail client, no button that would start one shows.
			string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			string[] programs = { programFiles + @"\Internet Explorer\iexplore.exe", programFiles + @"\Outlook Express\msimn.exe" };
			// Hiding both programs should hide every button; finally puts them back so later tests
			// still find them.
			foreach (string program in programs) File.Move(program, program + ".away");
			try {
				box = Show();
				Assert.All(names, name => Assert.False(On(box, () => Get<Button>(box, name).Visible), name));
				PressDone(box);
			} finally {
				foreach (string program in programs) File.Move(program + ".away", program);
			}
		}

		[Fact]
		public void Buttons_HandTheirUrlsToTheBrowserAndMailClient()
		{
			string log = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("STUB_LOG", log);
			Form box = Show();
			var clicks = new[] {
				new[] { "button_Purchase", "iexplore.exe " + STORE_URL },
				new[] { "button_Download1", "iexplore.exe http://example.com/demo.exe" },
				new[] { "button_Download2", "iexplore.exe http://example.com/skins.zip" },
				new[] { "button_TellFriend", "msimn.exe /mailurl:mailto:friend@example.com?subject=Look at this" },
				new[] { "button_Feedback", "msimn.exe /mailurl:mailto:us@example.com?subject=What I think" },
			};
			for (int i = 0; i < clicks.Length; i++) {
				string name = clicks[i][0];
				// name is declared inside the loop, so each posted click captures its own button
				// name.
				box.BeginInvoke((Action)(() => Get<Button>(box, name).PerformClick()));
				// Each click is expected to add exactly one line, so line i belongs to click i.
				WaitFor(() => File.ReadAllLines(log).Length > i);
				Assert.Equal(clicks[i][1], File.ReadAllLines(log)[i]);
			}
			PressDone(box);
			File.Delete(log);
		}
	}
}
