/*
 * Defines what the list monitor needs from one column of channel values. The host sets the column
 * index, row bounds, robot, model and XML node, then calls StartDataRefresh. From then on,
 * KLMDataChanged carries that column index and the column's row values until StopDataRefresh is
 * called.
 */
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using System;
using System.Xml;

namespace BelneVel.KRCListMonitor
{
	public interface IKLMColumnData
	{
		int Col { set; }

		int LowerBound { get; set; }

		int UpperBound { get; set; }

		bool IsEditable { get; }

		bool IsEditableInAutomaticMode { get; }

		IRobot Robot { set; }

		IKRCModel KrcModel { set; }

		XmlNode Node { set; }

		event KLMDataChangedEventHandler KLMDataChanged;

		event EventHandler KLMEditableChanged;

		object GetValue(int gridRow);

		bool SetValue(int gridRow, object val);

		void StartDataRefresh();

		void StopDataRefresh();
	}

	public delegate void KLMDataChangedEventHandler(object sender, KLMDataChangedEventArgs e);

	public class KLMDataChangedEventArgs : EventArgs
	{
		int col;
		object[] values;

		public KLMDataChangedEventArgs(int col, object[] values)
		{
			this.col = col;
			this.values = values;
		}

		public int Col
		{
			get
			{
				return col;
			}
		}

		public object[] Values
		{
			get
			{
				return values;
			}
		}
	}
}
