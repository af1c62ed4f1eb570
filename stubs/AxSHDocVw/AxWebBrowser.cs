// スタブ: Internet Explorer の ActiveX コントロール (AxSHDocVw.AxWebBrowser) の代わりとなる簡易ブラウザです。
// Mono では ActiveX が動かないため、ページを HTTP で実際に読み込み、履歴を持ち、フォームが扱うイベントを発生させます。
// 描画はせず、ページのアドレスとタイトル、本文のテキストをそのまま表示します。
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;
		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable) { this.command = command; this.enable = enable; }
	}

	/// <summary>
	/// In this stub the event carries only uRL and cancel; the SHDocVw interop class also carries
	/// pDisp, flags, target frame name, post data and headers.
	/// </summary>
	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;
		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL) { this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_ProgressChangeEvent
	{
		public int progress;
		public int progressMax;
		public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) { this.progress = progress; this.progressMax = progressMax; }
	}

	public class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;
		public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
	}

	/// <summary>
	/// This event class and the DocumentComplete one carry no fields here, unlike the interop
	/// classes, whose events pass pDisp and the URL.
	/// </summary>
	public class DWebBrowserEvents2_NavigateComplete2Event
	{
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}

	public class AxWebBrowser : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
	{
		private System.Windows.Forms.TextBox view = new System.Windows.Forms.TextBox();
		private CookieContainer cookies = new CookieContainer();
		private List<string> history = new List<string>();
		private int current = -1;
		private HttpWebRequest request;		// 読み込み中の要求
		private string location = "";

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			this.view.Multiline = true;
			this.view.ReadOnly = true;
			this.view.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.view.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.view);
		}

		public string LocationURL { get { return this.location; } }
		/// <summary>
		/// Silent and OcxState are only stored and change nothing in this stub; in the ActiveX
		/// control, Silent suppresses dialog boxes.
		/// </summary>
		public bool Silent { get; set; }
		public System.Windows.Forms.AxHost.State OcxState { get; set; }
		public void BeginInit() { }
		public void EndInit() { }

		public void Navigate(string URL)
		{
			object url = URL, none = null;
			this.Navigate2(ref url, ref none, ref none, ref none, ref none);
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			if (URL.ToString().IndexOf("://") < 0) URL = "http://" + URL;
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(URL);
			if (this.BeforeNavigate2 != null) this.BeforeNavigate2(this, e);
			if (e.cancel) return;
			this.Load(URL.ToString(), PostData as byte[], Headers as string, -1);
		}

		public void GoBack()
		{
			if (this.current > 0) this.Load(this.history[this.current - 1], null, null, this.current - 1);
		}

		public void GoForward()
		{
			if (this.current < this.history.Count - 1) this.Load(this.history[this.current + 1], null, null, this.current + 1);
		}

		public new void Refresh()
		{
			if (this.current >= 0) this.Load(this.history[this.current], null, null, this.current);
		}

		public void Stop()
		{
			HttpWebRequest req = this.request;
			this.request = null;
			if (req == null) return;
			req.Abort();
			this.Raise(this.ProgressChange, new DWebBrowserEvents2_ProgressChangeEvent(0, 100));
			this.Raise(this.StatusTextChange, new DWebBrowserEvents2_StatusTextChangeEvent("中止しました"));
		}

		/// <summary>
		/// ページを別スレッドで読み込む。index が -1 なら履歴に加え、それ以外は履歴のその位置へ移る
		/// </summary>
		private void Load(string url, byte[] postData, string headers, int index)
		{
			this.Stop();
			IntPtr handle = this.Handle;	// イベントを UI スレッドへ戻すためにハンドルを作っておく
			HttpWebRequest req;
			try
			{
				req = (HttpWebRequest)WebRequest.Create(url);
			}
			catch (Exception ex)
			{
				this.Complete(url, "", ex.Message, index);
				return;
			}
			req.CookieContainer = this.cookies;
			// Every request sends this fixed user agent and shares the instance's cookie
			// container, rather than Internet Explorer's own.
			req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
			foreach (string line in (headers ?? "").Split('\r', '\n'))
			{
				int colon = line.IndexOf(':');
				if (colon <= 0) continue;
				string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
				if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = value;
				else req.Headers[name] = value;
			}
			if (postData != null) req.Method = "POST";
			this.request = req;
			this.Raise(this.StatusTextChange, new DWebBrowserEvents2_StatusTextChangeEvent(url));
			ThreadPool.QueueUserWorkItem(delegate { this.Fetch(req, postData, index); });
		}

		private void Fetch(HttpWebRequest req, byte[] postData, int index)
		{
			string finalUrl = req.RequestUri.AbsoluteUri, page = "", error = null;
			try
			{
				if (postData != null)
				{
					req.ContentLength = postData.Length;
					using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				HttpWebResponse res;
				try
				{
					res = (HttpWebResponse)req.GetResponse();
				}
				catch (WebException ex)
				{
					res = ex.Response as HttpWebResponse;
					if (res == null) throw;
					error = (int)res.StatusCode + " " + res.StatusDescription;
				}
				finalUrl = res.ResponseUri.AbsoluteUri;
				MemoryStream body = new MemoryStream();
				using (Stream s = res.GetResponseStream())
				{
					byte[] buff = new byte[8192];
					int len, total = (int)Math.Max(res.ContentLength, 0);
					while ((len = s.Read(buff, 0, buff.Length)) > 0)
					{
						body.Write(buff, 0, len);
						if (total >= body.Length) this.Post(this.ProgressChange, new DWebBrowserEvents2_ProgressChangeEvent((int)body.Length, total));
					}
				}
				Encoding enc = Encoding.UTF8;
				// The text encoding comes only from the HTTP charset, with UTF-8 as the default; a
				// meta charset in the page is ignored, unlike Internet Explorer.
				try { if (!string.IsNullOrEmpty(res.CharacterSet)) enc = Encoding.GetEncoding(res.CharacterSet); } catch (ArgumentException) { }
				page = enc.GetString(body.ToArray());
				res.Close();
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			if (req != this.request) return;	// 中止された、または次の読み込みが始まった
			this.BeginInvoke((MethodInvoker)delegate { if (req == this.request) this.Complete(finalUrl, page, error, index); });
		}

		/// <summary>
		/// 読み込みの完了を UI スレッドで処理する
		/// </summary>
		private void Complete(string finalUrl, string page, string error, int index)
		{
			this.request = null;
			this.location = finalUrl;
			if (index < 0)
			{
				this.history.RemoveRange(this.current + 1, this.history.Count - this.current - 1);
				this.history.Add(finalUrl);
				this.current = this.history.Count - 1;
			}
			else
			{
				this.history[index] = finalUrl;
				this.current = index;
			}
			Match title = Regex.Match(page, @"<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			string text = Regex.Replace(page, @"<(script|style|title)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			text = Regex.Replace(text, @"<a [^>]*href=""([^""]*)""[^>]*>", "[$1] ", RegexOptions.IgnoreCase);
			text = Regex.Replace(Regex.Replace(text, @"<[^>]*>", " "), @"[ \t]*(\r?\n[ \t]*)+", "\r\n");
			this.view.Text = finalUrl + "\r\n" + WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) + "\r\n\r\n"
				+ (error != null ? error + "\r\n" : "") + WebUtility.HtmlDecode(text.Trim());
			this.Raise(this.NavigateComplete2, new DWebBrowserEvents2_NavigateComplete2Event());
			this.Raise(this.ProgressChange, new DWebBrowserEvents2_ProgressChangeEvent(0, 100));
			this.Raise(this.StatusTextChange, new DWebBrowserEvents2_StatusTextChangeEvent(error ?? "完了"));
			this.Raise(this.CommandStateChange, new DWebBrowserEvents2_CommandStateChangeEvent(
				(int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEBACK, this.current > 0));
			this.Raise(this.CommandStateChange, new DWebBrowserEvents2_CommandStateChangeEvent(
				(int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEFORWARD, this.current < this.history.Count - 1));
			this.Raise(this.DocumentComplete, new DWebBrowserEvents2_DocumentCompleteEvent());
		}

		private void Raise(Delegate handler, object e)
		{
			if (handler != null) handler.DynamicInvoke(this, e);
		}

		private void Post(Delegate handler, object e)
		{
			if (handler != null) this.BeginInvoke((MethodInvoker)delegate { this.Raise(handler, e); });
		}
	}
}

namespace SHDocVw
{
	public enum CommandStateChangeConstants
	{
		CSC_NAVIGATEFORWARD = 1,
		CSC_NAVIGATEBACK = 2,
	}
}
