/*
 * Sorts ListView rows by the text of one sub-item column, picked by Column, using that column's
 * mode from ColumnModes; both setters must be called before sorting. In DoubleFixed columns both
 * texts are converted to numbers, and dates become tick counts. If either text does not convert,
 * the comparison falls back to culture-aware string order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace iTube
{
	/// <summary>
	/// ListViewの項目の並び替えに使用するクラス
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		/// <summary>
		/// 比較する方法
		/// </summary>
		public enum ComparerMode
		{
			/// <summary>
			/// 数値（日時）として比較する。並び順は昇順のまま変えない
			/// </summary>
			DoubleFixed,
			/// <summary>
			/// 文字列として比較する。並び順は昇順のまま変えない
			/// </summary>
			StringFixed
		};

		private int _column;
		private ComparerMode[] _columnModes;

		/// <summary>
		/// 並び替えるListView列の番号
		/// </summary>
		public int Column
		{
			set
			{
				_column = value;
			}
		}

		/// <summary>
		/// 列ごとの並び替えの方法
		/// </summary>
		public ComparerMode[] ColumnModes
		{
			set
			{
				_columnModes = value;
			}
		}

		/// <summary>
		/// xがyより小さいときはマイナスの数、大きいときはプラスの数、
		/// 同じときは0を返す
		/// </summary>
		public int Compare(object x, object y)
		{
			//ListViewItemの取得
			string strx = ((ListViewItem)x).SubItems[_column].Text;
			string stry = ((ListViewItem)y).SubItems[_column].Text;

			// _columnModes needs an entry at index _column, and every item needs that many
			// sub-items, or the indexing throws.
			if (_columnModes[_column] == ComparerMode.DoubleFixed)
			{
				double dx, dy;
				// Example: "10" and "9" compare as 10 > 9 here, whereas string order would put
				// "10" first.
				if (ToDouble(strx, out dx) && ToDouble(stry, out dy))
					return dx.CompareTo(dy);
			}
			return string.Compare(strx, stry);
		}

		/// <summary>
		/// 数値、または日時を数値に変換する
		/// </summary>
		private static bool ToDouble(string s, out double d)
		{
			// A plain number is tried first, so text that parses as both a number and a date is
			// read as a number.
			if (double.TryParse(s, out d)) return true;

			DateTime dt;
			if (!DateTime.TryParse(s, out dt)) return false;
			d = dt.Ticks;
			return true;
		}
	}
}
