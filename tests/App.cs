// テストの補助: スタブのサイトを起動し、FormMain を専用の UI スレッドで Main と同じように動かして、その部品を操作する
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using iTube;
using Xunit;

namespace VideoDownloader.Tests
{
	/// <summary>
	/// Every class tagged [Collection("app")] shares one Sites instance. Under xUnit these classes
	/// run their tests one after another, not in parallel, which the process-wide proxy and the
	/// shared settings folder need.
	/// </summary>
	[CollectionDefinition("app")]
	public class AppCollection : ICollectionFixture<Sites> { }

	/// <summary>
	/// stubs/sites のサイトを、速いものと遅いもの (キューとキャンセル用) の二つ起動する
	/// </summary>
	public sealed class Sites : IDisposable
	{
		public const string Mail = "tester@example.jp", Password = "pass1234";
		public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		/// <summary>
		/// FormMain's settings.ini and log sit under Movie_DL_portable in the user's personal
		/// folder; Reset and the tests read and write there.
		/// </summary>
		public static readonly string DocPath = Path.Combine(Home, "Movie_DL_portable") + "/";
		public readonly IWebProxy Fast, Slow;
		private readonly Process fast, slow;

		public Sites()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "stubs/sites/server.py"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
			string state = Path.Combine(Home, "sites");
			// Both servers share one state folder. Fast gets --rate 0 and Slow gets --rate 40000;
			// tests switch to Slow when a load must still be running when they act.
			this.fast = Start(root, state, 0, out this.Fast);
			this.slow = Start(root, state, 40000, out this.Slow);
			// Registers the state folder's ca.pem with the user's certificate store through
			// cert-sync, and waits for it to finish before any request is made.
			Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user \"" + state + "/ca.pem\"") { UseShellExecute = false }).WaitForExit();
			// Every WebRequest without its own proxy, including the browser stub's, goes through
			// the fast server. Tests that swap in Slow restore Fast afterwards.
			WebRequest.DefaultWebProxy = this.Fast;
		}

		private static Process Start(string root, string state, int rate, out IWebProxy proxy)
		{
			// Port 0 lets the OS pick a free loopback port; the listener is stopped again so the
			// server process can bind that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Process p = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/stubs/sites/server.py\" --port {1} --state \"{2}\" --account {3}:{4} --rate {5}",
				root, port, state, Mail, Password, rate)) { UseShellExecute = false, RedirectStandardOutput = true });
			// Blocks until the server prints its first line; a line not starting with "ready"
			// fails the fixture.
			Assert.StartsWith("ready", p.StandardOutput.ReadLine());
			proxy = new WebProxy("127.0.0.1", port);
			return p;
		}

		public void Dispose()
		{
			this.fast.Kill();
			this.slow.Kill();
		}
	}

	/// <summary>
	/// FormMain を UI スレッドで起動し、終わると閉じる
	/// </summary>
	public sealed class App : IDisposable
	{
		public FormMain Form;
		private readonly Thread thread;
		private Control invoker;	// ダイアログが開いていても UI スレッドで処理させるための部品

		/// <summary>
		/// 設定とログを消し、homepage があればその設定を INI 関数で書き、log があればログを書く
		/// </summary>
		public static void Reset(string homepage = "0", string id = "", string password = "", string log = null)
		{
			// Deletes the whole folder so each test starts with no settings or log. homepage null
			// skips settings.ini; an empty id or password is written as empty text instead of
			// being encrypted.
			if (Directory.Exists(Sites.DocPath)) Directory.Delete(Sites.DocPath, true);
			Directory.CreateDirectory(Sites.DocPath);
			if (homepage != null)
			{
				Ini("WritePrivateProfileString", "general", "homepage", homepage, Sites.DocPath + "settings.ini");
				Ini("WritePrivateProfileString", "general", "n_id", id.Length == 0 ? "" : FormMain.EncryptString(id, "ENCRYPTION_KEY_PLACEHOLDER"), Sites.DocPath + "settings.ini");
				Ini("WritePrivateProfileString", "general", "n_pw", password.Length == 0 ? "" : FormMain.EncryptString(password, "ENCRYPTION_KEY_PLACEHOLDER"), Sites.DocPath + "settings.ini");
			}
			// Written in Shift_JIS, the same encoding DownloadTests.Log uses to read the file
			// back.
			if (log != null) File.WriteAllText(Sites.DocPath + "Mv_Dl_Portable.log", log, Encoding.GetEncoding("Shift_JIS"));
		}

		/// <summary>
		/// Main と同じように FormMain を動かす
		/// </summary>
		public App()
		{
			// WinForms controls belong to the thread that creates them, so the form gets its own
			// STA thread. The constructor waits on created so Form and invoker are set before it
			// returns.
			ManualResetEvent created = new ManualResetEvent(false);
			this.thread = new Thread(() =>
			{
				// invoker gets its handle from CreateControl before the form exists, so Invoke
				// through it works from the start and keeps working while a modal dialog runs on
				// this thread.
				this.invoker = new Control();
				this.invoker.CreateControl();
				this.Form = new FormMain();
				created.Set();
				// Run blocks until FormMain closes. The mutex release after it has to stay on this
				// thread, because only the thread that owns a Mutex can release it.
				Application.Run(this.Form);
				// Load で取った多重起動防止の Mutex を返す
				((Mutex)typeof(FormMain).GetField("mutex", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ReleaseMutex();
			});
			this.thread.SetApartmentState(ApartmentState.STA);
			this.thread.Start();
			created.WaitOne();
		}

		/// <summary>
		/// FormMain.IniFileHandler の関数を呼ぶ
		/// </summary>
		public static object Ini(string name, params object[] args)
		{
			// Reflects on FormMain's private nested IniFileHandler; name must be a public static
			// method of it, with args in its parameter order.
			return typeof(FormMain).GetNestedType("IniFileHandler", BindingFlags.NonPublic).GetMethod(name).Invoke(null, args);
		}

		/// <summary>
		/// Both run synchronously on the UI thread, and an exception thrown there comes back to the
		/// caller through Invoke.
		/// </summary>
		public T Do<T>(Func<T> f) { return (T)this.invoker.Invoke(f); }
		public void Do(Action a) { this.invoker.Invoke(a); }

		/// <summary>
		/// FormMain の部品 (private フィールド)
		/// </summary>
		public T Get<T>(string name)
		{
			// Looks up the field by its exact name; an unknown name yields a null FieldInfo and a
			// NullReferenceException.
			return (T)typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(this.Form);
		}

		/// <summary>
		/// ボタンやメニューをクリックする。ダイアログが開いても待たない
		/// </summary>
		public void Click(string name)
		{
			// The field is read on the calling thread, but the click is posted with BeginInvoke,
			// so a modal dialog it opens does not block the test.
			object item = this.Get<object>(name);
			this.invoker.BeginInvoke((MethodInvoker)delegate
			{
				if (item is Button) ((Button)item).PerformClick();
				else ((ToolStripItem)item).PerformClick();
			});
		}

		public void Call(string name, params object[] args)
		{
			// Invokes a non-public instance method on the UI thread; args must match its
			// parameters.
			this.Do(() => typeof(FormMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Form, args));
		}

		public string Status { get { return this.Do(() => this.Get<Label>("lblStatus").Text); } }
		/// <summary>
		/// ブラウザが読み込みを終えた URL。URL 欄がそれを示していなければ null
		/// </summary>
		public string Url
		{
			get
			{
				// Example: after a new address is typed but before it has loaded, the URL box and
				// LocationURL differ, so this returns null.
				return this.Do(() => this.Get<TextBox>("txtURL").Text == this.Get<AxSHDocVw.AxWebBrowser>("axWebBrowser1").LocationURL ? this.Get<TextBox>("txtURL").Text : null);
			}
		}

		/// <summary>
		/// 条件が成り立つまで UI スレッドで調べながら待つ
		/// </summary>
		public void Wait(Func<bool> condition, string what, int seconds = 60)
		{
			// Polls about every 100 ms on the UI thread. The timeout message includes the status
			// label to show where the form stopped.
			for (DateTime end = DateTime.Now.AddSeconds(seconds); !this.Do(condition); Thread.Sleep(100))
				if (DateTime.Now > end) throw new TimeoutException(what + " (status: " + this.Status + ")");
		}

		/// <summary>
		/// 開いているフォーム (ダイアログ) のうち、型名が name のものを待って返す
		/// </summary>
		public Form Dialog(string name)
		{
			Form found = null;
			// Only visible forms count, and the first match in OpenForms order is returned.
			this.Wait(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == name && f.Visible)) != null, name);
			return found;
		}

		/// <summary>
		/// メッセージボックスを待ち、その文を返して閉じる
		/// </summary>
		public string Message()
		{
			// The message box's form class and its msgbox_text field belong to the WinForms
			// runtime in use and are reached by reflection.
			Form box = this.Dialog("MessageBoxForm");
			return this.Do(() =>
			{
				string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				box.Close();
				return text;
			});
		}

		/// <summary>
		/// ボタンを押し、開いたメニューの項目を選び、保存ダイアログにファイル名を入れて保存する
		/// </summary>
		public void Get(string button, string menuItem, string url, string dialog = null, string path = null, int filterIndex = 1)
		{
			// Waits until the start page has loaded before the URL box is overwritten.
			this.Wait(() => this.Get<AxSHDocVw.AxWebBrowser>("axWebBrowser1").LocationURL != "", "start page loaded");
			this.Do(() => this.Get<TextBox>("txtURL").Text = url);
			// FilterIndex is set before the click, because the dialog opens from inside the menu
			// action.
			if (dialog != null) this.Do(() => this.Get<SaveFileDialog>(dialog).FilterIndex = filterIndex);
			this.Click(button);
			this.Wait(() => this.Get<ToolStripItem>(menuItem).Visible, menuItem);
			this.Click(menuItem);
			if (dialog == null) return;
			FileDialog fd = this.Get<FileDialog>(dialog);
			// Reads private fields of the runtime's FileDialog so the file name can be filled in
			// and the save button pressed without a user.
			Func<string, Control> part = name => (Control)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fd);
			this.Wait(() => part("openSaveButton").Visible, "save dialog");
			this.Do(() =>
			{
				part("fileNameComboBox").Text = path;
				((Button)part("openSaveButton")).PerformClick();
			});
			// Waits for the dialog to close so the next step sees the save accepted.
			this.Wait(() => !part("openSaveButton").Visible, "save dialog closed");
		}

		/// <summary>
		/// キューが空になるまで待つ
		/// </summary>
		public void WaitQueue(int seconds = 120)
		{
			this.Wait(() => this.Get<ListView>("listViewList").Items.Count == 0, "queue", seconds);
		}

		/// <summary>
		/// プログラム (UI スレッド) が終わるまで待つ
		/// </summary>
		public bool Join(int milliseconds)
		{
			return this.thread.Join(milliseconds);
		}

		/// <summary>
		/// Tries at most 50 times, 200 ms apart (about 10 s), pressing BtnCancel while the queue
		/// still has items and the UI thread is alive.
		/// </summary>
		public void Dispose()
		{
			// 実行中のダウンロードを止め、開いたままのダイアログがあれば閉じてから終わる
			for (int i = 0; i < 50 && this.thread.IsAlive && this.Do(() => this.Get<ListView>("listViewList").Items.Count) > 0; i++)
			{
				this.Do(() => this.Get<Button>("BtnCancel").PerformClick());
				Thread.Sleep(200);
			}
			if (this.thread.IsAlive) this.invoker.BeginInvoke((MethodInvoker)delegate
			{
				// Forms close in reverse OpenForms order, so dialogs opened last close before
				// FormMain, which ends Application.Run.
				foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToArray()) f.Close();
			});
			// Waits at most 30 s; a thread still alive after that is left running.
			this.thread.Join(30000);
		}

		/// <summary>
		/// ffprobe で動画・音声の形式と長さ (フレーム数から) を調べる
		/// </summary>
		public static string Probe(string path)
		{
			// -count_frames decodes every frame so nb_read_frames is filled in, for example 150
			// frames at 30/1 for a five-second clip. -of compact prints one line per stream and
			// one line for the format.
			Process p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -count_frames -show_entries stream=codec_name,nb_read_frames,r_frame_rate:format=duration -of compact \"" + path + "\"")
			{ UseShellExecute = false, RedirectStandardOutput = true });
			// The output is read to the end before WaitForExit, so a full output pipe cannot stall
			// ffprobe.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}
}
