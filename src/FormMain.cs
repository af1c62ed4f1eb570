/*
 * Runs a browser-based downloader window. The user browses YouTube, Google Video or niconico in
 * the embedded browser, then queues the current address with a target mode. One pipeline downloads
 * each clip to a temp file, runs the transcoder process on it, and moves the result to a chosen
 * file or to a drive that has an MP_ROOT folder. The queue lives in listViewList: its head item is
 * always the one in progress, and doConvert works on Items[0], removes it and restarts itself for
 * the next. The flag cntned is shared by the download loops, readStdOut and BtnCancel_Click, and
 * clearing it stops work between chunks. Settings, with the niconico ID and password
 * DES-encrypted, live in settings.ini under the documents folder, and finished items are appended
 * to a Shift_JIS CSV log that load_log reads back at startup.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Web;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Reflection;
using System.Runtime.InteropServices;

namespace iTube
{
	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Looks up status strings by name, such as "Downloading" or "Done". GetString resolves
		/// them against the current UI culture, which FormMain_Load sets to ja-JP before any lookup
		/// happens.
		/// </summary>
		private System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager("iTube.MyResource",
			System.Reflection.Assembly.GetExecutingAssembly());		// リソースマネージャーオブジェクト

		/// <summary>
		/// ダウンロードしたファイルの保存先フォルダへのパスです
		/// </summary>
		private string DestinationPath;
		/// <summary>
		/// ドキュメントフォルダへのパスです
		/// </summary>
		private string DocPath;
		/// <summary>
		/// flv動画のダウンロード先フルパスです
		/// </summary>
		private string FLVPath;
		/// <summary>
		/// ダウンロードしたURLが属するサイトです
		/// </summary>
		private int DLSite;
		/// <summary>
		/// 動画の長さ
		/// </summary>
		private int mv_time = 0;
		/// <summary>
		/// Address box. Besides driving navigation, it is where every queue handler reads the clip
		/// URL from, and BeforeNavigate2 checks it for the "cant_login" marker.
		/// </summary>
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblStatus;
		/// <summary>
		/// Transcoder process, reused for every conversion and thumbnail: doConvert overwrites
		/// StartInfo.Arguments and calls Start again. FileName is relative and UseShellExecute is
		/// false, so the executable is looked up under the current working directory. readStdOut
		/// drains its redirected standard error.
		/// </summary>
		private System.Diagnostics.Process process;
		private System.Diagnostics.Process import;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button BtnNavigate;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.Button BtnNext;
		private System.Windows.Forms.Button BtnReload;
		private System.Windows.Forms.Button BtnPrev;
		private System.Windows.Forms.Button BtnHome;
		private System.Windows.Forms.Button BtnStop;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
		private System.Windows.Forms.Panel panel5;
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripHome;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel3;
		/// <summary>
		/// Completed-download log with the columns time, title and URL. Rows come from load_log at
		/// startup and from AddLog after each finished item, and listViewItemSorter orders them.
		/// </summary>
		private System.Windows.Forms.ListView listViewLog;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		/// <summary>
		/// Download queue. Text is the URL and SubItems[0] is that same text; [1] is the target
		/// label, [2] the site number, [3] the conversion mode and [4] the save path. ImageIndex is
		/// the site number, or 3 while the item is in progress. Index 0 is always the item being
		/// processed.
		/// </summary>
		private System.Windows.Forms.ListView listViewList;
		/// <summary>
		/// True while the head queue item is downloading or converting. doConvert sets it,
		/// BtnCancel_Click clears it, and the copy loops and readStdOut poll it after every chunk
		/// or line. The site readers also clear it when they return "error", so doConvert takes its
		/// cancelled branch instead of using that text as a title.
		/// </summary>
		private bool cntned = false;	// ダウンロード継続中はtrueに
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ImageList imageListListIcon;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripGet;
		private System.Windows.Forms.ToolStripMenuItem ToPSPToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ToFileToolStripMenuItem;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button BtnUpItem;
		private System.Windows.Forms.Button BtnDownItem;
		private System.Windows.Forms.Button BtnDelItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripEditList;
		private System.Windows.Forms.ToolStripMenuItem UpItemToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem DownItemToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem DelItemToolStripMenuItem;

		/// <summary>
		/// Static so the named mutex stays referenced for as long as this instance runs; whichever
		/// instance owns it blocks later ones in FormMain_Load.
		/// </summary>
		private static Mutex mutex;			// 多重起動防止用のMutex

		/// <summary>
		/// An empty string means no niconico account is stored. The queue handlers then refuse
		/// niconico URLs and BeforeNavigate2 stops forcing logins. FormMain_Load fills it from
		/// settings.ini, decrypting only a non-empty stored value.
		/// </summary>
		public static string n_id;			// niconico動画のユーザーIDの設定データを取得
		/// <summary>
		/// Paired with n_id; stored and loaded the same way, and sent URL-encoded in every niconico
		/// login body.
		/// </summary>
		public static string n_pw;			// niconico動画のパスワードの設定データを取得

		/// <summary>
		/// Start-page choice kept as the text "0", "1" or "2" for YouTube, Google Video or
		/// niconico. FormMain_Load parses it with int.Parse, and the settings handler writes it
		/// back as stored text.
		/// </summary>
		public static string homepage;	// スタートページの設定

		#region VB6.0 からの移行でおかれたメソッドとイベント

		/// <summary>
		/// ファイル名に不正な文字列を変換する
		/// </summary>
		/// <param name="s">変換する文字列</param>
		/// <returns>変換後の文字列</returns>
		public static string ValidFileName(string s)
		{
			// Replaces every character the platform rejects in file names with '-', one Replace
			// pass per character. On Windows "a/b:c" becomes "a-b-c".
			string tmpStr = s;
			char[] c = System.IO.Path.GetInvalidFileNameChars();
			foreach (char t in c)
			{
				tmpStr = tmpStr.Replace(t, '-');
			}
			return tmpStr;
		}

		/// <summary>
		/// 文字列を指定したキーを使ってDESで暗号化する
		/// </summary>
		/// <param name="str">暗号化する文字列</param>
		/// <param name="key">暗号化に使用するキー</param>
		/// <returns>暗号化された文字列</returns>
		public static string EncryptString(string str, string key)
		{
			//文字列をbyte型配列に変換する
			byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);

			//DESCryptoServiceProviderオブジェクトの作成
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			//共有キーと初期化ベクタを決定
			//keyを1バイト系の配列に変換
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
			//共有キーと初期化ベクタにキーを設定
			//秘密鍵を、指定した値に合わせて0〜7バイトにカットする
			des.Key = FormMain.ResizeBytesArray(keyBytes, des.Key.Length);
			//初期化ベクタを、指定した値に合わせて0〜7バイトにカットする
			des.IV = FormMain.ResizeBytesArray(keyBytes, des.IV.Length);

			//暗号化したデータを書き出すためのMemoryStream
			System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
			//DES暗号化オブジェクトの作成
			System.Security.Cryptography.ICryptoTransform desdecrypt = des.CreateEncryptor();
			//CryptoStreamの作成
			System.Security.Cryptography.CryptoStream encStream = new System.Security.Cryptography.CryptoStream(
				msEncrypt, desdecrypt, System.Security.Cryptography.CryptoStreamMode.Write);
			//書き込む
			encStream.Write(strBytes, 0, strBytes.Length);
			// Key and IV both come from ResizeBytesArray over the same key bytes, so they are
			// identical, and DecryptString must get the same key string. FlushFinalBlock pads and
			// writes the last block; reading msEncrypt before it would lose up to one block of
			// ciphertext.
			encStream.FlushFinalBlock();
			//byte配列を取得
			byte[] encrypted = msEncrypt.ToArray();
			//閉じる
			encStream.Close();
			// The Base64 text returned below is what the settings handler stores in settings.ini
			// and what FormMain_Load later passes to DecryptString.
			msEncrypt.Close();

			//byte配列をbase64で文字列に変換して返す
			return System.Convert.ToBase64String(encrypted);
		}

		/// <summary>
		/// 暗号化された文字列を指定したキーを使ってDESで復号化する
		/// </summary>
		/// <param name="str">暗号化された文字列</param>
		/// <param name="key">暗号化に使用したキー</param>
		/// <returns>復号化された文字列</returns>
		public static string DecryptString(string str, string key)
		{
			//DESCryptoServiceProviderオブジェクトの作成
			System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
			//共有キーと初期化ベクタを決定
			//keyを1バイト系の配列に変換
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
			//共有キーと初期化ベクタにキーを設定
			//秘密鍵を、指定した値に合わせて0〜7バイトにカットする
			des.Key = FormMain.ResizeBytesArray(keyBytes, des.Key.Length);
			//初期化ベクタを、指定した値に合わせて0〜7バイトにカットする
			des.IV = FormMain.ResizeBytesArray(keyBytes, des.IV.Length);

			//Base64で文字列をbyte配列に戻す
			byte[] strBytes = System.Convert.FromBase64String(str);

			//暗号化されたデータを読み込むためのMemoryStream
			System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(strBytes);
			//DES復号化オブジェクトの作成
			System.Security.Cryptography.ICryptoTransform desdecrypt = des.CreateDecryptor();
			//CryptoStreamの作成
			System.Security.Cryptography.CryptoStream decStream = new System.Security.Cryptography.CryptoStream(
				msDecrypt, desdecrypt, System.Security.Cryptography.CryptoStreamMode.Read);
			//復号化したデータを読み込むためのStreamReader
			System.IO.StreamReader srDecrypt = new System.IO.StreamReader(decStream, System.Text.Encoding.UTF8);
			//復号化されたデータを取得する
			string result = srDecrypt.ReadToEnd();

			//閉じる
			srDecrypt.Close();
			// Closing the StreamReader already closed the streams it wraps, so these two calls
			// find them closed and change nothing.
			decStream.Close();
			msDecrypt.Close();

			// Mirrors EncryptString step for step: Base64 text, then DES with the same derived key
			// and IV, then UTF-8 text. FormMain_Load checks for an empty stored value first, so an
			// empty string never reaches this method from there.
			return result;
		}

		/// <summary>
		/// byte配列を指定した桁数で、新しいbyte配列を作る
		/// </summary>
		/// <param name="bytes">元のbyte配列</param>
		/// <param name="newSize">新しいbyte配列の指定する数</param>
		/// <returns>新しく作成されたbyte配列</returns>
		private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
		{
			// The new array starts as zeros, which both branches rely on: short input leaves a
			// zero tail, and long input is XORed into zeros, so the first pass is a plain copy.
			byte[] newBytes = new byte[newSize];
			//もとのbyte数がnewSize以下の時
			if (bytes.Length <= newSize)
			{
				// Input no longer than newSize is copied straight. For example, 5 key bytes into 8
				// give those 5 bytes followed by three zero bytes.
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytes[i] = bytes[i];
				}
			}
			else
			{
				//もとのbyte数がnewSizeより大きいとき
				int pos = 0;
				// Longer input is XOR-folded around the array, so every input byte affects the
				// result. For example, with 10 bytes into 8, bytes 8 and 9 are XORed into
				// positions 0 and 1.
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytes[pos++] ^= bytes[i];
					if (pos >= newBytes.Length)
					{
						pos = 0;
					}
				}
			}
			return newBytes;
		}

		/// <summary>
		/// 指定した文字列を表示するメッセージボックスを表示する
		/// </summary>
		/// <param name="str">表示する文字列</param>
		public void ShowMessage(string str)
		{
			System.Windows.Forms.MessageBox.Show(str);
		}

		public void mydShowMessage(string str)
		{

		}

		#endregion

		/// <summary>
		/// Only builds the controls. Settings, the log and the start page are loaded later in
		/// FormMain_Load, so nothing reached from here may read DocPath or n_id.
		/// </summary>
		public FormMain()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, the image list and the context menus created with it in
			// InitializeComponent, so disposing it frees them along with the form.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.txtURL = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.process = new System.Diagnostics.Process();
			this.import = new System.Diagnostics.Process();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnMusic = new System.Windows.Forms.Button();
			this.BtnCancel = new System.Windows.Forms.Button();
			this.BtnTabChange = new System.Windows.Forms.Button();
			this.webBrowser2 = new System.Windows.Forms.WebBrowser();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.BtnHome = new System.Windows.Forms.Button();
			this.BtnStop = new System.Windows.Forms.Button();
			this.BtnPrev = new System.Windows.Forms.Button();
			this.BtnNext = new System.Windows.Forms.Button();
			this.BtnReload = new System.Windows.Forms.Button();
			this.BtnNavigate = new System.Windows.Forms.Button();
			this.btnGo = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.panel7 = new System.Windows.Forms.Panel();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.BtnDelItem = new System.Windows.Forms.Button();
			this.BtnDownItem = new System.Windows.Forms.Button();
			this.BtnUpItem = new System.Windows.Forms.Button();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
			this.panel5 = new System.Windows.Forms.Panel();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.panel6 = new System.Windows.Forms.Panel();
			this.listViewList = new System.Windows.Forms.ListView();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.imageListListIcon = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel3 = new System.Windows.Forms.Panel();
			this.listViewLog = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStripHome = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.ニコニコ動画のTOPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripGet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToPSPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.contextMenuStripEditList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.UpItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DownItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DelItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.終了XToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog2 = new System.Windows.Forms.SaveFileDialog();
			this.contextMenuStripGetMusic = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemMp3toPSP = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemMp3toFile = new System.Windows.Forms.ToolStripMenuItem();
			this.panel2.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.panel5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel3.SuspendLayout();
			this.contextMenuStripHome.SuspendLayout();
			this.contextMenuStripGet.SuspendLayout();
			this.contextMenuStripEditList.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.contextMenuStripGetMusic.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtURL
			// 
			this.txtURL.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtURL.Location = new System.Drawing.Point(285, 8);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(649, 19);
			this.txtURL.TabIndex = 0;
			this.txtURL.Text = "http://www.youtube.com/";
			this.txtURL.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtURL_KeyPress);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(258, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(27, 14);
			this.label1.TabIndex = 2;
			this.label1.Text = "URL:";
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(235, 68);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(464, 15);
			this.lblStatus.TabIndex = 4;
			// 
			// process
			// 
			this.process.EnableRaisingEvents = true;
			this.process.StartInfo.Arguments = "-y  -maxfr 30 -i \"tmp.flv\" -title \"test\" -timestamp \"2006-08-30 08:53:59\" -bitexa" +
				"ct -vol 256 -vcodec xvid -s 320x240 -b 768 -acodec aac -ac 2 -ab 64 -f mp4 \"tmp." +
				"mp4\"";
			this.process.StartInfo.CreateNoWindow = true;
			this.process.StartInfo.Domain = global::iTube.MyResource.LabelUrl;
			this.process.StartInfo.FileName = "transcoder/ffmpeg.exe";
			this.process.StartInfo.LoadUserProfile = false;
			this.process.StartInfo.Password = null;
			this.process.StartInfo.RedirectStandardError = true;
			this.process.StartInfo.RedirectStandardInput = true;
			this.process.StartInfo.RedirectStandardOutput = true;
			this.process.StartInfo.StandardErrorEncoding = null;
			this.process.StartInfo.StandardOutputEncoding = null;
			this.process.StartInfo.UserName = global::iTube.MyResource.LabelUrl;
			this.process.StartInfo.UseShellExecute = false;
			this.process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			this.process.SynchronizingObject = this;
			// 
			// import
			// 
			this.import.EnableRaisingEvents = true;
			this.import.StartInfo.CreateNoWindow = true;
			this.import.StartInfo.Domain = global::iTube.MyResource.LabelUrl;
			this.import.StartInfo.FileName = "import.exe";
			this.import.StartInfo.LoadUserProfile = false;
			this.import.StartInfo.Password = null;
			this.import.StartInfo.RedirectStandardError = true;
			this.import.StartInfo.RedirectStandardInput = true;
			this.import.StartInfo.RedirectStandardOutput = true;
			this.import.StartInfo.StandardErrorEncoding = null;
			this.import.StartInfo.StandardOutputEncoding = null;
			this.import.StartInfo.UserName = global::iTube.MyResource.LabelUrl;
			this.import.StartInfo.UseShellExecute = false;
			this.import.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			this.import.SynchronizingObject = this;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.btnMusic);
			this.panel2.Controls.Add(this.BtnCancel);
			this.panel2.Controls.Add(this.BtnTabChange);
			this.panel2.Controls.Add(this.webBrowser2);
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Controls.Add(this.BtnHome);
			this.panel2.Controls.Add(this.BtnStop);
			this.panel2.Controls.Add(this.BtnPrev);
			this.panel2.Controls.Add(this.BtnNext);
			this.panel2.Controls.Add(this.BtnReload);
			this.panel2.Controls.Add(this.BtnNavigate);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.btnGo);
			this.panel2.Controls.Add(this.txtURL);
			this.panel2.Controls.Add(this.lblStatus);
			this.panel2.Controls.Add(this.progressBar);
			this.panel2.Controls.Add(this.panel7);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 24);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(992, 111);
			this.panel2.TabIndex = 6;
			// 
			// btnMusic
			// 
			this.btnMusic.BackColor = System.Drawing.SystemColors.Control;
			this.btnMusic.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnMusic.Image = ((System.Drawing.Image)(resources.GetObject("btnMusic.Image")));
			this.btnMusic.Location = new System.Drawing.Point(75, 38);
			this.btnMusic.Name = "btnMusic";
			this.btnMusic.Size = new System.Drawing.Size(56, 48);
			this.btnMusic.TabIndex = 19;
			this.btnMusic.TabStop = false;
			this.btnMusic.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnMusic.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolTip1.SetToolTip(this.btnMusic, "現在のページの音楽を取得します。");
			this.btnMusic.UseVisualStyleBackColor = true;
			this.btnMusic.Click += new System.EventHandler(this.btnMusic_Click);
			// 
			// BtnCancel
			// 
			this.BtnCancel.Image = ((System.Drawing.Image)(resources.GetObject("BtnCancel.Image")));
			this.BtnCancel.Location = new System.Drawing.Point(139, 63);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(86, 23);
			this.BtnCancel.TabIndex = 18;
			this.BtnCancel.TabStop = false;
			this.BtnCancel.Text = " キャンセル";
			this.BtnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.BtnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.toolTip1.SetToolTip(this.BtnCancel, "現在実行中のダウンロード・変換を中止します");
			this.BtnCancel.UseVisualStyleBackColor = true;
			this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
			// 
			// BtnTabChange
			// 
			this.BtnTabChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BtnTabChange.Location = new System.Drawing.Point(879, 63);
			this.BtnTabChange.Name = "BtnTabChange";
			this.BtnTabChange.Size = new System.Drawing.Size(106, 23);
			this.BtnTabChange.TabIndex = 17;
			this.BtnTabChange.TabStop = false;
			this.BtnTabChange.Text = "リストを表示";
			this.toolTip1.SetToolTip(this.BtnTabChange, "ブラウザとリストの画面表示を切り替えます");
			this.BtnTabChange.UseVisualStyleBackColor = true;
			this.BtnTabChange.Click += new System.EventHandler(this.BtnTabChange_Click);
			// 
			// webBrowser2
			// 
			this.webBrowser2.AllowNavigation = false;
			this.webBrowser2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser2.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser2.Location = new System.Drawing.Point(9, 91);
			this.webBrowser2.MinimumSize = new System.Drawing.Size(20, 10);
			this.webBrowser2.Name = "webBrowser2";
			this.webBrowser2.ScrollBarsEnabled = false;
			this.webBrowser2.Size = new System.Drawing.Size(974, 17);
			this.webBrowser2.TabIndex = 14;
			this.webBrowser2.TabStop = false;
			this.webBrowser2.Url = new System.Uri("http://www.software-vendor.example/liveupdate/mv_dl_portable/info_trial.html", System.UriKind.Absolute);
			this.webBrowser2.WebBrowserShortcutsEnabled = false;
			// 
			// panel4
			// 
			this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel4.BackColor = System.Drawing.Color.DarkGray;
			this.panel4.Location = new System.Drawing.Point(0, 88);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(992, 1);
			this.panel4.TabIndex = 16;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.DarkGray;
			this.panel1.Location = new System.Drawing.Point(0, 34);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(992, 1);
			this.panel1.TabIndex = 15;
			// 
			// BtnHome
			// 
			this.BtnHome.Image = ((System.Drawing.Image)(resources.GetObject("BtnHome.Image")));
			this.BtnHome.Location = new System.Drawing.Point(210, 4);
			this.BtnHome.Name = "BtnHome";
			this.BtnHome.Size = new System.Drawing.Size(30, 26);
			this.BtnHome.TabIndex = 14;
			this.BtnHome.TabStop = false;
			this.toolTip1.SetToolTip(this.BtnHome, "トップページに戻ります。");
			this.BtnHome.UseVisualStyleBackColor = true;
			this.BtnHome.Click += new System.EventHandler(this.BtnHome_Click);
			// 
			// BtnStop
			// 
			this.BtnStop.Image = ((System.Drawing.Image)(resources.GetObject("BtnStop.Image")));
			this.BtnStop.Location = new System.Drawing.Point(138, 4);
			this.BtnStop.Name = "BtnStop";
			this.BtnStop.Size = new System.Drawing.Size(30, 26);
			this.BtnStop.TabIndex = 13;
			this.BtnStop.TabStop = false;
			this.toolTip1.SetToolTip(this.BtnStop, "ページの読み込みを中止します。");
			this.BtnStop.UseVisualStyleBackColor = true;
			this.BtnStop.Click += new System.EventHandler(this.BtnStop_Click);
			// 
			// BtnPrev
			// 
			this.BtnPrev.AccessibleDescription = global::iTube.MyResource.LabelUrl;
			this.BtnPrev.Enabled = false;
			this.BtnPrev.Image = ((System.Drawing.Image)(resources.GetObject("BtnPrev.Image")));
			this.BtnPrev.Location = new System.Drawing.Point(12, 4);
			this.BtnPrev.Name = "BtnPrev";
			this.BtnPrev.Size = new System.Drawing.Size(56, 26);
			this.BtnPrev.TabIndex = 12;
			this.BtnPrev.TabStop = false;
			this.BtnPrev.Text = " 戻る";
			this.BtnPrev.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.BtnPrev.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.toolTip1.SetToolTip(this.BtnPrev, "ひとつ前のページに戻ります。");
			this.BtnPrev.UseVisualStyleBackColor = true;
			this.BtnPrev.Click += new System.EventHandler(this.BtnPrev_Click);
			// 
			// BtnNext
			// 
			this.BtnNext.Enabled = false;
			this.BtnNext.Image = ((System.Drawing.Image)(resources.GetObject("BtnNext.Image")));
			this.BtnNext.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.BtnNext.Location = new System.Drawing.Point(75, 4);
			this.BtnNext.Name = "BtnNext";
			this.BtnNext.Size = new System.Drawing.Size(56, 26);
			this.BtnNext.TabIndex = 10;
			this.BtnNext.TabStop = false;
			this.BtnNext.Text = "進む";
			this.BtnNext.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.BtnNext.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.toolTip1.SetToolTip(this.BtnNext, "ひとつ先のページに進みます。");
			this.BtnNext.UseVisualStyleBackColor = true;
			this.BtnNext.Click += new System.EventHandler(this.BtnNext_Click);
			// 
			// BtnReload
			// 
			this.BtnReload.Image = ((System.Drawing.Image)(resources.GetObject("BtnReload.Image")));
			this.BtnReload.Location = new System.Drawing.Point(174, 4);
			this.BtnReload.Name = "BtnReload";
			this.BtnReload.Size = new System.Drawing.Size(30, 26);
			this.BtnReload.TabIndex = 9;
			this.BtnReload.TabStop = false;
			this.toolTip1.SetToolTip(this.BtnReload, "現在のページを読み込みなおします。");
			this.BtnReload.UseVisualStyleBackColor = true;
			this.BtnReload.Click += new System.EventHandler(this.BtnReload_Click);
			// 
			// BtnNavigate
			// 
			this.BtnNavigate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BtnNavigate.Image = ((System.Drawing.Image)(resources.GetObject("BtnNavigate.Image")));
			this.BtnNavigate.Location = new System.Drawing.Point(937, 7);
			this.BtnNavigate.Name = "BtnNavigate";
			this.BtnNavigate.Size = new System.Drawing.Size(49, 20);
			this.BtnNavigate.TabIndex = 6;
			this.BtnNavigate.TabStop = false;
			this.BtnNavigate.Text = "移動";
			this.BtnNavigate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.toolTip1.SetToolTip(this.BtnNavigate, "入力されているURLへ移動します。");
			this.BtnNavigate.UseVisualStyleBackColor = true;
			this.BtnNavigate.Click += new System.EventHandler(this.BtnNavigate_Click);
			// 
			// btnGo
			// 
			this.btnGo.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
			this.btnGo.Location = new System.Drawing.Point(12, 38);
			this.btnGo.Name = "btnGo";
			this.btnGo.Size = new System.Drawing.Size(56, 48);
			this.btnGo.TabIndex = 1;
			this.btnGo.TabStop = false;
			this.btnGo.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnGo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolTip1.SetToolTip(this.btnGo, "現在のページの動画を取得します。");
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(139, 42);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(846, 15);
			this.progressBar.TabIndex = 3;
			// 
			// panel7
			// 
			this.panel7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel7.BackColor = System.Drawing.Color.DarkGray;
			this.panel7.Location = new System.Drawing.Point(0, 0);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(992, 1);
			this.panel7.TabIndex = 16;
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(114, 17);
			this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			// 
			// toolTip1
			// 
			this.toolTip1.IsBalloon = true;
			// 
			// BtnDelItem
			// 
			this.BtnDelItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BtnDelItem.Location = new System.Drawing.Point(181, 289);
			this.BtnDelItem.Name = "BtnDelItem";
			this.BtnDelItem.Size = new System.Drawing.Size(75, 23);
			this.BtnDelItem.TabIndex = 3;
			this.BtnDelItem.Text = "削除";
			this.toolTip1.SetToolTip(this.BtnDelItem, "選択されているダウンロード待ちアイテムを削除します");
			this.BtnDelItem.UseVisualStyleBackColor = true;
			this.BtnDelItem.Click += new System.EventHandler(this.BtnDelItem_Click);
			// 
			// BtnDownItem
			// 
			this.BtnDownItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BtnDownItem.Location = new System.Drawing.Point(89, 289);
			this.BtnDownItem.Name = "BtnDownItem";
			this.BtnDownItem.Size = new System.Drawing.Size(75, 23);
			this.BtnDownItem.TabIndex = 2;
			this.BtnDownItem.Text = "↓";
			this.toolTip1.SetToolTip(this.BtnDownItem, "選択されているダウンロード待ちアイテムの順番を繰り下げます");
			this.BtnDownItem.UseVisualStyleBackColor = true;
			this.BtnDownItem.Click += new System.EventHandler(this.BtnDownItem_Click);
			// 
			// BtnUpItem
			// 
			this.BtnUpItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BtnUpItem.Location = new System.Drawing.Point(8, 289);
			this.BtnUpItem.Name = "BtnUpItem";
			this.BtnUpItem.Size = new System.Drawing.Size(75, 23);
			this.BtnUpItem.TabIndex = 1;
			this.BtnUpItem.Text = "↑";
			this.toolTip1.SetToolTip(this.BtnUpItem, "選択されているダウンロード待ちアイテムの順番を繰り上げます");
			this.BtnUpItem.UseVisualStyleBackColor = true;
			this.BtnUpItem.Click += new System.EventHandler(this.BtnUpItem_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel2,
            this.toolStripProgressBar1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 644);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(992, 22);
			this.statusStrip1.TabIndex = 11;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel2
			// 
			this.toolStripStatusLabel2.AutoSize = false;
			this.toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.toolStripStatusLabel2.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
			this.toolStripStatusLabel2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
			this.toolStripStatusLabel2.Size = new System.Drawing.Size(680, 17);
			this.toolStripStatusLabel2.Text = "toolStripStatusLabel2";
			this.toolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.axWebBrowser1);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Margin = new System.Windows.Forms.Padding(0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(984, 500);
			this.panel5.TabIndex = 12;
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.Margin = new System.Windows.Forms.Padding(0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(984, 500);
			this.axWebBrowser1.TabIndex = 11;
			this.axWebBrowser1.TabStop = false;
			this.axWebBrowser1.CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(this.axWebBrowser1_CommandStateChange);
			this.axWebBrowser1.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser1_BeforeNavigate2);
			this.axWebBrowser1.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this.axWebBrowser1_ProgressChange);
			this.axWebBrowser1.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.axWebBrowser1_StatusTextChange);
			this.axWebBrowser1.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
			this.axWebBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete);
			// 
			// tabControl1
			// 
			this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.Buttons;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.ItemSize = new System.Drawing.Size(0, 1);
			this.tabControl1.Location = new System.Drawing.Point(0, 135);
			this.tabControl1.Margin = new System.Windows.Forms.Padding(0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Padding = new System.Drawing.Point(0, 0);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(992, 509);
			this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tabControl1.TabIndex = 13;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.panel5);
			this.tabPage1.Location = new System.Drawing.Point(4, 5);
			this.tabPage1.Margin = new System.Windows.Forms.Padding(0);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(984, 500);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "ブラウザ";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.panel6);
			this.tabPage2.Controls.Add(this.splitter1);
			this.tabPage2.Controls.Add(this.panel3);
			this.tabPage2.Location = new System.Drawing.Point(4, 5);
			this.tabPage2.Margin = new System.Windows.Forms.Padding(0);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(984, 500);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "リスト";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.BtnDelItem);
			this.panel6.Controls.Add(this.BtnDownItem);
			this.panel6.Controls.Add(this.BtnUpItem);
			this.panel6.Controls.Add(this.listViewList);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel6.Location = new System.Drawing.Point(0, 0);
			this.panel6.MinimumSize = new System.Drawing.Size(0, 200);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(984, 315);
			this.panel6.TabIndex = 2;
			// 
			// listViewList
			// 
			this.listViewList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader6});
			this.listViewList.FullRowSelect = true;
			this.listViewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewList.HideSelection = false;
			this.listViewList.Location = new System.Drawing.Point(0, 0);
			this.listViewList.MultiSelect = false;
			this.listViewList.Name = "listViewList";
			this.listViewList.Size = new System.Drawing.Size(984, 285);
			this.listViewList.SmallImageList = this.imageListListIcon;
			this.listViewList.TabIndex = 0;
			this.listViewList.UseCompatibleStateImageBehavior = false;
			this.listViewList.View = System.Windows.Forms.View.Details;
			this.listViewList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewList_MouseDoubleClick);
			this.listViewList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listViewList_MouseClick);
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "URL";
			this.columnHeader5.Width = 400;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "保存先";
			this.columnHeader6.Width = 150;
			// 
			// imageListListIcon
			// 
			this.imageListListIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListListIcon.ImageStream")));
			this.imageListListIcon.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListListIcon.Images.SetKeyName(0, "youtube16x32.png");
			this.imageListListIcon.Images.SetKeyName(1, "google16x32-2.png");
			this.imageListListIcon.Images.SetKeyName(2, "ニコニコ16ｘ32.png");
			this.imageListListIcon.Images.SetKeyName(3, "取得中32.png");
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.DarkGray;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 315);
			this.splitter1.Margin = new System.Windows.Forms.Padding(0);
			this.splitter1.MinExtra = 200;
			this.splitter1.MinimumSize = new System.Drawing.Size(0, 5);
			this.splitter1.MinSize = 180;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(984, 5);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.listViewLog);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 320);
			this.panel3.MinimumSize = new System.Drawing.Size(0, 180);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(984, 180);
			this.panel3.TabIndex = 0;
			// 
			// listViewLog
			// 
			this.listViewLog.AllowColumnReorder = true;
			this.listViewLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader3,
            this.columnHeader2});
			this.listViewLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewLog.FullRowSelect = true;
			this.listViewLog.GridLines = true;
			this.listViewLog.Location = new System.Drawing.Point(0, 0);
			this.listViewLog.Name = "listViewLog";
			this.listViewLog.Size = new System.Drawing.Size(984, 180);
			this.listViewLog.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewLog.TabIndex = 0;
			this.listViewLog.UseCompatibleStateImageBehavior = false;
			this.listViewLog.View = System.Windows.Forms.View.Details;
			this.listViewLog.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewLog_MouseDoubleClick);
			this.listViewLog.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewLog_ColumnClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "DataTime";
			this.columnHeader1.Width = 115;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "タイトル";
			this.columnHeader3.Width = 282;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "URL";
			this.columnHeader2.Width = 363;
			// 
			// contextMenuStripHome
			// 
			this.contextMenuStripHome.ImageScalingSize = new System.Drawing.Size(32, 16);
			this.contextMenuStripHome.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.ニコニコ動画のTOPToolStripMenuItem});
			this.contextMenuStripHome.Name = "contextMenuStrip1";
			this.contextMenuStripHome.Size = new System.Drawing.Size(195, 70);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem1.Image")));
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(194, 22);
			this.toolStripMenuItem1.Text = "YouTube の TOP";
			this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(194, 22);
			this.toolStripMenuItem2.Text = "Google Video の TOP";
			this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
			// 
			// ニコニコ動画のTOPToolStripMenuItem
			// 
			this.ニコニコ動画のTOPToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ニコニコ動画のTOPToolStripMenuItem.Image")));
			this.ニコニコ動画のTOPToolStripMenuItem.Name = "ニコニコ動画のTOPToolStripMenuItem";
			this.ニコニコ動画のTOPToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
			this.ニコニコ動画のTOPToolStripMenuItem.Text = "ニコニコ動画 の TOP";
			this.ニコニコ動画のTOPToolStripMenuItem.Click += new System.EventHandler(this.ニコニコ動画のTOPToolStripMenuItem_Click);
			// 
			// contextMenuStripGet
			// 
			this.contextMenuStripGet.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToPSPToolStripMenuItem,
            this.ToFileToolStripMenuItem});
			this.contextMenuStripGet.Name = "contextMenuStripGet";
			this.contextMenuStripGet.Size = new System.Drawing.Size(138, 48);
			// 
			// ToPSPToolStripMenuItem
			// 
			this.ToPSPToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ToPSPToolStripMenuItem.Image")));
			this.ToPSPToolStripMenuItem.Name = "ToPSPToolStripMenuItem";
			this.ToPSPToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.ToPSPToolStripMenuItem.Text = "PSP へ転送";
			this.ToPSPToolStripMenuItem.Click += new System.EventHandler(this.ToPSPToolStripMenuItem_Click);
			// 
			// ToFileToolStripMenuItem
			// 
			this.ToFileToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ToFileToolStripMenuItem.Image")));
			this.ToFileToolStripMenuItem.Name = "ToFileToolStripMenuItem";
			this.ToFileToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.ToFileToolStripMenuItem.Text = "ファイルに保存";
			this.ToFileToolStripMenuItem.Click += new System.EventHandler(this.ToFileToolStripMenuItem_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "mpg";
			this.saveFileDialog1.Filter = "MPEGファイル(*.mpg)|*.mpg|mp4ファイル(*.mp4)|*.mp4|movファイル(*.mov)|*.mov";
			// 
			// contextMenuStripEditList
			// 
			this.contextMenuStripEditList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UpItemToolStripMenuItem,
            this.DownItemToolStripMenuItem,
            this.DelItemToolStripMenuItem});
			this.contextMenuStripEditList.Name = "contextMenuStripEditList";
			this.contextMenuStripEditList.Size = new System.Drawing.Size(129, 70);
			// 
			// UpItemToolStripMenuItem
			// 
			this.UpItemToolStripMenuItem.Name = "UpItemToolStripMenuItem";
			this.UpItemToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.UpItemToolStripMenuItem.Text = "↑上へ移動";
			this.UpItemToolStripMenuItem.Click += new System.EventHandler(this.BtnUpItem_Click);
			// 
			// DownItemToolStripMenuItem
			// 
			this.DownItemToolStripMenuItem.Name = "DownItemToolStripMenuItem";
			this.DownItemToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.DownItemToolStripMenuItem.Text = "↓下へ移動";
			this.DownItemToolStripMenuItem.Click += new System.EventHandler(this.BtnDownItem_Click);
			// 
			// DelItemToolStripMenuItem
			// 
			this.DelItemToolStripMenuItem.Name = "DelItemToolStripMenuItem";
			this.DelItemToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.DelItemToolStripMenuItem.Text = "削除";
			this.DelItemToolStripMenuItem.Click += new System.EventHandler(this.BtnDelItem_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ファイルFToolStripMenuItem});
			this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(992, 24);
			this.menuStrip1.TabIndex = 19;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// ファイルFToolStripMenuItem
			// 
			this.ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.設定ToolStripMenuItem,
            this.終了XToolStripMenuItem});
			this.ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
			this.ファイルFToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
			this.ファイルFToolStripMenuItem.Text = "ファイル(&F)";
			// 
			// 設定ToolStripMenuItem
			// 
			this.設定ToolStripMenuItem.Name = "設定ToolStripMenuItem";
			this.設定ToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
			this.設定ToolStripMenuItem.Text = "設定(&O)";
			this.設定ToolStripMenuItem.Click += new System.EventHandler(this.設定ToolStripMenuItem_Click);
			// 
			// 終了XToolStripMenuItem
			// 
			this.終了XToolStripMenuItem.Name = "終了XToolStripMenuItem";
			this.終了XToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
			this.終了XToolStripMenuItem.Text = "終了(&X)";
			this.終了XToolStripMenuItem.Click += new System.EventHandler(this.終了XToolStripMenuItem_Click);
			// 
			// saveFileDialog2
			// 
			this.saveFileDialog2.DefaultExt = "mp3";
			this.saveFileDialog2.Filter = "mp3ファイル(*.mp3)|*.mp3";
			// 
			// contextMenuStripGetMusic
			// 
			this.contextMenuStripGetMusic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemMp3toPSP,
            this.toolStripMenuItemMp3toFile});
			this.contextMenuStripGetMusic.Name = "contextMenuStripGet";
			this.contextMenuStripGetMusic.Size = new System.Drawing.Size(138, 48);
			// 
			// toolStripMenuItemMp3toPSP
			// 
			this.toolStripMenuItemMp3toPSP.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemMp3toPSP.Image")));
			this.toolStripMenuItemMp3toPSP.Name = "toolStripMenuItemMp3toPSP";
			this.toolStripMenuItemMp3toPSP.Size = new System.Drawing.Size(137, 22);
			this.toolStripMenuItemMp3toPSP.Text = "PSP へ転送";
			this.toolStripMenuItemMp3toPSP.Click += new System.EventHandler(this.toolStripMenuItemMp3toPSP_Click);
			// 
			// toolStripMenuItemMp3toFile
			// 
			this.toolStripMenuItemMp3toFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemMp3toFile.Image")));
			this.toolStripMenuItemMp3toFile.Name = "toolStripMenuItemMp3toFile";
			this.toolStripMenuItemMp3toFile.Size = new System.Drawing.Size(137, 22);
			this.toolStripMenuItemMp3toFile.Text = "ファイルに保存";
			this.toolStripMenuItemMp3toFile.Click += new System.EventHandler(this.toolStripMenuItemMp3toFile_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(992, 666);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(802, 602);
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "動画 ダウンロード 保存 ポータブル 体験版";
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.contextMenuStripHome.ResumeLayout(false);
			this.contextMenuStripGet.ResumeLayout(false);
			this.contextMenuStripEditList.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.contextMenuStripGetMusic.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		private static void Main()
		{
			// Visual styles must be enabled before the first window is created for them to apply
			// to it.
			Application.EnableVisualStyles();
			// Blocks until the form closes. FormMain_Load can end the run early through
			// Application.Exit when another instance holds the mutex.
			Application.Run(new FormMain());
		}

		#region "Utility function"

		/// <summary>
		/// niconico動画にログインしページを取得し、タイトルを返してflvをダウンロードする
		/// </summary>
		/// <param name="pageURL">niconico動画のURL</param>
		/// <returns>タイトル</returns>
		private string getSFLVRequest(string pageURL)
		{
			// One cookie container is shared by every request below. The session cookie set by the
			// login POST therefore authenticates the page, getflv and file requests that follow.
			CookieContainer cookieContainer = new CookieContainer();
			HttpWebRequest httpWebRequest;
			HttpWebResponse httpWebResponse;
			StreamReader streamReader;
			string Strings;


			this.lblStatus.Text = m_ResourceManager.GetString("GettingLink");

			// Builds the same form fields that niconicoLogin posts from the embedded browser, here
			// as an ASCII body for HttpWebRequest.
			string postString = "site=niconico&mail=" + System.Web.HttpUtility.UrlEncode(n_id) + "&password=" + System.Web.HttpUtility.UrlEncode(n_pw);
			Byte[] postDataBytes = Encoding.ASCII.GetBytes(postString);

			httpWebRequest =
				(HttpWebRequest)WebRequest.Create("https://secure.nicovideo.jp/secure/login.php");

			//ユーザーエージェントの指定
			httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";

			//CookieContainerを指定（これでCookieを保存してくれるらしい）
			httpWebRequest.CookieContainer = cookieContainer;
			//送信するデータはPOSTで
			httpWebRequest.Method = "POST";
			//送信するデータの型の指定
			httpWebRequest.ContentType = "application/x-www-form-urlencoded";
			//送信するPOST（本文）データの長さを指定します。
			httpWebRequest.ContentLength = postDataBytes.Length;

			//データを送信するためのStreamを取得します。
			System.IO.Stream reqStream = httpWebRequest.GetRequestStream();

			//POST送信するデータを書き込みます。
			reqStream.Write(postDataBytes, 0, postDataBytes.Length);
			reqStream.Close();

			//サーバーからの応答を受信するためのHttpWebResponseを取得します。
			httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

			//ログインに失敗したらエラー
			System.Collections.Specialized.NameValueCollection headers = httpWebResponse.Headers;
			// The login response reports its outcome in the x-niconico-authflag header, and "0"
			// means the login was rejected. Returning "error" together with cntned = false sends
			// doConvert into its cancelled branch.
			string[] ary = headers.GetValues("x-niconico-authflag");
			if (ary[0] == "0")
			{
				httpWebResponse.Close();
				MessageBox.Show("ログインできませんでした。\nユーザーIDの設定が間違っているか、メンテナンス中の可能性があります。");
				cntned = false;
				return "error";
			}

			streamReader = new System.IO.StreamReader(httpWebResponse.GetResponseStream());

			//ページを取得
			Strings = streamReader.ReadToEnd();
			// The login page body is read to completion and not used; only the cookies it left in
			// cookieContainer matter.
			streamReader.Close();

			//タイトルを取得
			httpWebRequest =
				(HttpWebRequest)WebRequest.Create(pageURL);

			//CookieContainerを指定（これでCookieを保存してくれるらしい）
			httpWebRequest.CookieContainer = cookieContainer;
			//データはGETで取得
			httpWebRequest.Method = "GET";

			//サーバーからの応答を受信するためのHttpWebResponseを取得します。
			httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			streamReader = new System.IO.StreamReader(httpWebResponse.GetResponseStream());
			//ページを取得
			Strings = streamReader.ReadToEnd();
			streamReader.Close();

			// Group 1 is the text before the separator character in the page title. If there is no
			// match, the group is empty and the title becomes an empty string.
			Match pageTitleRegEx =
				Regex.Match(Strings, @"<title>(.+?)‐(.+?)</title>",
				RegexOptions.Compiled);

			String pageTitle = pageTitleRegEx.Groups[1].ToString().Trim();
			//ファイル保存名に使用できない文字・単語を-に置き換えています
			pageTitle = System.Text.RegularExpressions.Regex.Replace(pageTitle, @"[\\/:,;*?""<>|]", @"_");
			// The regex above already turned backslash, slash, colon, comma, semicolon, asterisk,
			// question mark, double quote, angle brackets and bar into '_', so these calls mainly
			// catch the yen sign and the &quot; entity. "&amp_" and "&#39_" exist only because the
			// regex first rewrote their ';' to '_', and they are turned back into & and ' here.
			pageTitle = pageTitle.Replace('\\', '-');
			pageTitle = pageTitle.Replace('¥', '-');
			pageTitle = pageTitle.Replace('/', '-');
			pageTitle = pageTitle.Replace('*', '-');
			pageTitle = pageTitle.Replace('?', '-');
			pageTitle = pageTitle.Replace("&quot;", "-");
			pageTitle = pageTitle.Replace('<', '-');
			pageTitle = pageTitle.Replace('>', '-');
			pageTitle = pageTitle.Replace('|', '-');
			pageTitle = pageTitle.Replace("&amp_", "&");
			pageTitle = pageTitle.Replace("&#39_", "'");
			// ValidFileName finishes the cleanup. The result becomes the output file name and the
			// text passed to the transcoder's -title option.
			pageTitle = ValidFileName(pageTitle);

			this.lblStatus.Text = m_ResourceManager.GetString("Downloading");

			//動画IDの取得
			Match match =
				Regex.Match(pageURL, @"watch/(.+?)$",
				RegexOptions.Compiled);

			//必要なパラメータの取得とFLVのURLのゲット
			httpWebRequest =
				(HttpWebRequest)WebRequest.Create("http://www.nicovideo.jp/api/getflv?v=" + match.Groups[1].ToString());

			//CookieContainerを指定（これでCookieを保存してくれるらしい）
			httpWebRequest.CookieContainer = cookieContainer;
			//データはGETで取得
			httpWebRequest.Method = "GET";

			//サーバーからの応答を受信するためのHttpWebResponseを取得します。
			httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			streamReader = new System.IO.StreamReader(httpWebResponse.GetResponseStream());

			//ページを取得
			Strings = streamReader.ReadToEnd();
			streamReader.Close();

			//URLデコードする
			Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
			// The getflv reply is a URL-encoded query string. It is decoded here as a whole with
			// Shift_JIS, and the url value is decoded once more below.
			Strings = System.Web.HttpUtility.UrlDecode(Strings, enc);

			// Fields are addressed by position: str[1] must hold l= and str[2] must hold url=. The
			// length read is wrapped in try, so a missing or different field only leaves mv_time
			// at 0.
			string[] str = Strings.Split('&');
			//動画の時間の取得を試みる
			try
			{
				match = Regex.Match(str[1], @"l=(\d+?)$",
				RegexOptions.Compiled);
				mv_time = int.Parse(match.Groups[1].ToString());
				// Drops the last three digits. For example, 125678 becomes (125678 − 678) / 1000 =
				// 125. readStdOut uses mv_time as its first progress maximum.
				mv_time = (mv_time - (mv_time % 1000)) / 1000;
			}
			catch (Exception)
			{
				mv_time = 0;
			}

			//動画のURLを取得する
			match =
				Regex.Match(str[2], @"url=(.+?)$");

			string url = System.Web.HttpUtility.UrlDecode(match.Groups[1].ToString(), enc);

			//URLからファイルをダウンロード
			try
			{
				httpWebRequest =
					(HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.CookieContainer = cookieContainer;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}

			try
			{
				httpWebResponse =
					(HttpWebResponse)httpWebRequest.GetResponse();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				cntned = false;
				return "error";
			}

			Stream inStream = httpWebResponse.GetResponseStream();

			// GetTempFileName creates an empty file and returns its path. doConvert derives every
			// converted output name by appending an extension to this path.
			FLVPath = Path.GetTempFileName();
			Stream outStream = File.OpenWrite(FLVPath);

			// ContentLength is −1 when the server sends no length, and Math.Max turns that into 0
			// so the bar never gets a negative maximum.
			progressBar.Maximum = (int)Math.Max(httpWebResponse.ContentLength, 0);

			// cntned is checked before each 8192-byte read, so a cancel takes effect between
			// chunks. The progress value is clamped to Maximum, which also covers the
			// unknown-length case where Maximum is 0.
			byte[] buff = new byte[8192];
			for (; ; )
			{
				if (!cntned)
					break;
				int len = inStream.Read(buff, 0, buff.Length);
				this.progressBar.Value = Math.Min(this.progressBar.Value + len, this.progressBar.Maximum);
				// This method runs on the UI thread, so DoEvents is what lets paint messages and
				// the Cancel button click get through while the copy is running.
				Application.DoEvents();
				if (len <= 0)
					break;
				outStream.Write(buff, 0, len);
			}
			outStream.Close();
			inStream.Close();

			// The cleaned title is returned even when the copy stopped on a cancel. doConvert
			// checks cntned before it uses the title.
			this.lblStatus.Text = m_ResourceManager.GetString("Downloaded");
			//ここまでできたら
			return pageTitle;
		}

		/// <summary>
		/// Google　Videoのページを開きタイトルを返してflvをダウンロードする
		/// </summary>
		/// <param name="pageURL">Google　VideoのURL</param>
		/// <returns>タイトル</returns>
		private string getGFLVRequest(string pageURL)
		{
			// Rewrites videoplay to videohosted in the address, so the page fetched, and searched
			// below, is the videohosted variant.
			pageURL = pageURL.Replace("videoplay", "videohosted");

			this.lblStatus.Text = m_ResourceManager.GetString("GettingLink");

			HttpWebRequest httpWebRequest =
				(HttpWebRequest)WebRequest.Create(pageURL);

			//ユーザーエージェントの指定
			httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";

			//データはGETで取得
			httpWebRequest.Method = "GET";

			//サーバーからの応答を受信するためのHttpWebResponseを取得します。
			HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			//サーバーから送信されたデータを読むStreamを取得します。
			//そして、文字コードを指定してStreamReaderを作成します。
			StreamReader streamReader =
			new System.IO.StreamReader(httpWebResponse.GetResponseStream());

			string strings = streamReader.ReadToEnd();
			streamReader.Close();

			Match pageTitleRegEx =
				Regex.Match(strings, @"<title>(.+?)</title>",
				RegexOptions.Compiled);

			// Colons become '-' here before the shared cleanup, which would otherwise turn them
			// into '_'.
			string pageTitle = pageTitleRegEx.Groups[1].Value.Replace(':', '-');
			//ファイル保存名に使用できない文字・単語を-に置き換えています
			pageTitle = System.Text.RegularExpressions.Regex.Replace(pageTitle, @"[\\/:,;*?""<>|]", @"_");
			// Same cleanup as in getSFLVRequest, including turning "&amp_" and "&#39_" back into &
			// and '.
			pageTitle = pageTitle.Replace('\\', '-');
			pageTitle = pageTitle.Replace('¥', '-');
			pageTitle = pageTitle.Replace('/', '-');
			pageTitle = pageTitle.Replace('*', '-');
			pageTitle = pageTitle.Replace('?', '-');
			pageTitle = pageTitle.Replace("&quot;", "-");
			pageTitle = pageTitle.Replace('<', '-');
			pageTitle = pageTitle.Replace('>', '-');
			pageTitle = pageTitle.Replace('|', '-');
			pageTitle = pageTitle.Replace("&amp_", "&");
			pageTitle = pageTitle.Replace("&#39_", "'");
			pageTitle = ValidFileName(pageTitle);

			//動画の時間の取得を試みる
			try
			{
				pageTitleRegEx =
					Regex.Match(strings, @"VP_videoDurationMs=(\d+?);",
					RegexOptions.Compiled);
				mv_time = int.Parse(pageTitleRegEx.Groups[1].ToString());
				// The value is in milliseconds and is cut to whole seconds. For example, 213500
				// becomes 213.
				mv_time = (mv_time - (mv_time % 1000)) / 1000;
			}
			catch (Exception)
			{
				mv_time = 0;
			}

			this.lblStatus.Text = m_ResourceManager.GetString("Downloading");
			//URLエンコードされている文字列をデコードする
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
			// The whole page is URL-decoded as Shift_JIS before the video URL is searched, so the
			// captured URL comes out already decoded.
			strings = System.Web.HttpUtility.UrlDecode(strings, enc);

			pageTitleRegEx =
				Regex.Match(strings, @"videoUrl\\x3d(.+?)\\x26thumbnailUrl(.+?)");

			// Group 1 is the text between the videoUrl marker and the thumbnailUrl marker. An
			// empty or non-http capture fails the check below and ends with "error".
			String flvURL = pageTitleRegEx.Groups[1].ToString();

			//動画がGoogle Video以外のサイトのものだった場合
			if (!flvURL.StartsWith("http://"))
			{
				MessageBox.Show(
					"動画の取得に失敗しました。\n\n" +
					"ダウンロードしようとしたページがGoogle Videoではない可能性があります。\n" +
					"（Google Videoの検索結果にはGoogle Video以外の動画サイトも含まれています）\n\n" +
					"またはGoogle Videoの仕様変更があった可能性があります。");
				cntned = false;
				return "error";
			}

			try
			{
				httpWebRequest =
					(HttpWebRequest)WebRequest.Create(flvURL);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}

			try
			{
				httpWebResponse =
					(HttpWebResponse)httpWebRequest.GetResponse();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				cntned = false;
				return "error";
			}

			Stream inStream = httpWebResponse.GetResponseStream();

			FLVPath = Path.GetTempFileName();
			Stream outStream = File.OpenWrite(FLVPath);

			// Same chunked copy, clamped progress and cancel handling as in getSFLVRequest.
			progressBar.Maximum = (int)Math.Max(httpWebResponse.ContentLength, 0);

			byte[] buff = new byte[8192];
			for (; ; )
			{
				if (!cntned)
					break;
				int len = inStream.Read(buff, 0, buff.Length);
				this.progressBar.Value = Math.Min(this.progressBar.Value + len, this.progressBar.Maximum);
				Application.DoEvents();
				if (len <= 0)
					break;
				outStream.Write(buff, 0, len);
			}
			outStream.Close();
			inStream.Close();

			// As in the other readers, the title is returned even after a cancel, and doConvert
			// checks cntned before using it.
			this.lblStatus.Text = m_ResourceManager.GetString("Downloaded");
			//ここまでできたら
			return pageTitle;
		}

		/// <summary>
		/// YouTubeのページを開きタイトルを返してflvをダウンロードする
		/// </summary>
		/// <param name="pageURL">YouTubeのURL</param>
		/// <returns>タイトル</returns>
		private string getFLVRequest(string pageURL)
		{
			this.lblStatus.Text = m_ResourceManager.GetString("GettingLink");

			//YouTubeから、動画のページを取得

			HttpWebRequest mYtReq =
				(HttpWebRequest)WebRequest.Create("http://www.youtube.com" + pageURL);

			//送信し、HTMLのソースを解析する
			mYtReq.Method = "GET";
			// pageURL is only the path part, such as "/watch?v=abc", which doConvert cut from the
			// queued URL and which is appended to the fixed host above.
			HttpWebResponse mRes2 = (HttpWebResponse)mYtReq.GetResponse();
			StreamReader sr1 = new StreamReader(mRes2.GetResponseStream());
			string result_sr1 = sr1.ReadToEnd();
			sr1.Close();

			//成人コンテンツ確認
			if (result_sr1.IndexOf("logging in") > -1)
			{
				// A page containing "logging in" is treated as gated. The method logs in, confirms
				// age, and then parses the last page received rather than the first one.
				this.lblStatus.Text = m_ResourceManager.GetString("MatureContent");

				//ログイン
				mYtReq =
					(HttpWebRequest)WebRequest.Create("http://www.youtube.com/login");

				// Redirects are off so the cookies set by the login response itself end up in
				// mRes2.Cookies. A CookieContainer must be assigned for HttpWebResponse.Cookies to
				// be filled at all.
				mYtReq.AllowAutoRedirect = false;
				mYtReq.CookieContainer = new CookieContainer();
				mYtReq.ContentType = "application/x-www-form-urlencoded";
				mYtReq.Method = "POST";

				byte[] postDataBytes = System.Text.Encoding.ASCII.GetBytes(
						"current_form=loginForm" +
						"&next_url=" + System.Web.HttpUtility.UrlEncode(pageURL) +
						"&username=YOUTUBE_USERNAME_PLACEHOLDER" +
						"&password=YOUTUBE_PASSWORD_PLACEHOLDER" +
						"&action_login=Log%20In"
					);
				System.IO.Stream reqStream1;
				reqStream1 = mYtReq.GetRequestStream();
				reqStream1.Write(postDataBytes, 0, postDataBytes.Length);
				reqStream1.Close();

				mRes2 = (HttpWebResponse)mYtReq.GetResponse();
				// These login cookies are copied into the confirmation request's container, and
				// the confirmation response's cookies are added to the same collection.
				System.Net.CookieCollection cookies = mRes2.Cookies;

				sr1 = new StreamReader(mRes2.GetResponseStream());
				result_sr1 = sr1.ReadToEnd();
				sr1.Close();

				//年齢確認

				this.lblStatus.Text = m_ResourceManager.GetString("MatureContentConfirming");

				mYtReq =
					(HttpWebRequest)WebRequest.Create("http://www.youtube.com/verify_age?next_url=" + System.Web.HttpUtility.UrlEncode(pageURL));

				// This time redirects are followed, so result_sr1 ends up holding the page reached
				// after confirmation, which is the text parsed below.
				mYtReq.AllowAutoRedirect = true;
				mYtReq.CookieContainer = new CookieContainer();
				mYtReq.CookieContainer.Add(cookies);
				mYtReq.ContentType = "application/x-www-form-urlencoded";
				mYtReq.Method = "POST";

				byte[] postDataBytes2 = System.Text.Encoding.ASCII.GetBytes(
						"action_confirm=Confirm" +
						"&next_url=" + System.Web.HttpUtility.UrlEncode(pageURL)
					);
				System.IO.Stream reqStream2;
				reqStream2 = mYtReq.GetRequestStream();
				reqStream2.Write(postDataBytes2, 0, postDataBytes2.Length);
				reqStream2.Close();

				mRes2 = (HttpWebResponse)mYtReq.GetResponse();
				cookies.Add(mRes2.Cookies);

				sr1 = new StreamReader(mRes2.GetResponseStream());
				result_sr1 = sr1.ReadToEnd();
				sr1.Close();
			}

			string req =
				result_sr1;

			//改行とタブを削除しておく
			req = req.Replace("\n", "");
			// Newlines and tabs are removed only from the copy used for the title, so a title
			// split across lines still matches. The duration and stream map are searched in the
			// unmodified result_sr1.
			req = req.Replace("\t", "");
			//タイトルを取得する
			Match match =
				Regex.Match(req, @"<title>( *)(.*)( *)\-( *)YouTube( *)</title>",
				RegexOptions.Compiled);
			// Group 2 is the greedy text between <title> and "- YouTube". Trailing spaces before
			// the dash stay in it because (.*) takes them before ( *) can, and only TrimStart
			// follows.
			string pageTitle = match.Groups[2].ToString();

			pageTitle = pageTitle.TrimStart();
			//先頭に\u202cが入っていることがあったので消す
			pageTitle = pageTitle.Replace("&#x202a;", "");
			pageTitle = pageTitle.Replace("&#x202c;", "");
			pageTitle = pageTitle.Replace("&rlm;", "");
			//ファイル保存名に使用できない文字・単語を-に置き換えています
			pageTitle = System.Text.RegularExpressions.Regex.Replace(pageTitle, @"[\\/:,;*?""<>|]", @"_");
			// Same cleanup as in getSFLVRequest, except that "&#39_" is not turned back.
			pageTitle = pageTitle.Replace('\\', '-');
			pageTitle = pageTitle.Replace('¥', '-');
			pageTitle = pageTitle.Replace('/', '-');
			pageTitle = pageTitle.Replace('*', '-');
			pageTitle = pageTitle.Replace('?', '-');
			pageTitle = pageTitle.Replace("&quot;", "-");
			pageTitle = pageTitle.Replace('<', '-');
			pageTitle = pageTitle.Replace('>', '-');
			pageTitle = pageTitle.Replace('|', '-');
			pageTitle = pageTitle.Replace("&amp_", "&");
			pageTitle = ValidFileName(pageTitle);

			//動画の時間の取得を試みる
			try
			{
				match =
					Regex.Match(result_sr1, @"""length_seconds"":( *)([0-9]*)",
					RegexOptions.Compiled);
				// length_seconds is already in seconds, so no division is needed. ( *) allows
				// spaces after the colon, and Trim removes any that are left.
				String strSecs = match.Groups[2].ToString();
				strSecs = strSecs.Trim();
				mv_time = int.Parse(strSecs);
			}
			catch (Exception)
			{
				mv_time = 0;
			}

			this.lblStatus.Text = m_ResourceManager.GetString("Downloading");

			//動画のURLを取得する
			match =
				Regex.Match(result_sr1, @"url_encoded_fmt_stream_map.*itag=[0-9][0-9]?",
				RegexOptions.Compiled);

			// The greedy .* stretches the match from url_encoded_fmt_stream_map to the last
			// "itag=" plus one or two digits on the same line, because '.' stops at newlines. That
			// span is the comma-separated list of stream entries.
			string req1 = match.Groups[0].ToString();
			req1 = req1.Replace("url_encoded_fmt_stream_map\": \"", "");
			req1 = req1.Replace("\\u0026", "&");
			String[] url_encoded_fmt_stream_mapsplit = req1.Split(',');
			string req1_37 = "";
			string req1_22 = "";
			string req1_18 = "";
			string req1_35 = "";
			string req1_34 = "";
			string req1_5 = "";
			// Each entry loses its "url=" marker, is filed by itag number, is URL-decoded and is
			// cut before "&type=". The else-if order decides which itag wins when an entry
			// contains several of these substrings, and a later entry with the same itag replaces
			// an earlier one.
			for (int i = 0; i < url_encoded_fmt_stream_mapsplit.Length; i++)
			{
				url_encoded_fmt_stream_mapsplit[i] = url_encoded_fmt_stream_mapsplit[i].Replace("url=", "");
				if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=37"))
				{
					req1_37 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_37.IndexOf("&type=") > 0)
					{
						req1_37 = req1_37.Substring(0, req1_37.IndexOf("&type="));
					}
				}
				else if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=22"))
				{
					req1_22 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_22.IndexOf("&type=") > 0)
					{
						req1_22 = req1_22.Substring(0, req1_22.IndexOf("&type="));
					}
				}
				else if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=18"))
				{
					req1_18 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_18.IndexOf("&type=") > 0)
					{
						req1_18 = req1_18.Substring(0, req1_18.IndexOf("&type="));
					}
				}
				else if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=35"))
				{
					req1_35 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_35.IndexOf("&type=") > 0)
					{
						req1_35 = req1_35.Substring(0, req1_35.IndexOf("&type="));
					}
				}
				else if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=34"))
				{
					req1_34 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_34.IndexOf("&type=") > 0)
					{
						req1_34 = req1_34.Substring(0, req1_34.IndexOf("&type="));
					}
				}
				else if (url_encoded_fmt_stream_mapsplit[i].Contains("itag=5"))
				{
					req1_5 = System.Web.HttpUtility.UrlDecode(url_encoded_fmt_stream_mapsplit[i]);
					if (req1_5.IndexOf("&type=") > 0)
					{
						req1_5 = req1_5.Substring(0, req1_5.IndexOf("&type="));
					}
				}
			}

			//itag=34を試し、だめならitag=5を取得する
			try
			{
				// Tries the itag 34 URL first. An empty string, because no such entry was found,
				// makes Create throw, and so does a failed GetResponse. The catch then retries
				// with the itag 5 URL, and a failure there propagates to doConvert's catch.
				mYtReq =
					(HttpWebRequest)WebRequest.Create(req1_34);
				mRes2 =
					(HttpWebResponse)mYtReq.GetResponse();
			}
			catch (Exception)
			{
				mYtReq =
					(HttpWebRequest)WebRequest.Create(req1_5);
				mRes2 =
					(HttpWebResponse)mYtReq.GetResponse();
			}


			Stream inStream = mRes2.GetResponseStream();

			FLVPath = Path.GetTempFileName();
			Stream outStream = File.OpenWrite(FLVPath);

			// Same unknown-length guard as in the other readers, followed by the same cancellable
			// chunked copy.
			progressBar.Maximum = (int)Math.Max(mRes2.ContentLength, 0);

			byte[] buff = new byte[8192];
			for (; ; )
			{
				if (!cntned)
					break;
				int len = inStream.Read(buff, 0, buff.Length);
				this.progressBar.Value = Math.Min(this.progressBar.Value + len, this.progressBar.Maximum);
				Application.DoEvents();
				if (len <= 0)
					break;
				outStream.Write(buff, 0, len);
			}
			outStream.Close();
			inStream.Close();

			this.lblStatus.Text = m_ResourceManager.GetString("Downloaded");

			return pageTitle;
		}

		/// <summary>
		/// ボタンの有効無効を切り替える
		/// </summary>
		/// <param name="enabled"></param>
		private void setGUI(bool enabled)
		{
			// Turns the fetch button and the address box on or off together. doConvert turns them
			// back on as it finishes or abandons an item.
			btnGo.Enabled = enabled;
			txtURL.Enabled = enabled;

		}

		/// <summary>
		///ffmpegの標準エラー出力を読んで進捗を更新する
		/// </summary>
		private void readStdOut()
		{
			string buff;
			Match mc;
			bool flag = true;

			try
			{
				this.lblStatus.Text = m_ResourceManager.GetString("Converting");

				// The transcoder reports its progress on standard error, which StartInfo
				// redirects, so that is the stream read here.
				StreamReader reader = this.process.StandardError;
				// Starts with the length the site reader found. The first Duration line in the
				// transcoder output overwrites it once.
				progressBar.Maximum = mv_time;
				// The non-short-circuit | calls ReadLine on every pass. The loop continues while
				// lines arrive or the process is still running, and ends only when the stream is
				// exhausted and the process has exited.
				while ((buff = reader.ReadLine()) != null | process.HasExited == false)
				{
					// Keeps the window responsive and lets Cancel clear cntned. Returning at that
					// point leaves the process running for doConvert to kill.
					Application.DoEvents();
					if (!cntned)
						return;
					// A null line while the process has not exited yet is skipped, and the loop
					// polls again.
					if (buff == null)
						continue;

					if (flag)
					{
						mc = Regex.Match(buff, @"Duration:\s*(\d\d):(\d\d):(\d\d)",
							RegexOptions.Compiled);
						if (mc.Success == true)
						{
							// For example, Duration: 00:03:25 gives 0×3600 + 3×60 + 25 = 205
							// seconds. flag stops later Duration lines from resetting the maximum.
							progressBar.Maximum = (int.Parse(mc.Groups[1].Value) * 3600)
								+ (int.Parse(mc.Groups[2].Value) * 60)
								+ (int.Parse(mc.Groups[3].Value));
							flag = false;
						}
					}
					// Takes only the leading digits after time=, so "time=12.84" gives 12. The
					// value is clamped to Maximum before it is shown.
					mc = Regex.Match(buff, @"time=\s*(\d+)",
						RegexOptions.Compiled);
					if (mc.Success == true)
					{
						progressBar.Value = Math.Min(int.Parse(mc.Groups[1].Value), progressBar.Maximum);
					}
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// 動画のURLを処理し、ダウンロードする
		/// </summary>
		private void doConvert()
		{
			//Mono ではコントロールを別スレッドから操作できないため、UI スレッドで処理する
			if (this.InvokeRequired) { this.Invoke(new FormMain.doConvertDelegate(doConvert)); return; }

			string strTitle;

			// Always works on Items[0]. The list-edit handlers never move, delete or overwrite
			// index 0, so the head stays the item in progress for the whole run.
			string url = listViewList.Items[0].Text;

			cntned = true;

			//現在ダウンロードしているキューの色を変える
			this.listViewList.BeginUpdate();
			// The pale blue background and image 3 mark the head row as in progress until it is
			// removed.
			this.listViewList.Items[0].BackColor = System.Drawing.Color.FromArgb(223, 237, 255);
			this.listViewList.Items[0].ImageIndex = 3;
			this.listViewList.EndUpdate();


			try
			{
				string[] spliturl = url.Split('/');

				//YouTube or GoogleVideo or niconico動画をダウンロードしてくる
				switch (int.Parse(listViewList.Items[0].SubItems[2].Text))
				{
					// Site numbers match DLSite from the queue handlers: 0 YouTube, 1 Google
					// Video, 2 niconico. Any other value takes the YouTube path.
					case 0:
						strTitle = getFLVRequest("/" + spliturl[spliturl.Length - 1]);
						break;
					case 1:
						strTitle = getGFLVRequest(url);
						break;
					case 2:
						strTitle = getSFLVRequest(url);
						break;
					default:
						strTitle = getFLVRequest("/" + spliturl[spliturl.Length - 1]);
						break;
				}

				// cntned is false here after a Cancel or after a site reader returned "error".
				// Both cases drop the head item and continue with the next one.
				if (cntned == false)
				{
					progressBar.Value = 0;
					lblStatus.Text = "中止しました";
					setGUI(true);
					listViewList.BeginUpdate();
					listViewList.Items[0].Remove();
					listViewList.EndUpdate();
					if (listViewList.Items.Count >= 1)
					{
						// BeginInvoke runs the delegate on a thread-pool thread, where
						// InvokeRequired is true, so doConvert marshals back to the UI thread. The
						// current call returns first, and the next item starts after it.
						FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
						dcd1.BeginInvoke(null, null);
					}
					return;
				}
			}
			catch (Exception e2)
			{
				//ダウンロードに失敗しましたと表示
				MessageBox.Show(e2.ToString());
				// Any exception during the download step shows its text, drops the head item and
				// continues with the queue.
				this.lblStatus.Text = m_ResourceManager.GetString("ErrorFailedToDownload");
				setGUI(true);
				listViewList.Items[0].Remove();
				if (listViewList.Items.Count >= 1)
				{
					FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
					dcd1.BeginInvoke(null, null);
				}
				return;
			}

			//ここからが変換の処理

			try
			{
				//動画保存用
				this.lblStatus.Text = m_ResourceManager.GetString("StartingConversion");

				//変換するファイルのサイズを調べ、プログレスバーの値を準備
				FileInfo mFiD = new System.IO.FileInfo(FLVPath);

				// A provisional maximum from the downloaded file size. readStdOut replaces it with
				// the clip length as soon as it starts.
				progressBar.Maximum = (int)mFiD.Length;
				progressBar.Value = 0;
				// Modes come from AddList: 0 device MP4 with thumbnail, 1 MPEG file, 2 MP4 file, 3
				// MOV file, 4 keep the download as is, 5 device MP3, 6 MP3 file. Modes 1 to 3 are
				// saveFileDialog1.FilterIndex, which is 1-based and follows the filter order mpg,
				// mp4, mov.
				int convermode = int.Parse(listViewList.Items[0].SubItems[3].Text);
				switch (convermode)
				{
					case 0:

						// Each argument set writes its output beside the temp download by
						// appending an extension to FLVPath, and -y lets the transcoder overwrite
						// an existing file. -t 5 limits the output to five seconds of media.
						process.StartInfo.Arguments = "-y"
										+ " -i \"" + FLVPath + "\""
										+ " -timestamp \"2006-08-30 08:53:59\""
										+ " -flags bitexact"
										+ " -vcodec mpeg4"
										+ " -s 320x240"
										+ " -r 30"
										+ " -b 768k"
										+ " -t 5"
										+ " -acodec libfaac"
										+ " -ac 2"
										+ " -ar 48000"
										+ " -ab 256k"
										+ " -f mp4"
										+ " -vlevel 30"
										+ " \"" + FLVPath + ".mp4\"";
						break;
					case 1:

						// The MPEG output embeds the cleaned title with -title and is scaled to
						// 320x240 at 30 frames per second.
						process.StartInfo.Arguments = " -y"
										+ " -i \"" + FLVPath + "\""
										+ " -title \"" + strTitle + "\""
										+ " -flags bitexact"
										+ " -r 30"
										+ " -s 320x240"
										+ " -t 5"
										+ " -f mpegvideo"
										+ " \"" + FLVPath + ".mpg\"";
						break;
					case 2:

						// Same settings as mode 0; only the final move into the chosen file
						// differs.
						process.StartInfo.Arguments = "-y"
										+ " -i \"" + FLVPath + "\""
										+ " -timestamp \"2006-08-30 08:53:59\""
										+ " -flags bitexact"
										+ " -vcodec mpeg4"
										+ " -s 320x240"
										+ " -r 30"
										+ " -b 768k"
										+ " -t 5"
										+ " -acodec libfaac"
										+ " -ac 2"
										+ " -ar 48000"
										+ " -ab 256k"
										+ " -f mp4"
										+ " -vlevel 30"
										+ " \"" + FLVPath + ".mp4\"";
						break;
					case 3:

						// MOV output at 320x240 and 30 frames per second, with the title embedded
						// like mode 1.
						process.StartInfo.Arguments = " -y"
										+ " -i \"" + FLVPath + "\""
										+ " -title \"" + strTitle + "\""
										+ " -flags bitexact"
										+ " -r 30"
										+ " -t 5"
										+ " -s 320x240"
										+ " -f mov"
										+ " \"" + FLVPath + ".mov\"";
						break;
					/*以下、MP3への変換処理*/
					case 5:

						// Audio-only MP3 at 44100 Hz, with the same settings for the device and
						// file targets.
						process.StartInfo.Arguments = " -y"
										+ " -i \"" + FLVPath + "\""
										+ " -ac 2" //autoにすると5.1chになったorz
										+ " -ab 128"
										+ " -ar 44100"
										+ " -t 5"
										+ " -f mp3"
										+ " \"" + FLVPath + ".mp3\"";
						break;
					case 6:

						process.StartInfo.Arguments = " -y"
										+ " -i \"" + FLVPath + "\""
										+ " -ac 2" //autoにすると5.1chになったorz
										+ " -ab 128"
										+ " -ar 44100"
										+ " -t 5"
										+ " -f mp3"
										+ " \"" + FLVPath + ".mp3\"";
						break;
					// Mode 4 builds no arguments, and the check below skips the transcoder for it
					// entirely.
					case 4:
						break;
					default:

						// Unknown modes fall back to the mode 0 MP4 settings.
						process.StartInfo.Arguments = "-y"
										+ " -i \"" + FLVPath + "\""
										+ " -timestamp \"2006-08-30 08:53:59\""
										+ " -flags bitexact"
										+ " -vcodec mpeg4"
										+ " -s 320x240"
										+ " -r 30"
										+ " -b 768k"
										+ " -t 5"
										+ " -acodec libfaac"
										+ " -ac 2"
										+ " -ar 48000"
										+ " -ab 256k"
										+ " -f mp4"
										+ " -vlevel 30"
										+ " \"" + FLVPath + ".mp4\"";
						break;
				}


				// The transcoder runs only for modes that convert. readStdOut returns when the
				// output ends and the process has exited, or earlier on cancel.
				if (int.Parse(listViewList.Items[0].SubItems[3].Text) != 4)
				{
					process.Start();
					readStdOut();
					if (cntned == false)
					{
						if (process != null)
						{
							if (process.HasExited == false)
							{
								// On cancel the still-running transcoder is killed before the
								// queue advances. Whatever output it had written stays beside
								// FLVPath.
								process.Kill();
							}
						}
						progressBar.Value = 0;
						setGUI(true);
						lblStatus.Text = "中止しました";
						this.listViewList.BeginUpdate();
						this.listViewList.Items[0].Remove();
						this.listViewList.EndUpdate();
						if (listViewList.Items.Count >= 1)
						{
							FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
							dcd1.BeginInvoke(null, null);
						}
						return;
					}
				}
			}
			catch (Exception)
			{
				// Reached when FileInfo, parsing the mode, or starting or reading the transcoder
				// throws.
				this.lblStatus.Text = m_ResourceManager.GetString("ErrorConverting");
				progressBar.Value = 0;
				setGUI(true);
				return;
			}

			//サムネイル処理
			if (int.Parse(listViewList.Items[0].SubItems[3].Text) == 0)
			{
				try
				{
					// Only mode 0 makes a thumbnail: one 160x120 JPEG frame taken one second into
					// the converted MP4, later moved next to the video.
					this.lblStatus.Text = m_ResourceManager.GetString("StartingMakeThumnail");

					FileInfo mFiD = new System.IO.FileInfo(FLVPath);
					progressBar.Maximum = (int)mFiD.Length;
					progressBar.Value = 0;

					process.StartInfo.Arguments = " -y"
									+ " -i \"" + FLVPath + ".mp4\""
									+ " -f image2"
									+ " -s 160x120"
									+ " -ss 00:00:01"
									+ " -vframes 1"
									+ " \"" + FLVPath + ".jpg\"";
					// The same Process object is started again with the new arguments, and
					// readStdOut blocks until the frame has been written.
					process.Start();
					readStdOut();
				}
				catch (Exception)
				{
					this.lblStatus.Text = m_ResourceManager.GetString("ErrorMakeThumnail");
					progressBar.Value = 0;
					setGUI(true);
					return;
				}
			}

			switch (int.Parse(listViewList.Items[0].SubItems[3].Text))
			{
				case 0:
					// Finds the first drive with an MP_ROOT folder. An empty result means none is
					// connected, and the item is dropped.
					string drvname = getSonyMovDirPath();
					if (drvname == "")
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorNotExistsDrive");
						progressBar.Value = 0;
						setGUI(true);
						listViewList.Items[0].Remove();
						if (listViewList.Items.Count >= 1)
						{
							FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
							dcd1.BeginInvoke(null, null);
						}
						return;
					}

					//出力ファイル名決定
					string strPath = makeFileName(drvname + strTitle);
					// makeFileName returns a base path without extension, such as
					// "E:\VIDEO\Clip(2)". The .MP4 and the .JPG share that base, so the thumbnail
					// pairs with its video by name.
					if (strPath == "")
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorDriveFull");
						progressBar.Value = 0;
						setGUI(true);
						return;
					}

					this.lblStatus.Text = m_ResourceManager.GetString("Importing");

					//書き込み
					try
					{
						// The uppercase extensions match the .MP4 name that makeFileName checked
						// for. A Move failure stops the item with the import error status.
						File.Move(FLVPath + ".mp4", strPath + ".MP4");
						File.Move(FLVPath + ".jpg", strPath + ".JPG");
					}
					catch (Exception)
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorImporting");
						progressBar.Value = 0;
						setGUI(true);
						return;
					}

					this.lblStatus.Text = m_ResourceManager.GetString("Done");

					this.Focus();
					break;

				case 1:
					// An existing target is deleted first because File.Move does not overwrite.
					// "NG" from DelFile means the user gave up retrying a locked file, so the item
					// is dropped without moving anything.
					if (System.IO.File.Exists(listViewList.Items[0].SubItems[4].Text))
					{
						if (DelFile(listViewList.Items[0].SubItems[4].Text) == "NG")
						{
							this.lblStatus.Text = m_ResourceManager.GetString("Done");
							progressBar.Value = 0;
							setGUI(true);
							this.listViewList.BeginUpdate();
							this.listViewList.Items[0].Remove();
							this.listViewList.EndUpdate();
							if (listViewList.Items.Count >= 1)
							{
								FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
								dcd1.BeginInvoke(null, null);
							}
							return;
						}
					}

					// SubItems[4] holds the path chosen in the save dialog when the item was
					// queued.
					System.IO.File.Move(FLVPath + ".mpg", listViewList.Items[0].SubItems[4].Text);
					this.lblStatus.Text = m_ResourceManager.GetString("Done");
					break;
				case 2:
					if (System.IO.File.Exists(listViewList.Items[0].SubItems[4].Text))
					{
						if (DelFile(listViewList.Items[0].SubItems[4].Text) == "NG")
						{
							this.lblStatus.Text = m_ResourceManager.GetString("Done");
							progressBar.Value = 0;
							setGUI(true);
							this.listViewList.BeginUpdate();
							this.listViewList.Items[0].Remove();
							this.listViewList.EndUpdate();
							if (listViewList.Items.Count >= 1)
							{
								FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
								dcd1.BeginInvoke(null, null);
							}
							return;
						}
					}

					System.IO.File.Move(FLVPath + ".mp4", listViewList.Items[0].SubItems[4].Text);
					this.lblStatus.Text = m_ResourceManager.GetString("Done");
					break;
				case 3:
					if (System.IO.File.Exists(listViewList.Items[0].SubItems[4].Text))
					{
						if (DelFile(listViewList.Items[0].SubItems[4].Text) == "NG")
						{
							this.lblStatus.Text = m_ResourceManager.GetString("Done");
							progressBar.Value = 0;
							setGUI(true);
							this.listViewList.BeginUpdate();
							this.listViewList.Items[0].Remove();
							this.listViewList.EndUpdate();
							if (listViewList.Items.Count >= 1)
							{
								FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
								dcd1.BeginInvoke(null, null);
							}
							return;
						}
					}

					System.IO.File.Move(FLVPath + ".mov", listViewList.Items[0].SubItems[4].Text);
					this.lblStatus.Text = m_ResourceManager.GetString("Done");
					break;
				case 4:
					if (System.IO.File.Exists(listViewList.Items[0].SubItems[4].Text))
					{
						if (DelFile(listViewList.Items[0].SubItems[4].Text) == "NG")
						{
							this.lblStatus.Text = m_ResourceManager.GetString("Done");
							progressBar.Value = 0;
							setGUI(true);
							this.listViewList.BeginUpdate();
							this.listViewList.Items[0].Remove();
							this.listViewList.EndUpdate();
							if (listViewList.Items.Count >= 1)
							{
								FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
								dcd1.BeginInvoke(null, null);
							}
							return;
						}
					}

					// Mode 4 moves the raw download at FLVPath itself, not a converted copy.
					System.IO.File.Move(FLVPath, listViewList.Items[0].SubItems[4].Text);
					this.lblStatus.Text = m_ResourceManager.GetString("Done");
					break;
				case 5:
					// Same drive lookup as mode 0 but into MUSIC. makeMP3FileName numbers the name
					// against existing .MP3 files.
					string mp3DrvName = getSonyMP3DirPath();
					if (mp3DrvName == "")
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorNotExistsDrive");
						progressBar.Value = 0;
						setGUI(true);
						listViewList.Items[0].Remove();
						if (listViewList.Items.Count >= 1)
						{
							FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
							dcd1.BeginInvoke(null, null);
						}
						return;
					}

					string mp3strPath = makeMP3FileName(mp3DrvName + strTitle);
					if (mp3strPath == "")
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorDriveFull");
						progressBar.Value = 0;
						setGUI(true);
						return;
					}

					this.lblStatus.Text = m_ResourceManager.GetString("Importing");

					//書き込み
					try
					{
						File.Move(FLVPath + ".mp3", mp3strPath + ".MP3");
					}
					catch (Exception)
					{
						this.lblStatus.Text = m_ResourceManager.GetString("ErrorImporting");
						progressBar.Value = 0;
						setGUI(true);
						return;
					}

					this.lblStatus.Text = m_ResourceManager.GetString("Done");

					this.Focus();
					break;
				case 6:
					if (System.IO.File.Exists(listViewList.Items[0].SubItems[4].Text))
					{
						if (DelFile(listViewList.Items[0].SubItems[4].Text) == "NG")
						{
							this.lblStatus.Text = m_ResourceManager.GetString("Done");
							progressBar.Value = 0;
							setGUI(true);
							this.listViewList.BeginUpdate();
							this.listViewList.Items[0].Remove();
							this.listViewList.EndUpdate();
							if (listViewList.Items.Count >= 1)
							{
								FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
								dcd1.BeginInvoke(null, null);
							}
							return;
						}
					}

					System.IO.File.Move(FLVPath + ".mp3", listViewList.Items[0].SubItems[4].Text);
					this.lblStatus.Text = m_ResourceManager.GetString("Done");
					break;

			}

			//処理完了
			progressBar.Value = 0;
			setGUI(true);
			this.listViewList.BeginUpdate();
			this.listViewList.Items[0].Remove();
			this.listViewList.EndUpdate();
			// Only items that reached the end are logged. AddLog appends the row to both the list
			// view and the CSV file.
			AddLog(strTitle, url);
			// The next item is started from here, so a single chain of doConvert calls drains the
			// whole queue.
			if (listViewList.Items.Count >= 1)
			{
				FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
				dcd1.BeginInvoke(null, null);
			}
		}

		/// <summary>
		/// 指定したファイルを削除、上書き確認付き
		/// </summary>
		/// <param name="path">削除するファイル名（フルパス）</param>
		/// <returns></returns>
		private string DelFile(string path)
		{
			// Returns "OK" when the file is gone, and "NG" when deleting failed and the user
			// declined to retry.
			string stTmp = "";
			//'File削除の処理
			try
			{
				stTmp = "OK";
				// File.Delete does not throw for a missing file, so only locked or protected files
				// reach the catch.
				System.IO.File.Delete(path);
			}
			catch (Exception)
			{
				//'もしファイルに書きこめなかったら処理中断

				stTmp = "NG";

				if (System.Windows.Forms.MessageBox.Show(this, "ファイルが使用中のため、保存できません。\nファイルを使用しているプログラムを終了し、再度保存を行いますか？", "ファイルが使用中です",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					// Answering Yes retries through recursion, so each further failure asks again
					// until the delete succeeds or the user answers No.
					stTmp = DelFile(path);
				}
			}

			return stTmp;
		}

		/// <summary>
		/// ログに動画情報を追加する
		/// </summary>
		/// <param name="title">動画のタイトル</param>
		/// <param name="url">動画のURL</param>
		private void AddLog(string title, string url)
		{
			ListViewItem viewItem;
			StreamWriter sw;
			DateTime dt = DateTime.Now;

			// The time column is DateTime.ToString in the current culture. load_log reads it back
			// as plain text.
			viewItem = new ListViewItem(dt.ToString());
			viewItem.SubItems.Add(title);
			viewItem.SubItems.Add(url);

			listViewLog.BeginUpdate();
			listViewLog.Items.Add(viewItem);
			listViewLog.EndUpdate();

			//ログの保存
			sw = new StreamWriter(DocPath + "Mv_Dl_Portable.log", true, System.Text.Encoding.GetEncoding("Shift_JIS"));
			// One CSV line per download: time, title and URL, each passed through MakeCell. The
			// site readers have already replaced commas in titles with '_'.
			sw.WriteLine(MakeCell(viewItem.Text) + "," + MakeCell(title) + "," + MakeCell(url));//sjisで保存
			sw.Close();
		}

		/// <summary>
		///  ログに動画情報を追加する
		/// </summary>
		private void AddLog(string datatime, string title, string url)
		{
			ListViewItem viewItem;

			// Adds a row to the list view only; nothing is written to the log file.
			viewItem = new ListViewItem(datatime);
			viewItem.SubItems.Add(title);
			viewItem.SubItems.Add(url);
			listViewLog.Items.Add(viewItem);
		}

		/// <summary>
		///  ログに保存するテキストを調整する
		/// </summary>
		private string MakeCell(string s)
		{
			// Doubles every quote and wraps the field in quotes only when it contains one. For
			// example, say "hi" is written as "say ""hi""", while fields without quotes are
			// written bare.
			s = s.Replace("\"", "\"\"");
			if (System.Text.RegularExpressions.Regex.IsMatch(s, "\"")) s = "\"" + s + "\"";
			return s;
		}


		/// <summary>
		/// 指定したURLへブラウザから接続する
		/// </summary>
		/// <param name="url">接続するURL</param>
		private void launchURL(string url)
		{
			Process exeUrl = new Process();
			// rundll32 with url.dll,FileProtocolHandler hands the URL to the system's registered
			// handler for it.
			exeUrl.StartInfo.FileName = "rundll32.exe";
			exeUrl.StartInfo.Arguments = "url.dll,FileProtocolHandler " + url;
			exeUrl.StartInfo.UseShellExecute = true;
			exeUrl.Start();
		}

		/// <summary>
		/// リストに追加する
		/// </summary>
		private void AddList(string url, int site, int mode, string filepath)
		{
			// The image index equals the site number, so the queue icon shows which site an item
			// comes from.
			ListViewItem viewItem = new ListViewItem(url, site);
			switch (mode)
			{
				case 0:
				case 5:
					viewItem.SubItems.Add("PSP へ転送");
					break;
				case 1:
				case 2:
				case 3:
				case 4:
				case 6:
					viewItem.SubItems.Add("ファイルに保存");
					break;
				// An unknown mode shows a message and adds nothing to the queue.
				default:
					MessageBox.Show("リストの追加に失敗しました");
					return;
			}

			// This column order is what doConvert and the reorder handlers index: [2] site, [3]
			// mode, [4] save path.
			viewItem.SubItems.Add(site.ToString());
			viewItem.SubItems.Add(mode.ToString());
			viewItem.SubItems.Add(filepath);

			listViewList.BeginUpdate();
			listViewList.Items.Add(viewItem);
			listViewList.EndUpdate();
		}
		#endregion

		private void btnGo_Click(object sender, EventArgs e)
		{
			// Shows the video target menu at the pointer; the menu items do the actual queuing.
			contextMenuStripGet.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
		}

		//ファイルに保存をクリック
		private void ToFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//動画が有効かどうかの様子を見る
			string urltext = this.txtURL.Text;

			//URLに http:// が無ければ 付ける
			if (!urltext.ToLower().StartsWith("http://"))
				urltext = "http://" + urltext;

			this.DLSite = 0;

			if (!Regex.IsMatch(urltext, @"http://(www\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				if (!Regex.IsMatch(urltext, @"http://(jp\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				{
					this.DLSite = 1;

					if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.com/videoplay\?docid=", RegexOptions.Compiled))
						if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.co.jp/videoplay\?docid=", RegexOptions.Compiled))
						{
							this.DLSite = 2;

							if (!Regex.IsMatch(urltext, @"http://www.nicovideo.jp/watch/", RegexOptions.Compiled))
							{
								this.DLSite = -1;
								MessageBox.Show("無効なURLです。");
								return;
							}

							// niconico items need a stored account because getSFLVRequest logs in
							// before fetching anything.
							if (n_id.Length == 0)
							{
								this.DLSite = -1;
								MessageBox.Show("ユーザーIDが設定されていません。\n「ファイル」→「設定」から設定を行ってください。");
								return;
							}
						}
				}

			//ここまできたらOK

			if (this.saveFileDialog1.ShowDialog() == DialogResult.Cancel)
				return;

			// FilterIndex 1 to 3 becomes the conversion mode (mpg, mp4 or mov), and the chosen
			// file name becomes SubItems[4].
			AddList(urltext, this.DLSite, this.saveFileDialog1.FilterIndex, this.saveFileDialog1.FileName);
			// Count is 1 only if the list was empty before this add, so a new doConvert chain
			// starts only when none is running. Otherwise the running chain picks the item up when
			// it finishes.
			if (listViewList.Items.Count == 1)
			{
				FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
				dcd1.BeginInvoke(null, null);
			}
		}

		//PSP へ転送をクリック
		private void ToPSPToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//動画が有効かどうかの様子を見る
			string urltext = this.txtURL.Text;

			//URLに http:// が無ければ 付ける
			if (!urltext.ToLower().StartsWith("http://"))
				urltext = "http://" + urltext;

			// Same URL validation as in ToFileToolStripMenuItem_Click.
			this.DLSite = 0;

			if (!Regex.IsMatch(urltext, @"http://(www\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				if (!Regex.IsMatch(urltext, @"http://(jp\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				{
					this.DLSite = 1;

					if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.com/videoplay\?docid=", RegexOptions.Compiled))
						if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.co.jp/videoplay\?docid=", RegexOptions.Compiled))
						{
							this.DLSite = 2;

							if (!Regex.IsMatch(urltext, @"http://www.nicovideo.jp/watch/", RegexOptions.Compiled))
							{
								this.DLSite = -1;
								MessageBox.Show("無効なURLです。");
								return;
							}

							if (n_id.Length == 0)
							{
								this.DLSite = -1;
								MessageBox.Show("ユーザーIDが設定されていません。\n「ファイル」→「設定」から設定を行ってください。");
								return;
							}
						}
				}

			// Mode 0 with no path: the destination is found on the device drive when the item
			// runs.
			AddList(urltext, this.DLSite, 0, "");
			if (listViewList.Items.Count == 1)
			{
				FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
				dcd1.BeginInvoke(null, null);
			}
		}
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			launchURL("http://www.software-vendor.example");
		}

		//スタートアップ　ファイル処理の始まり
		private void FormMain_Load(object sender, EventArgs e)
		{
			//多重起動のチェック
			mutex = new System.Threading.Mutex(false, "MV_DL_PORTABLE");
			// WaitOne(0) tries to take the named mutex without waiting. false means another
			// instance owns it.
			if (mutex.WaitOne(0, false) == false)
			{
				//		Mutexを取得できなかった場合はすでに起動していると判断し終了
				MessageBox.Show("既に起動しています。");
				// Exit ends the message loop, and return skips the rest of the setup.
				System.Windows.Forms.Application.Exit();
				return;
			}

			//UIカルチャを日本語に設定
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");

			DestinationPath = System.IO.Directory.GetCurrentDirectory();

			//'ドキュメントフォルダ情報
			DocPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			// DocPath ends up as the documents folder plus Movie_DL_portable with a trailing
			// separator, so file names can be appended directly.
			if (!DocPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				DocPath += System.IO.Path.DirectorySeparatorChar;
			DocPath += @"Movie_DL_portable\";

			if (!DestinationPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				DestinationPath += System.IO.Path.DirectorySeparatorChar;

			//ログを作成する場所がなければフォルダ作成
			if (!System.IO.Directory.Exists(DocPath)) System.IO.Directory.CreateDirectory(DocPath);

			//設定情報を読み込み
			StringBuilder sb = new StringBuilder(1024);
			// The StringBuilder is reused for every read, and each call overwrites its contents.
			FormMain.IniFileHandler.GetPrivateProfileString("general", "itunes_pass", DocPath, sb, Convert.ToUInt32(sb.Capacity), DocPath + "settings.ini");

			// A missing key gives "0", the YouTube start page.
			FormMain.IniFileHandler.GetPrivateProfileString("general", "homepage", "0", sb, Convert.ToUInt32(sb.Capacity), DocPath + "settings.ini");
			homepage = sb.ToString();



			//--ニコニコ動画ユーザーIDの取得
			FormMain.IniFileHandler.GetPrivateProfileString("general", "n_id", "", sb, Convert.ToUInt32(sb.Capacity), DocPath + "settings.ini");
			// Only a non-empty value is decrypted. It must be the Base64 text the settings handler
			// wrote with the same fixed key.
			if (sb.ToString().Length != 0)
				n_id = DecryptString(sb.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
			else
				n_id = "";

			//--ニコニコ動画パスワードの取得
			FormMain.IniFileHandler.GetPrivateProfileString("general", "n_pw", "", sb, Convert.ToUInt32(sb.Capacity), DocPath + "settings.ini");
			if (sb.ToString().Length != 0)
				n_pw = DecryptString(sb.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
			else
				n_pw = "";

			//iniファイルがない場合設定画面を表示
			if (System.IO.File.Exists(DocPath + "settings.ini") == false) 設定ToolStripMenuItem_Click(this, e);

			//ログ表示ソートの初期化
			this.listViewItemSorter = new iTube.ListViewItemComparer();
			// One comparison mode per log column, in the order time, title, URL.
			listViewItemSorter.ColumnModes = new ListViewItemComparer.ComparerMode[]
            {ListViewItemComparer.ComparerMode.DoubleFixed,
             ListViewItemComparer.ComparerMode.StringFixed,
             ListViewItemComparer.ComparerMode.StringFixed};
			this.listViewLog.ListViewItemSorter = this.listViewItemSorter;

			//---ログの読み込み
			load_log();


			//---初期のブラウザのページを指定する
			switch (int.Parse(homepage))
			{
				case 0:
					//---YouTube
					this.axWebBrowser1.Navigate("http://www.youtube.com/");
					break;
				case 1:
					//---googlevideo
					this.axWebBrowser1.Navigate("http://video.google.com/");
					break;
				case 2:
					//---ニコニコ動画
					if (n_id.Length != 0)
					{
						// Case 2 with an account logs in through niconicoLogin and returns at
						// once, skipping the DLSite reset at the end.
						niconicoLogin(FormMain.n_id, FormMain.n_pw, "");
						return;
					}
					else
					{
						this.axWebBrowser1.Navigate("http://www.nicovideo.jp/");
					}
					break;
				default:
					//---YouTube
					this.axWebBrowser1.Navigate("http://www.youtube.com/");
					break;
			}
			this.DLSite = 0;
		}

		private void btnMusic_Click(object sender, EventArgs e)
		{
			//取得するためのメニューをマウスの位置に表示
			contextMenuStripGetMusic.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
		}

		private void axWebBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			if (axWebBrowser1.LocationURL == txtURL.Text) return;

			this.txtURL.Text = axWebBrowser1.LocationURL;
		}

		private void BtnPrev_Click(object sender, EventArgs e)
		{
			axWebBrowser1.GoBack();
		}

		private void BtnNavigate_Click(object sender, EventArgs e)
		{
			// Strips the "cant_login" marker so BeforeNavigate2 resumes forcing logins. It then
			// navigates only when the text differs from the current page.
			txtURL.Text = txtURL.Text.Replace("cant_login", "");
			if (txtURL.Text != (axWebBrowser1.LocationURL))
			{
				axWebBrowser1.Navigate(txtURL.Text);
			}
		}

		private void BtnStop_Click(object sender, EventArgs e)
		{
			axWebBrowser1.Stop();
		}

		private void BtnReload_Click(object sender, EventArgs e)
		{
			axWebBrowser1.Refresh();
		}

		private void BtnNext_Click(object sender, EventArgs e)
		{
			axWebBrowser1.GoForward();
		}

		private void BtnHome_Click(object sender, EventArgs e)
		{
			//ホームボタンのコンテキストメニューを表示
			contextMenuStripHome.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
		}

		private void txtURL_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter presses the navigate button, and clearing KeyChar stops the text box from
			// processing the Enter itself.
			if (e.KeyChar == '\r')
			{
				this.BtnNavigate.PerformClick();
				//入力された文字を変更する
				e.KeyChar = '\0';
			}
		}

		private void axWebBrowser1_CommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
		{
			// The browser reports when going back or forward becomes possible. Both buttons start
			// disabled in InitializeComponent and then follow these events.
			switch (e.command)
			{
				case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEFORWARD:
					BtnNext.Enabled = e.enable;
					break;
				case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEBACK:
					BtnPrev.Enabled = e.enable;
					break;
			}
		}

		private void axWebBrowser1_StatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
		{
			this.toolStripStatusLabel2.Text = e.text;

			// A zero progress value means no load is running, so the bar stays hidden.
			if (this.toolStripProgressBar1.Value == 0) this.toolStripProgressBar1.Visible = false;
		}

		private void axWebBrowser1_ProgressChange(object sender, AxSHDocVw.DWebBrowserEvents2_ProgressChangeEvent e)
		{
			this.toolStripProgressBar1.Visible = true;
			// Maximum is set before Value so the new value is checked against the new range.
			this.toolStripProgressBar1.Maximum = e.progressMax;
			this.toolStripProgressBar1.Value = e.progress;

			if (this.toolStripProgressBar1.Value == 0) this.toolStripProgressBar1.Visible = false;
		}

		private void axWebBrowser1_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			this.toolStripProgressBar1.Visible = false;
		}

		private void BtnTabChange_Click(object sender, EventArgs e)
		{
			// The tab headers are shrunk to one pixel in InitializeComponent, so this button is
			// the way to switch between the browser and the queue.
			if (tabControl1.SelectedIndex == 0)
			{
				tabControl1.SelectedIndex = 1;
			}
			else
			{
				tabControl1.SelectedIndex = 0;
			}
		}

		private void listViewLog_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Opens the logged URL from column 2 in the browser and returns to the browser tab.
			if (listViewLog.SelectedItems[0].Index < 0) return;
			axWebBrowser1.Navigate(listViewLog.SelectedItems[0].SubItems[2].Text);
			if (tabControl1.SelectedIndex == 1) { tabControl1.SelectedIndex = 0; }
		}

		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			axWebBrowser1.Navigate("http://www.youtube.com/");
			if (tabControl1.SelectedIndex == 1) { tabControl1.SelectedIndex = 0; }
		}

		private void toolStripMenuItem2_Click(object sender, EventArgs e)
		{
			axWebBrowser1.Navigate("http://video.google.com/");
			if (tabControl1.SelectedIndex == 1) { tabControl1.SelectedIndex = 0; }
		}

		private void load_log()
		{
			// No log file yet means there is nothing to load.
			if (!System.IO.File.Exists(DocPath + "Mv_Dl_Portable.log")) return;

			//Shift_JISで読み込む
			Microsoft.VisualBasic.FileIO.TextFieldParser parser =
					new Microsoft.VisualBasic.FileIO.TextFieldParser(DocPath + "Mv_Dl_Portable.log", System.Text.Encoding.GetEncoding("Shift_JIS"));
			// TextFieldParser undoes MakeCell's quoting, so a title with doubled quotes comes back
			// as it was written. Each line must have at least three fields.
			parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
			parser.SetDelimiters(",");

			this.listViewLog.BeginUpdate();
			while (parser.EndOfData == false)
			{
				string[] strs;
				ListViewItem viewItem;

				strs = parser.ReadFields();
				viewItem = new ListViewItem(strs[0]);//datatime
				viewItem.SubItems.Add(strs[1]);//title
				viewItem.SubItems.Add(strs[2]);//url

				this.listViewLog.Items.Add(viewItem);
			}
			this.listViewLog.EndUpdate();

			parser.Close();
		}

		private void BtnCancel_Click(object sender, EventArgs e)
		{
			// Only clears the flag. The copy loops and readStdOut notice it on their next chunk or
			// line, and doConvert does the cleanup.
			cntned = false;
		}

		private void BtnUpItem_Click(object sender, EventArgs e)
		{
			//変更を加えます
			if (listViewList.SelectedItems.Count == 0) return;
			// Index 1 cannot move up, because index 0 is the item being processed and doConvert
			// expects it to stay at the head.
			if (listViewList.SelectedItems[0].Index <= 1) return;

			//バックアップデータの作成
			int selectedListItem = listViewList.SelectedItems[0].Index;
			int selectedListIndex = listViewList.SelectedItems[0].ImageIndex;
			string selectedListURL = listViewList.SelectedItems[0].Text;
			// SubItems[0] is the item text itself, so this holds the same URL as Text.
			string selectedListURL2 = listViewList.SelectedItems[0].SubItems[0].Text;
			string selectedListMODE = listViewList.SelectedItems[0].SubItems[1].Text;
			string selectedListSITE = listViewList.SelectedItems[0].SubItems[2].Text;
			string selectedListFILENAME = listViewList.SelectedItems[0].SubItems[3].Text;
			string selectedListPATH = listViewList.SelectedItems[0].SubItems[4].Text;

			//データの移動
			this.listViewList.BeginUpdate();
			// The rows are swapped field by field rather than by moving items. SelectedItems[0]
			// keeps pointing at the original row throughout, so Index − 1 stays the neighbour
			// during the swap.
			listViewList.Items[listViewList.SelectedItems[0].Index].ImageIndex = listViewList.Items[listViewList.SelectedItems[0].Index - 1].ImageIndex;
			listViewList.Items[listViewList.SelectedItems[0].Index].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[0].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[0].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[1].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[1].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[2].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[2].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[3].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[3].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[4].Text = listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[4].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].ImageIndex = selectedListIndex;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].Text = selectedListURL;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[0].Text = selectedListURL2;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[1].Text = selectedListMODE;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[2].Text = selectedListSITE;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[3].Text = selectedListFILENAME;
			listViewList.Items[listViewList.SelectedItems[0].Index - 1].SubItems[4].Text = selectedListPATH;
			// With MultiSelect off, selecting the moved row also clears the old selection.
			listViewList.Items[selectedListItem - 1].Selected = true;
			this.listViewList.EndUpdate();
		}

		private void BtnDownItem_Click(object sender, EventArgs e)
		{
			//変更を加えます
			if (listViewList.SelectedItems.Count == 0) return;
			// The head item cannot move, and the last item has nothing below it.
			if (listViewList.SelectedItems[0].Index == 0) return;
			if (listViewList.SelectedItems[0].Index >= listViewList.Items.Count - 1) return;

			//バックアップデータの作成
			int selectedListItem = listViewList.SelectedItems[0].Index;
			int selectedListIndex = listViewList.SelectedItems[0].ImageIndex;
			string selectedListURL = listViewList.SelectedItems[0].Text;
			string selectedListURL2 = listViewList.SelectedItems[0].SubItems[0].Text;
			string selectedListMODE = listViewList.SelectedItems[0].SubItems[1].Text;
			string selectedListSITE = listViewList.SelectedItems[0].SubItems[2].Text;
			string selectedListFILENAME = listViewList.SelectedItems[0].SubItems[3].Text;
			string selectedListPATH = listViewList.SelectedItems[0].SubItems[4].Text;

			//データの移動
			this.listViewList.BeginUpdate();
			listViewList.Items[listViewList.SelectedItems[0].Index].ImageIndex = listViewList.Items[listViewList.SelectedItems[0].Index + 1].ImageIndex;
			listViewList.Items[listViewList.SelectedItems[0].Index].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[0].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[0].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[1].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[1].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[2].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[2].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[3].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[3].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index].SubItems[4].Text = listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[4].Text;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].ImageIndex = selectedListIndex;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].Text = selectedListURL;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[0].Text = selectedListURL2;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[1].Text = selectedListMODE;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[2].Text = selectedListSITE;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[3].Text = selectedListFILENAME;
			listViewList.Items[listViewList.SelectedItems[0].Index + 1].SubItems[4].Text = selectedListPATH;
			listViewList.Items[selectedListItem + 1].Selected = true;
			this.listViewList.EndUpdate();
		}

		private void BtnDelItem_Click(object sender, EventArgs e)
		{
			if (listViewList.SelectedItems.Count == 0) return;
			// The head item is in progress and cannot be deleted here.
			if (listViewList.SelectedItems[0].Index == 0) return;

			int i = listViewList.SelectedItems[0].Index;

			//選択されているアイテムを削除し、次のアイテムを選択する
			this.listViewList.BeginUpdate();
			listViewList.Items[i].Remove();
			// Keeps a row selected. For example, deleting the last of items 0–2 leaves Count 2 and
			// clamps i from 2 to 1. i is at least 1 before removal, so the clamp never goes below
			// 0.
			if (i > listViewList.Items.Count - 1) i = listViewList.Items.Count - 1;
			listViewList.Items[i].Selected = true;
			this.listViewList.EndUpdate();
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabControl1.SelectedIndex == 0)
			{
				BtnTabChange.Text = "リストを表示";
			}
			else
			{
				BtnTabChange.Text = "ブラウザを表示";
			}
		}

		private void listViewList_MouseClick(object sender, MouseEventArgs e)
		{
			// The right-click menu follows the button guards: no menu for the head item, Up
			// disabled at index 1, Down disabled on the last row.
			if (e.Button == MouseButtons.Right)
			{
				if (listViewList.SelectedItems.Count == 0) return;
				if (listViewList.SelectedItems[0].Index == 0) return;

				if (listViewList.SelectedItems[0].Index <= 1)
				{
					this.UpItemToolStripMenuItem.Enabled = false;
				}
				else
				{
					this.UpItemToolStripMenuItem.Enabled = true;
				}
				if (listViewList.SelectedItems[0].Index >= listViewList.Items.Count - 1)
				{
					this.DownItemToolStripMenuItem.Enabled = false;
				}
				else
				{
					this.DownItemToolStripMenuItem.Enabled = true;
				}
				contextMenuStripEditList.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
			}
		}

		private void listViewList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (this.listViewList.SelectedItems[0].Index < 0) return;
			// Opens the queued URL in the browser and switches to the browser tab.
			this.axWebBrowser1.Navigate(listViewList.SelectedItems[0].Text);
			if (tabControl1.SelectedIndex == 1) { tabControl1.SelectedIndex = 0; }
		}
		/// <summary>
		/// Created in FormMain_Load. listViewLog_ColumnClick changes its Column before each
		/// re-sort.
		/// </summary>
		private ListViewItemComparer listViewItemSorter;

		private void listViewLog_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			listViewItemSorter.Column = e.Column;
			this.listViewLog.BeginUpdate();
			listViewLog.Sort();

			//ソートした列の色を変える
			for (int i = 0; i < listViewLog.Items.Count; i++)
			{
				// UseItemStyleForSubItems must be false for per-subitem BackColor to show. The
				// sorted column gets a light blue tint and the other columns white.
				listViewLog.Items[i].UseItemStyleForSubItems = false;
				for (int j = 0; j < listViewLog.Items[i].SubItems.Count; j++)
				{
					if (j == e.Column)
					{
						listViewLog.Items[i].SubItems[j].BackColor = Color.FromArgb(242, 248, 255);
					}
					else
					{
						listViewLog.Items[i].SubItems[j].BackColor = Color.FromArgb(255, 255, 255);
					}
				}
			}
			this.listViewLog.EndUpdate();
		}

		#region 設定画面

		public FormConfig formConfig;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem ファイルFToolStripMenuItem;
		private Panel panel7;
		private ToolStripMenuItem 設定ToolStripMenuItem;
		private ToolStripMenuItem ニコニコ動画のTOPToolStripMenuItem;
		private SaveFileDialog saveFileDialog2;
		private Button btnMusic;
		private Button BtnCancel;
		private Button BtnTabChange;
		private WebBrowser webBrowser2;
		private Panel panel4;
		private Button btnGo;
		private ProgressBar progressBar;
		private ToolStripMenuItem 終了XToolStripMenuItem;
		private ContextMenuStrip contextMenuStripGetMusic;
		private ToolStripMenuItem toolStripMenuItemMp3toPSP;
		private ToolStripMenuItem toolStripMenuItemMp3toFile;
		private delegate void checkUpdateDelegate();
		/// <summary>
		/// Used to queue doConvert with BeginInvoke and to re-enter it on the UI thread with
		/// Invoke.
		/// </summary>
		private delegate void doConvertDelegate();
		private delegate void readStdOutDelegate();
		/// <summary>
		/// 設定画面を表示し、設定を保存する
		/// </summary>
		private void 設定ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// After OK, the current static n_id, n_pw and homepage are written to settings.ini,
			// with empty values stored as empty strings. Cancel leaves the file untouched.
			this.formConfig = new FormConfig();
			if (this.formConfig.ShowDialog() == DialogResult.OK)
			{
				//---ニコニコ動画のユーザーIDとパスワードを保存
				if (FormMain.n_id.Length != 0)
					FormMain.IniFileHandler.WritePrivateProfileString("general", "n_id", FormMain.EncryptString(FormMain.n_id, "ENCRYPTION_KEY_PLACEHOLDER"),
						DocPath + "settings.ini");
				else
					FormMain.IniFileHandler.WritePrivateProfileString("general", "n_id", "",
						DocPath + "settings.ini");
				if (FormMain.n_pw.Length != 0)
					FormMain.IniFileHandler.WritePrivateProfileString("general", "n_pw", FormMain.EncryptString(FormMain.n_pw, "ENCRYPTION_KEY_PLACEHOLDER"),
						DocPath + "settings.ini");
				else
					FormMain.IniFileHandler.WritePrivateProfileString("general", "n_pw", "",
						DocPath + "settings.ini");

				//---スタートページを保存
				IniFileHandler.WritePrivateProfileString("general", "homepage", homepage,
						DocPath + "settings.ini");
			}
		}

		#endregion

		private void ニコニコ動画のTOPToolStripMenuItem_Click(object sender, EventArgs e)
		{
			axWebBrowser1.Navigate("http://www.nicovideo.jp/");
			if (tabControl1.SelectedIndex == 1) { tabControl1.SelectedIndex = 0; }
		}

		private void 終了XToolStripMenuItem_Click(object sender, EventArgs e)
		{
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// When a niconico account is stored, cancels navigations to niconico pages and replays
		/// them through niconicoLogin with next_url set to the target, so the browser arrives
		/// logged in. Addresses containing secure, google, search/ or blog, and the special cases
		/// below, pass through untouched.
		/// </summary>
		private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			//変数eについているuRLプロパティでURLを、cancelプロパティでキャンセルするかどうかを調べる
			if (e.uRL.ToString().IndexOf("javascript") >= 0)
			{
				// Script pseudo-URLs are never intercepted.
				return;
			}

			mydShowMessage("1");
			// IndexOf > 0 requires the host text after position 0, which holds for any address
			// that starts with a scheme.
			if (e.uRL.ToString().IndexOf("www.nicovideo.jp") > 0 && n_id.Length != 0)
			{
				mydShowMessage("2");
				if (e.uRL.ToString().IndexOf("secure") == -1)
				{
					mydShowMessage("3");
					if (e.uRL.ToString().IndexOf("google") == -1)
					{
						mydShowMessage("4");
						///検索時の処理
						if (e.uRL.ToString().IndexOf("search/") == -1)
						{
							mydShowMessage("5");
							// A tag/ address skips the checks below and goes to the else branch,
							// which forces a login back to the same address.
							if (e.uRL.ToString().IndexOf("tag/") == -1)
							{
								mydShowMessage("6");
								if (e.uRL.ToString().IndexOf("blog") == -1)
								{
									if (e.uRL.ToString().IndexOf("/thumb/") != -1)
									{//URLに thumb があるとき（サムネイル拡大）
										return;
									}
									if (e.uRL.ToString().IndexOf("twitter.com") != -1)
									{
										return;
									}
									// While the address box shows "cant_login", interception is
									// off; BtnNavigate_Click strips the marker again.
									if (txtURL.Text.IndexOf("cant_login") > 0)
									{
										//ログインのループを避けるため
										return;
									}

									//トップページの場合
									if (e.uRL.ToString() == "http://www.nicovideo.jp/")
									{
										e.cancel = true;
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=http://www.nicovideo.jp/?");
										return;
									}

									// 検索
									if (e.uRL.ToString().IndexOf("search?ref=top") != -1)
									{
										// A search from the top page is rewritten to the search/
										// form, which this handler lets through. For example,
										// ...search?ref=top&s=cats becomes ...search/cats.
										e.cancel = true;
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString().Replace("search?ref=top&s=", "search/")));
										return;
									}

									// リロード
									if (e.uRL.ToString().IndexOf("?mypage_history") != -1)
									{
										// The mypage suffixes are stripped so the login lands on
										// the plain page.
										e.cancel = true;
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString().Replace("?mypage_history", "")));
										return;
									}
									// リロード
									if (e.uRL.ToString().IndexOf("?mypage_newarrival") != -1)
									{
										e.cancel = true;
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString().Replace("?mypage_newarrival", "")));
										return;
									}
									// リロード
									if (e.uRL.ToString().IndexOf("?mypage_nicorepo") != -1)
									{
										e.cancel = true;
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString().Replace("?mypage_nicorepo", "")));
										return;
									}
									// リロード、リンク切れ対応
									if (e.uRL.ToString().IndexOf("?top_flog") != -1)
									{
										e.cancel = true;
										// Also removes the external prefix, so next_url points
										// straight at the niconico address.
										string strtmp = e.uRL.ToString().Replace("?top_flog", "");
										strtmp = strtmp.Replace("http://www.flog.jp/w.php/", "");
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(strtmp));
										return;
									}
									// ロゴから戻る
									if (e.uRL.ToString().IndexOf("/cc/logo/top") != -1)
									{
										e.cancel = true;
										// No next_url is added, so the login goes to its default
										// landing page.
										niconicoLogin(FormMain.n_id, FormMain.n_pw, "");
										return;
									}

									//広告リンクは除外
									if (e.uRL.ToString().IndexOf("http://rd.nicovideo.jp") != -1)
									{
										// Addresses containing rd.nicovideo.jp pass through
										// without a login.
										return;
									}

									//上記以外のページは強制ログインさせる
									e.cancel = true;
									// Any other niconico address is cancelled and replayed through
									// the login.
									niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString()));
									return;
								}
							}
							else
							{
								//タグ
								e.cancel = true;
								niconicoLogin(FormMain.n_id, FormMain.n_pw, "&next_url=" + System.Web.HttpUtility.UrlEncode(e.uRL.ToString()));
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// 動画の保存先フォルダを取得する
        /// </summary>
        private string getSonyMovDirPath()
		{
			// Scans drives in GetLogicalDrives order and takes the first whose root has MP_ROOT.
			// The returned folder is VIDEO at that drive's root, created if missing, such as
			// "E:\VIDEO\".
			string strMPROOT = "MP_ROOT\\";

			string[] strLgcDrv = System.IO.Directory.GetLogicalDrives();

			//PSPの自動判定
			for (int j = 0; j < strLgcDrv.Length; j++)
			{
				if (System.IO.Directory.Exists(strLgcDrv[j] + strMPROOT))
				{
					strMPROOT = "VIDEO\\";
					if (!System.IO.Directory.Exists(strLgcDrv[j] + strMPROOT)) System.IO.Directory.CreateDirectory(strLgcDrv[j] + strMPROOT);
					return strLgcDrv[j] + strMPROOT;
				}
			}

			return "";
		}

		private string getSonyMP3DirPath()
		{
			// Same scan as getSonyMovDirPath, but returns the MUSIC folder at the drive root.
			string strMPROOT = "MP_ROOT\\";

			string[] strLgcDrv = System.IO.Directory.GetLogicalDrives();

			//PSPの自動判定
			for (int j = 0; j < strLgcDrv.Length; j++)
			{
				if (System.IO.Directory.Exists(strLgcDrv[j] + strMPROOT))
				{
					strMPROOT = "MUSIC\\";
					if (!System.IO.Directory.Exists(strLgcDrv[j] + strMPROOT)) System.IO.Directory.CreateDirectory(strLgcDrv[j] + strMPROOT);
					return strLgcDrv[j] + strMPROOT;
				}
			}

			return "";
		}

		private string makeFileName(string fname)
		{
			bool flag = false;

			// Returns the base name without extension: fname itself if fname.MP4 is free,
			// otherwise the first fname(n) whose .MP4 is free. With Clip.MP4 and Clip(1).MP4
			// present, n = 2 gives "Clip(2)". If 65534 numbered names are all taken, it returns
			// "", which doConvert reports as a full drive.
			for (int n = 1; n < 65535; n++)
			{
				if (System.IO.File.Exists(fname + ".MP4") == false)
				{
					flag = true;
					break;
				}
                else if (System.IO.File.Exists(fname + "(" + n.ToString() + ").MP4") == false)
                {
                    fname = fname + "(" + n.ToString() + ")";
					flag = true;
					break;
				}
			}

			if (flag == false) { return ""; }

			return fname;
		}

		private string makeMP3FileName(string fname)
		{
			// Same numbering as makeFileName, checked against .MP3 files.
			bool flag = false;

			for (int n = 1; n < 65535; n++)
			{
				if (System.IO.File.Exists(fname + ".MP3") == false)
				{
					flag = true;
					break;
				}
				else
				{
					if (System.IO.File.Exists(fname + "(" + n.ToString() + ").MP3") == false)
					{
						fname = fname + "(" + n.ToString() + ")";
						flag = true;
						break;
					}
				}
			}

			if (flag == false) { return ""; }

			return fname;
		}

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
			// Silent stops the browser from showing dialogs, such as script errors, while the form
			// closes.
			this.axWebBrowser1.Silent = true;
        }

		/// <summary>
		/// ニコニコ動画へログインする関数
		/// </summary>
		/// <param name="mail">ニコニコ動画のユーザID</param>
		/// <param name="password">ニコニコ動画のパスワード</param>
		private void niconicoLogin(string mail, string password, string etcword)
		{
			//ニコニコ動画へログインする
			string data = "site=niconico";
			// Builds the same form body that getSFLVRequest posts. etcword is appended verbatim
			// and so must start with '&', for example "&next_url=" plus an encoded address.
			data += "&mail=" + System.Web.HttpUtility.UrlEncode(mail);
			data += "&password=" + System.Web.HttpUtility.UrlEncode(password);

			if (!etcword.Equals(""))
			{
				data += etcword;
			}

			// Passing a byte array as post data makes Navigate2 send a POST with this
			// Content-Type. The same empty object fills both the flags and the target frame
			// arguments.
			object Headers = "Content-Type: application/x-www-form-urlencoded\r\n";
			object url_data;
			object targetFrameName = "";
			object uri = "https://secure.nicovideo.jp/secure/login.php";

			url_data = System.Text.Encoding.UTF8.GetBytes(data);
			// The session then lives in the browser's own cookie store, separate from the
			// CookieContainer used by getSFLVRequest.
			axWebBrowser1.Navigate2(ref uri, ref targetFrameName, ref targetFrameName, ref url_data, ref Headers);

		}

		private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			// Runs after every completed navigation and keeps the address box on the browser's
			// current top-level URL.
			txtURL.Text = axWebBrowser1.LocationURL;
		}

		private void toolStripMenuItemMp3toPSP_Click(object sender, EventArgs e)
		{
			//動画が有効かどうかの様子を見る
			string urltext = this.txtURL.Text;

			//URLに http:// が無ければ 付ける
			if (!urltext.ToLower().StartsWith("http://"))
				urltext = "http://" + urltext;

			// Same URL validation as the other queue handlers. Mode 5 with no path sends the MP3
			// to the device's MUSIC folder.
			this.DLSite = 0;

			if (!Regex.IsMatch(urltext, @"http://(www\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				if (!Regex.IsMatch(urltext, @"http://(jp\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				{
					this.DLSite = 1;

					if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.com/videoplay\?docid=", RegexOptions.Compiled))
						if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.co.jp/videoplay\?docid=", RegexOptions.Compiled))
						{
							this.DLSite = 2;

							if (!Regex.IsMatch(urltext, @"http://www.nicovideo.jp/watch/", RegexOptions.Compiled))
							{
								this.DLSite = -1;
								MessageBox.Show("無効なURLです。");
								return;
							}

							if (n_id.Length == 0)
							{
								this.DLSite = -1;
								MessageBox.Show("ユーザーIDが設定されていません。\n「ファイル」→「設定」から設定を行ってください。");
								return;
							}
						}
				}

			//ここまできたらOK

			AddList(urltext, this.DLSite, 5, "");
			if (listViewList.Items.Count == 1)
			{
				FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
				dcd1.BeginInvoke(null, null);
			}
		}

		private void toolStripMenuItemMp3toFile_Click(object sender, EventArgs e)
		{
			//動画が有効かどうかの様子を見る
			string urltext = this.txtURL.Text;

			//URLに http:// が無ければ 付ける
			if (!urltext.ToLower().StartsWith("http://"))
				urltext = "http://" + urltext;

			// Mode 6 uses saveFileDialog2, which offers only .mp3, and stores the chosen path for
			// the final move.
			this.DLSite = 0;

			if (!Regex.IsMatch(urltext, @"http://(www\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				if (!Regex.IsMatch(urltext, @"http://(jp\.){0,1}youtube.com/watch\?v=", RegexOptions.Compiled))
				{
					this.DLSite = 1;

					if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.com/videoplay\?docid=", RegexOptions.Compiled))
						if (!Regex.IsMatch(urltext, @"http://(video\.){0,1}google.co.jp/videoplay\?docid=", RegexOptions.Compiled))
						{
							this.DLSite = 2;

							if (!Regex.IsMatch(urltext, @"http://www.nicovideo.jp/watch/", RegexOptions.Compiled))
							{
								this.DLSite = -1;
								MessageBox.Show("無効なURLです。");
								return;
							}

							if (n_id.Length == 0)
							{
								this.DLSite = -1;
								MessageBox.Show("ユーザーIDが設定されていません。\n「ファイル」→「設定」から設定を行ってください。");
								return;
							}
						}
				}

			//ここまできたらOK

			if (this.saveFileDialog2.ShowDialog() == DialogResult.Cancel)
				return;

			AddList(urltext, this.DLSite, 6, this.saveFileDialog2.FileName);
			if (listViewList.Items.Count == 1)
			{
				FormMain.doConvertDelegate dcd1 = new FormMain.doConvertDelegate(doConvert);
				dcd1.BeginInvoke(null, null);
			}
		}

		/// <summary>
		/// iniファイルを読み書きするAPI
		/// </summary>
		private class IniFileHandler
		{
			/// <summary>
			/// With no CharSet given, these imports marshal strings as ANSI, so settings.ini is
			/// read and written in the system code page. GetPrivateProfileString fills the buffer
			/// up to nSize characters, or with lpDefault when the key is missing.
			/// </summary>
			[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileString")]
			public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

			/// <summary>
			/// Byte-buffer variant, bound explicitly to the ANSI entry point.
			/// </summary>
			[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringA")]
			public static extern uint GetPrivateProfileStringByByteArray(string lpAppName, string lpKeyName, string lpDefault, byte[] lpReturnedString, uint nSize, string lpFileName);

			[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileInt")]
			public static extern uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

			/// <summary>
			/// Writes one key per call; the settings handler calls it once for each stored value.
			/// </summary>
			[DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileString")]
			public static extern uint WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

			public IniFileHandler()
			{
			}
		}
	}
}
