/*
 * Stores the values that two graph cursors, A and B, read off each data row, and formats them for
 * display. CursorInitialize must run first: it allocates a rows-by-2 table with cursor A in column
 * 0 and B in column 1, and sets each row's format to f4. The row at timeIndex holds each cursor's
 * time. Setters notify the given IFireDataChanged under ids prefixed with cursor_.
 */
using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
	/// <summary>
	/// グラフのカーソルデータを保持するクラス
	/// </summary>
    public class GraphCursorData
	{
		// カーソルデータ
		public const string DataId = "cursor";
        private IFireDataChanged dataSetForFire;
		private double[,] cursorValues;
		private string[] cursorFormats;
		private bool cursorValidA;			// カーソルA値有効
		private bool cursorValidB;			// カーソルB値有効
		private int timeIndex;			// 時間データのインデックス

        public GraphCursorData(IFireDataChanged dataSetForFire, int timeIndex)
		{
            this.dataSetForFire = dataSetForFire;
			cursorValidA = false;
			cursorValidB = false;
			this.timeIndex = timeIndex;
		}

        /// <summary>
        /// Prefixes each id, so CursorValidA's setter raises cursor_ValidA.
        /// </summary>
        private void myFireDataChanged(string id)
        {
            dataSetForFire.FireDataChanged("cursor_" + id);
        }

        private void myFireDataChanged(string id, int ix1)
        {
            dataSetForFire.FireDataChanged("cursor_" + id, ix1);
        }

		// カーソルデータの初期化
		public void CursorInitialize(int rowsCount)
		{
			// Re-initializing discards earlier values and clears both valid flags.
			cursorValues = new double[rowsCount,2];
			cursorValidA = false;
			cursorValidB = false;
			cursorFormats = new string[rowsCount];
			for (int i = 0; i < rowsCount; i++)
			{
				cursorFormats[i] = "f4";
			}
		}

		public int TimeIndex
		{
			get	{ return timeIndex; }
		}

		public bool CursorValidA
		{
			get { return cursorValidA; }

			set
			{
				cursorValidA = value;
                myFireDataChanged("ValidA");
			}
		}

		public bool CursorValidB
		{
			get { return cursorValidB; }

			set
			{
				cursorValidB = value;
                myFireDataChanged("ValidB");
			}
		}

		public string[] CursorFormats
		{
			get { return cursorFormats; }

			set
			{
				cursorFormats = value;
			}
		}
		
		/// <summary>
		/// Copies only the current rows and two columns, so values must be at least that large; any
		/// extra entries are ignored.
		/// </summary>
		public void CursorSetAllValues(double[,] values)
		{
			for (int i = 0; i < cursorValues.GetLength(0); i++)
			{
				for (int j = 0; j < cursorValues.GetLength(1); j++)
				{
					cursorValues[i,j] = values[i,j];
				}
			}
            myFireDataChanged("AllValues");
		}

		/// <summary>
		/// Returns a new copy, so the caller's changes do not reach the stored table.
		/// </summary>
		public void CursorGetAllValues(out double[,] values)
		{
			int nr = cursorValues.GetLength(0);
			int nc = cursorValues.GetLength(1);
			values = new double[nr,nc];
			for (int i = 0; i < nr; i++)
			{
				for (int j = 0; j < nc; j++)
				{
					values[i,j] = cursorValues[i,j];
				}
			}
		}

		public void SyncValues()
		{
            myFireDataChanged("AllValues");
		}

		public void CursorSetValues(int ix, double[] values)
		{
			for (int i = 0; i < cursorValues.GetLength(0); i++)
			{
				cursorValues[i,ix] = values[i];
			}
            myFireDataChanged("SetValues", ix);
		}

		/// <summary>
		/// Writes the time row only and raises no notification; listeners learn of it only through
		/// a later one such as SyncValues.
		/// </summary>
		public void CursorSetTime(int sel, double time)
		{
			cursorValues[timeIndex,sel] = time;
		}

		public double CursorGetValue(int ix1, int ix2)
		{
			return (cursorValues[ix1,ix2]);
		}

		// カーソルA値
		public List<string> CursorA()
		{
			List<string> strList = new List<string>();
			
			if (cursorValidA)
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					strList.Add(cursorValues[i,0].ToString(cursorFormats[i]));
				}
			}
			else
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					strList.Add("");
				}
			}

			return (strList);
		}

		// カーソルB値
		public List<string> CursorB()
		{
			List<string> strList = new List<string>();

			if (cursorValidB)
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					strList.Add(cursorValues[i,1].ToString(cursorFormats[i]));
				}
			}
			else
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
                    strList.Add("");
				}
			}

			return (strList);
		}

		//カーソル差分値
		public List<string> CursorDifference()
		{
			List<string> strList = new List<string>();

			if ( cursorValidA && cursorValidB)
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					// Each value is first rounded through its display format and parsed back, so
					// the result matches what is shown: A 1.23456 and B 2.00004 with f4 show
					// 1.2346 and 2.0000 and give 0.7654, not 0.7655.
					strList.Add((double.Parse(cursorValues[i,1].ToString(cursorFormats[i])) - double.Parse(cursorValues[i,0].ToString(cursorFormats[i]))).ToString(cursorFormats[i]));
				}
			}
			else if (cursorValidA)
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					// With only A valid, B counts as zero, giving -A; with only B valid, the
					// result is B itself.
					strList.Add((-cursorValues[i,0]).ToString(cursorFormats[i]));
				}
			}
			else if (cursorValidB)
			{
				for (int i = 0; i < cursorValues.GetLength(0); i++)
				{
					strList.Add(cursorValues[i,1].ToString(cursorFormats[i]));
				}
			}
			else
			{
				for(int i = 0; i < cursorValues.GetLength(0); i++)
				{
					strList.Add("");
				}
			}

			return (strList);
		}
    }
}
