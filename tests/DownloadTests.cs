/*
 * End-to-end xUnit tests that queue downloads through FormMain's buttons and menus. They check the
 * results with ffprobe, the Shift_JIS log and the queue and history lists. The constructor gives
 * each test an empty out folder. Dispose restores the fast proxy and deletes the /MP_ROOT, /VIDEO
 * and /MUSIC folders the PSP tests create or check at the filesystem root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using iTube;
using Xunit;

namespace VideoDownloader.Tests
{
	/// <summary>
	/// 動画・音楽のファイルへの保存と PSP への転送、キュー、キャンセル、エラーの表示
	/// </summary>
	[Collection("app")]
	public class DownloadTests : IDisposable
	{
		private readonly Sites sites;
		private readonly string dir = Path.Combine(Sites.Home, "out") + "/";

		public DownloadTests(Sites sites)
		{
			this.sites = sites;
			if (Directory.Exists(this.dir)) Directory.Delete(this.dir, true);
			Directory.CreateDirectory(this.dir);
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = this.sites.Fast;
			foreach (string made in new[] { "/MP_ROOT", "/VIDEO", "/MUSIC" })
				if (Directory.Exists(made)) Directory.Delete(made, true);
		}

		private static string Log()
		{
			return File.ReadAllText(Sites.DocPath + "Mv_Dl_Portable.log", Encoding.GetEncoding("Shift_JIS"));
		}

		[Fact]
		public void VideoToFile_SavesAFiveSecondMp4AndAddsItToTheHistory()
		{
			App.Reset();
			using (App app = new App())
			{
				// filterIndex 2 selects the second save filter, and the probe below expects mpeg4
				// video with aac audio from it.
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.youtube.com/watch?v=yt-cat01", "saveFileDialog1", this.dir + "cat.mp4", 2);
				app.WaitQueue();
				Assert.Equal("完了しました", app.Status);
				// Column 1 of the history list is the title, matched exactly, including the
				// underscore and the trailing space.
				Assert.Equal("ねこの動画_ はじめての散歩 ", app.Do(() => app.Get<ListView>("listViewLog").Items[0].SubItems[1].Text));
			}
			string probe = App.Probe(this.dir + "cat.mp4");
			// 150 frames at 30/1 is the same five seconds that duration=5.0 checks.
			Assert.Contains("codec_name=mpeg4|r_frame_rate=30/1|nb_read_frames=150", probe);
			Assert.Contains("codec_name=aac", probe);
			Assert.Contains("duration=5.0", probe);
			// Log lines hold ",title,URL", so the log file is checked as well as the list.
			Assert.Contains(",ねこの動画_ はじめての散歩 ,http://www.youtube.com/watch?v=yt-cat01", Log());
		}

		[Fact]
		public void MusicToFile_SavesAFiveSecondMp3()
		{
			// Signs in with the test account, since a niconico item with no user ID gives an error
			// (see Errors_ShowTheirMessages).
			App.Reset("0", Sites.Mail, Sites.Password);
			using (App app = new App())
			{
				app.Get("btnMusic", "toolStripMenuItemMp3toFile", "http://www.nicovideo.jp/watch/sm9", "saveFileDialog2", this.dir + "nico.mp3");
				app.WaitQueue();
			}
			// The mp3 stream line must be followed directly by the format line, so the file holds
			// that single stream.
			Assert.Matches("codec_name=mp3.*\r?\nformat\\|duration=5.0", App.Probe(this.dir + "nico.mp3"));
			Assert.Contains(",ニコニコのテスト動画,http://www.nicovideo.jp/watch/sm9", Log());
		}

		[Fact]
		public void VideoToFile_EverySiteAndFormat()
		{
			App.Reset();
			using (App app = new App())
			{
				// Google Video は mpg、年齢確認の要る YouTube は mov、itag 5 だけの YouTube は mp4
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://video.google.com/videoplay?docid=1001", "saveFileDialog1", this.dir + "google.mpg", 1);
				app.WaitQueue();
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.youtube.com/watch?v=yt-mature3", "saveFileDialog1", this.dir + "mature.mov", 3);
				app.WaitQueue();
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://jp.youtube.com/watch?v=yt-old4", "saveFileDialog1", this.dir + "old.mp4", 2);
				app.WaitQueue();
			}
			Assert.Contains("codec_name=mpeg1video|r_frame_rate=30/1|nb_read_frames=150", App.Probe(this.dir + "google.mpg"));
			Assert.Contains("duration=5.0", App.Probe(this.dir + "mature.mov"));
			Assert.Contains("duration=5.0", App.Probe(this.dir + "old.mp4"));
			Assert.Contains(",年齢確認が必要な動画 ,", Log());
		}

		[Fact]
		public void VideoToPsp_WritesMp4AndThumbnailWithUniqueNames()
		{
			App.Reset();
			// With /MP_ROOT present, the PSP items are written under /VIDEO; the music test below
			// expects a not-found status while it is absent.
			Directory.CreateDirectory("/MP_ROOT");
			using (App app = new App())
			{
				for (int i = 0; i < 2; i++)
				{
					app.Get("btnGo", "ToPSPToolStripMenuItem", "http://www.youtube.com/watch?v=yt-cat01");
					app.WaitQueue();
				}
			}
			Assert.Contains("codec_name=mpeg4", App.Probe("/VIDEO/ねこの動画_ はじめての散歩 .MP4"));
			Assert.Contains("codec_name=mjpeg", App.Probe("/VIDEO/ねこの動画_ はじめての散歩 .JPG"));
			// The second download of the same title gets " (1)" added to its name instead of
			// replacing the first file.
			Assert.Contains("duration=5.0", App.Probe("/VIDEO/ねこの動画_ はじめての散歩 (1).MP4"));
		}

		[Fact]
		public void MusicToPsp_WritesMp3_AndWithoutAPspSaysSo()
		{
			App.Reset();
			using (App app = new App())
			{
				app.Get("btnMusic", "toolStripMenuItemMp3toPSP", "http://www.youtube.com/watch?v=yt-cat01");
				app.WaitQueue();
				// The first item fails because /MP_ROOT does not exist yet.
				Assert.Equal("PSP が見つかりません。PSP を接続してください", app.Status);
				// PSP を接続すれば、次の項目は転送される
				Directory.CreateDirectory("/MP_ROOT");
				app.Get("btnMusic", "toolStripMenuItemMp3toPSP", "http://video.google.co.jp/videoplay?docid=1001");
				app.WaitQueue();
			}
			Assert.Contains("duration=5.0", App.Probe("/MUSIC/Google Video のテスト動画.MP3"));
		}

		[Fact]
		public void Queue_ReordersAndDeletesWaitingItemsAndRunsThemInOrder()
		{
			App.Reset();
			// Slow keeps the first item running while the waiting items are rearranged.
			WebRequest.DefaultWebProxy = this.sites.Slow;
			using (App app = new App())
			{
				string[] urls = { "http://www.youtube.com/watch?v=yt-cat01", "http://www.youtube.com/watch?v=yt-train2",
					"http://video.google.com/videoplay?docid=1001", "http://www.youtube.com/watch?v=yt-old4" };
				// Saves to 0.mp3 to 3.mp3, all through saveFileDialog2.
				for (int i = 0; i < urls.Length; i++)
					app.Get("btnMusic", "toolStripMenuItemMp3toFile", urls[i], "saveFileDialog2", this.dir + i + ".mp3");
				app.Click("BtnTabChange");
				ListView list = app.Get<ListView>("listViewList");
				app.Wait(() => list.Items.Count == 4, "four items");
				Func<string[]> queue = () => app.Do(() => list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray());
				Action<int, string> select = (index, button) =>
				{
					app.Do(() => list.Items[index].Selected = true);
					app.Click(button);
				};

				select(2, "BtnUpItem");			// 待っている項目は上へ
				select(1, "BtnUpItem");			// 実行中の項目の上へは行かない
				select(0, "BtnDelItem");		// 実行中の項目は消えない
				select(0, "BtnDownItem");		// 実行中の項目は動かない
				// Trace: starting from [0,1,2,3], moving 2 up gives [0,2,1,3]; the next three
				// actions change nothing.
				Assert.Equal(new[] { urls[0], urls[2], urls[1], urls[3] }, queue());
				app.Do(() => list.Items[1].Selected = true);
				// The right-click handler is called directly for item 1, which sits just below the
				// running item, so Up must be disabled.
				app.Call("listViewList_MouseClick", list, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
				Assert.False(app.Do(() => app.Get<ToolStripMenuItem>("UpItemToolStripMenuItem").Enabled));
				// Down moves urls[2] below urls[1], giving [0,1,2,3]; deleting index 3 then leaves
				// three items.
				app.Click("DownItemToolStripMenuItem");
				select(3, "DelItemToolStripMenuItem");
				Assert.Equal(new[] { urls[0], urls[1], urls[2] }, queue());
				// 待っている項目にはサイトのアイコンと保存先
				Assert.Equal(new[] { "0 ファイルに保存", "1 ファイルに保存" }, app.Do(() => list.Items.Cast<ListViewItem>().Skip(1).Select(item => item.ImageIndex + " " + item.SubItems[1].Text).ToArray()));

				// Opens the selected item's URL, here urls[2], in the browser.
				app.Call("listViewList_MouseDoubleClick", list, null);
				app.Wait(() => app.Url == urls[2], "double-click opens the URL");
				app.WaitQueue(180);
				// The history order equals the final queue order, so the rearranged items ran top
				// to bottom.
				Assert.Equal(urls.Take(3), app.Do(() => app.Get<ListView>("listViewLog").Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text).ToArray()));
			}
		}

		[Fact]
		public void Cancel_StopsTheRunningItemAndStartsTheNext()
		{
			App.Reset();
			WebRequest.DefaultWebProxy = this.sites.Slow;
			using (App app = new App())
			{
				List<string> statuses = new List<string>();
				// Records every status text and marks any change made off the UI thread, so the
				// test can require that cancellation only updates the label on the UI thread.
				app.Do(() => app.Get<Label>("lblStatus").TextChanged += (s, e) => statuses.Add(((Label)s).InvokeRequired ? "別のスレッドから: " + ((Label)s).Text : ((Label)s).Text));
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.youtube.com/watch?v=yt-cat01", "saveFileDialog1", this.dir + "cancelled.mp4", 2);
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.youtube.com/watch?v=yt-old4", "saveFileDialog1", this.dir + "next.mp4", 2);
				// Waits until both items are queued and the first is downloading before
				// cancelling.
				app.Wait(() => app.Get<ListView>("listViewList").Items.Count == 2 && app.Status == "動画をダウンロードしています...", "downloading");
				app.Click("BtnCancel");
				app.WaitQueue();
				Assert.Contains("中止しました", statuses);
				Assert.DoesNotContain(statuses, status => status.StartsWith("別のスレッドから"));
				// Only the second item reaches the history, and the checks below find no file for
				// the cancelled one.
				Assert.Equal(new[] { "http://www.youtube.com/watch?v=yt-old4" }, app.Do(() => app.Get<ListView>("listViewLog").Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text).ToArray()));
			}
			Assert.False(File.Exists(this.dir + "cancelled.mp4"));
			Assert.True(File.Exists(this.dir + "next.mp4"));
		}

		[Fact]
		public void Errors_ShowTheirMessages()
		{
			App.Reset();
			using (App app = new App())
			{
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.example.com/watch?v=1");
				// A URL from a site the app does not handle is rejected before anything is queued.
				Assert.Equal("無効なURLです。", app.Message());
				app.Get("btnMusic", "toolStripMenuItemMp3toPSP", "http://www.nicovideo.jp/watch/sm9");
				// A niconico item with no user ID set is refused.
				Assert.StartsWith("ユーザーIDが設定されていません。", app.Message());

				// ダウンロードに失敗した項目はキューから消え、次の項目が動く
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.youtube.com/watch?v=missing", "saveFileDialog1", this.dir + "missing.mpg");
				// The stub site answers this video with HTTP 404, which shows up in the message.
				Assert.Contains("404", app.Message());
				app.WaitQueue();
				Assert.Equal("ダウンロードに失敗しました", app.Status);

				app.Get("btnGo", "ToFileToolStripMenuItem", "http://video.google.com/videoplay?docid=1002", "saveFileDialog1", this.dir + "external.mpg");
				Assert.StartsWith("動画の取得に失敗しました。", app.Message());
				app.WaitQueue();

				// The static fields are set directly, bypassing settings.ini, so this item signs
				// in with a wrong password.
				FormMain.n_id = Sites.Mail;
				FormMain.n_pw = "wrong";
				app.Get("btnGo", "ToFileToolStripMenuItem", "http://www.nicovideo.jp/watch/sm9", "saveFileDialog1", this.dir + "nico.mpg");
				Assert.StartsWith("ログインできませんでした。", app.Message());
				app.WaitQueue();
				Assert.Equal("中止しました", app.Status);
			}
		}
	}
}
