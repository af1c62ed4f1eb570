/*
 * Tests the history tab. The comparer behind the log list is checked on its own first. A test then
 * loads a comma-separated log through App.Reset, sorts it by clicking column headers, and
 * double-clicks one entry to open it. Both tests share the Dates table, whose entries sort
 * differently as text than as times.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using iTube;
using Xunit;

namespace VideoDownloader.Tests
{
	/// <summary>
	/// 履歴: ログの読み込み、列の並び替え、ダブルクリック
	/// </summary>
	[Collection("app")]
	public class HistoryTests
	{
		/// <summary>
		/// Kept as strings made by DateTime.ToString, so each value matches what the log and the
		/// list cells hold. Their chronological order is index 2, 0, 1, 3.
		/// </summary>
		private static readonly string[] Dates =
		{
			new DateTime(2026, 12, 31, 10, 0, 0).ToString(), new DateTime(2027, 1, 1, 9, 0, 0).ToString(),
			new DateTime(2026, 12, 31, 9, 30, 0).ToString(), new DateTime(2027, 1, 1, 10, 15, 0).ToString()
		};

		private static ListViewItem Item(params string[] cells)
		{
			return new ListViewItem(cells);
		}

		[Fact]
		public void Comparer_DatesAndNumbersByValue_TextAsText()
		{
			ListViewItemComparer comparer = new ListViewItemComparer();
			// Column 0 is compared as a number or date value, and column 1 is compared as plain
			// text.
			comparer.ColumnModes = new[] { ListViewItemComparer.ComparerMode.DoubleFixed, ListViewItemComparer.ComparerMode.StringFixed };

			// 日時は時刻の順 (9 時と 10 時、年をまたぐ日付)
			Assert.True(comparer.Compare(Item(Dates[2], "b"), Item(Dates[0], "a")) < 0);
			Assert.True(comparer.Compare(Item(Dates[0], "b"), Item(Dates[1], "a")) < 0);
			Assert.True(comparer.Compare(Item(Dates[1], "b"), Item(Dates[3], "a")) < 0);
			// As values, 9 comes before 10. As text, "9" would sort after "10".
			Assert.True(comparer.Compare(Item("9", "b"), Item("10", "a")) < 0);
			Assert.Equal(0, comparer.Compare(Item(Dates[1], "b"), Item(Dates[1], "a")));

			// 文字列の列は文字列として比べ、同じ列を何度比べても向きは変わらない
			comparer.Column = 1;
			// On the text column, "10" comes before "9". A numeric comparison of these cells would
			// give a positive result.
			Assert.True(comparer.Compare(Item("9", "10"), Item("10", "9")) < 0);
			// Setting the same column again stands in for a second click on the same header.
			comparer.Column = 1;
			Assert.True(comparer.Compare(Item("9", "10"), Item("10", "9")) < 0);
		}

		[Fact]
		public void History_LoadsTheLogSortsByTheClickedColumnAndOpensAnEntry()
		{
			// The second title is quoted and contains both a comma and doubled quotes. Parsing
			// must turn it into: Music, "Dance".
			App.Reset(log: string.Join("\r\n", Dates[0] + ",ねこの動画,http://www.youtube.com/watch?v=yt-cat01",
				Dates[1] + ",\"Music, \"\"Dance\"\"\",http://www.nicovideo.jp/watch/sm10",
				Dates[2] + ",Google Video のテスト動画,http://video.google.com/videoplay?docid=1001",
				Dates[3] + ",Train ride,http://www.nicovideo.jp/watch/sm9") + "\r\n");
			using (App app = new App())
			{
				app.Click("BtnTabChange");
				ListView log = app.Get<ListView>("listViewLog");
				Func<int, string[]> column = c => app.Do(() => log.Items.Cast<ListViewItem>().Select(item => item.SubItems[c].Text).ToArray());
				// Both clicks must give ascending order, so a repeated click on the same header
				// does not reverse the sort.
				for (int i = 0; i < 2; i++)
				{
					app.Call("listViewLog_ColumnClick", log, new ColumnClickEventArgs(1));
					Assert.Equal(new[] { "Google Video のテスト動画", "Music, \"Dance\"", "Train ride", "ねこの動画" }, column(1));
				}
				// The sorted column's cells are tinted, and the other column stays white.
				Assert.Equal(Color.FromArgb(242, 248, 255), app.Do(() => log.Items[0].SubItems[1].BackColor));
				Assert.Equal(Color.FromArgb(255, 255, 255), app.Do(() => log.Items[0].SubItems[0].BackColor));
				app.Call("listViewLog_ColumnClick", log, new ColumnClickEventArgs(0));
				Assert.Equal(new[] { Dates[2], Dates[0], Dates[1], Dates[3] }, column(0));

				// After the date sort, index 2 holds the Dates[1] entry. Its URL is the one the
				// double-click must open.
				app.Do(() => log.Items[2].Selected = true);
				app.Call("listViewLog_MouseDoubleClick", log, null);
				app.Wait(() => app.Url == "http://www.nicovideo.jp/watch/sm10", "double-click opens the URL");
			}
		}
	}
}
