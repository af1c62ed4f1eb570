/*
 * xUnit tests that drive FormMain's browser controls through App against the stub sites. They
 * check the back and forward buttons, reload, stop, the home menu items, and a niconico page that
 * needs sign-in. Each test resets the settings first, so the start page is YouTube (homepage 0).
 */
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace VideoDownloader.Tests
{
	/// <summary>
	/// ブラウザ: URL の入力、戻る・進む・更新・中止、ホームのメニュー、ニコニコ動画のログイン
	/// </summary>
	[Collection("app")]
	public class BrowseTests
	{
		private readonly Sites sites;

		public BrowseTests(Sites sites)
		{
			this.sites = sites;
		}

		private static void Go(App app, string url, string expected)
		{
			app.Do(() => app.Get<TextBox>("txtURL").Text = url);
			app.Click("BtnNavigate");
			app.Wait(() => app.Url == expected, expected);
		}

		[Fact]
		public void Browse_LoadsPagesAndMovesThroughTheHistory()
		{
			App.Reset();
			using (App app = new App())
			{
				app.Wait(() => app.Url == "http://www.youtube.com/", "start page");
				Go(app, "www.youtube.com/watch?v=yt-cat01", "http://www.youtube.com/watch?v=yt-cat01");
				Assert.Equal("完了", app.Do(() => app.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text));
				Assert.True(app.Do(() => app.Get<Button>("BtnPrev").Enabled));
				Assert.False(app.Do(() => app.Get<Button>("BtnNext").Enabled));

				app.Click("BtnPrev");
				app.Wait(() => app.Url == "http://www.youtube.com/" && app.Get<Button>("BtnNext").Enabled, "back");
				app.Click("BtnNext");
				app.Wait(() => app.Url == "http://www.youtube.com/watch?v=yt-cat01" && !app.Get<Button>("BtnNext").Enabled, "forward");

				// Clearing the label first makes the wait below see a new 完了 from the reload, not
				// the one left from the earlier load.
				app.Do(() => app.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text = "");
				app.Click("BtnReload");
				app.Wait(() => app.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text == "完了", "reloaded");

				app.Click("toolStripMenuItem2");
				app.Wait(() => app.Url == "http://video.google.com/", "Google Video TOP");
				app.Click("ニコニコ動画のTOPToolStripMenuItem");
				app.Wait(() => app.Url == "http://www.nicovideo.jp/", "niconico TOP");
				app.Click("toolStripMenuItem1");
				app.Wait(() => app.Url == "http://www.youtube.com/", "YouTube TOP");
			}
		}

		[Fact]
		public void Stop_StopsALoadingPage()
		{
			App.Reset();
			using (App app = new App())
			{
				app.Wait(() => app.Url == "http://www.youtube.com/", "start page");
				// Slow keeps the page loading when BtnStop is clicked; finally puts Fast back for
				// the other tests.
				WebRequest.DefaultWebProxy = this.sites.Slow;
				try
				{
					app.Do(() => app.Get<TextBox>("txtURL").Text = "http://www.youtube.com/videoplayback?v=yt-cat01&itag=5");
					app.Click("BtnNavigate");
					app.Click("BtnStop");
					app.Wait(() => app.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text == "中止しました", "stopped");
					System.Threading.Thread.Sleep(12000);	// 止めなければ読み込みが終わっている時間
					// After waiting longer than the load would take, LocationURL still shows the
					// start page, so the stopped load never completed.
					Assert.Equal("http://www.youtube.com/", app.Do(() => app.Get<AxSHDocVw.AxWebBrowser>("axWebBrowser1").LocationURL));
				}
				finally
				{
					WebRequest.DefaultWebProxy = this.sites.Fast;
				}
			}
		}

		[Fact]
		public void Browse_NiconicoPageWithAnIdSignsInAndEndsOnThatPage()
		{
			App.Reset("0", Sites.Mail, Sites.Password);
			using (App app = new App())
			{
				app.Wait(() => app.Url == "http://www.youtube.com/", "start page");
				Go(app, "www.nicovideo.jp/watch/sm9", "http://www.nicovideo.jp/watch/sm9");
				// Controls[0] is the stub browser's text view, so this checks the page text shown
				// after signing in.
				Assert.Contains("ニコニコのテスト動画 ログイン中", app.Do(() => app.Get<Control>("axWebBrowser1").Controls[0].Text));
			}
		}
	}
}
