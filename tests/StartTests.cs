/*
 * Tests program startup, the settings dialog and exit through App. App.Reset prepares the settings
 * before each new App starts. Each test then waits for the start page or dialog. Settings must be
 * stored encrypted, and a later start must read them back into FormMain's static fields.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using iTube;
using Xunit;

namespace VideoDownloader.Tests
{
	/// <summary>
	/// 起動 (設定の読み込みとスタートページ)、設定画面、終了
	/// </summary>
	[Collection("app")]
	public class StartTests
	{
		[Fact]
		public void Start_ReadsEncryptedSettingsAndSignsInToTheNiconicoStartPage()
		{
			App.Reset("2", Sites.Mail, Sites.Password);
			using (App app = new App())
			{
				app.Wait(() => app.Url == "http://www.nicovideo.jp/", "start page");
				// The values come back decrypted into FormMain's static fields.
				Assert.Equal(Sites.Mail, FormMain.n_id);
				Assert.Equal(Sites.Password, FormMain.n_pw);
				Assert.Contains("ログイン中", app.Do(() => app.Get<Control>("axWebBrowser1").Controls[0].Text));
			}
		}

		[Fact]
		public void Start_WithoutSettings_OpensTheSettingsDialogFirst()
		{
			App.Reset(null);
			using (App app = new App())
			{
				Form config = app.Dialog("FormConfig");
				app.Do(() => config.CancelButton.PerformClick());
				app.Wait(() => app.Url == "http://www.youtube.com/", "default start page");
				// Cancelling the dialog writes no settings file.
				Assert.False(File.Exists(Sites.DocPath + "settings.ini"));
			}
		}

		[Fact]
		public void Settings_OkStoresTheValuesEncryptedAndTheNextStartReadsThemBack()
		{
			App.Reset("2", Sites.Mail, Sites.Password);
			using (App app = new App())
			{
				app.Click("設定ToolStripMenuItem");
				Form config = app.Dialog("FormConfig");
				Assert.Equal(Sites.Mail, app.Do(() => config.Controls.Find("textBoxId", true)[0].Text));
				Assert.Equal("ニコニコ動画", app.Do(() => config.Controls.Find("comboBoxHomepage", true)[0].Text));
				app.Do(() =>
				{
					config.Controls.Find("textBoxId", true)[0].Text = "new@example.jp";
					config.Controls.Find("textBoxPassword", true)[0].Text = "secret";
					((ComboBox)config.Controls.Find("comboBoxHomepage", true)[0]).SelectedIndex = 1;
					config.AcceptButton.PerformClick();
				});
				// The settings file is read only after this wait, once OK has completed and the
				// dialog has closed.
				app.Wait(() => !config.Visible, "dialog closed");
			}
			string ini = File.ReadAllText(Sites.DocPath + "settings.ini");
			// The stored file must hold neither value as plain text.
			Assert.DoesNotContain("new@example.jp", ini);
			Assert.DoesNotContain("secret", ini);
			StringBuilder sb = new StringBuilder(1024);
			// Reads the raw n_id value straight from the ini file. Decrypting it must give back
			// the typed address.
			App.Ini("GetPrivateProfileString", "general", "n_id", "", sb, (uint)sb.Capacity, Sites.DocPath + "settings.ini");
			Assert.Equal("new@example.jp", FormMain.DecryptString(sb.ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));

			// The static fields are cleared, so the second App can pass only by reading the file
			// again.
			FormMain.n_id = FormMain.n_pw = FormMain.homepage = null;
			using (App app = new App())
			{
				// Homepage index 1, chosen in the dialog above, decides this start page.
				app.Wait(() => app.Url == "http://video.google.com/", "Google Video start page");
				Assert.Equal("new@example.jp", FormMain.n_id);
				Assert.Equal("secret", FormMain.n_pw);
			}
		}

		[Fact]
		public void Exit_EndsTheProgram()
		{
			App.Reset();
			using (App app = new App())
			{
				app.Click("終了XToolStripMenuItem");
				// The program must end within the 10000 wait.
				Assert.True(app.Join(10000));
			}
		}
	}
}
