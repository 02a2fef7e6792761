/*
 * Shows a range of the robot's analog inputs as a read-only grid column. Once Col, the bounds and
 * Node are set, StartDataRefresh sizes a buffer for the range and subscribes to changes of the
 * whole $ANIN array. On each change, every element in the range is scaled by factor, formatted,
 * stored, and then KLMDataChanged is raised with the whole buffer. GetValue serves grid rows from
 * that buffer, and StopDataRefresh removes the subscription.
 */
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRLDom;
using System;
using System.Xml;

namespace BelneVel.KRCListMonitor
{
	public class AnalogIn : IKLMColumnData
	{
		int col;

		public int Col
		{
			set
			{
				col = value;
			}
		}

		int lowerBound;

		public int LowerBound
		{
			get
			{
				return lowerBound;
			}
			set
			{
				lowerBound = value;
			}
		}

		int upperBound;

		public int UpperBound
		{
			get
			{
				return upperBound;
			}
			set
			{
				upperBound = value;
			}
		}

		IRobot robot;

		IKRCModel krcModel;

		#region IKLMColumnData Members

		public bool IsEditable
		{
			get
			{
				return false;
			}
		}

		public bool IsEditableInAutomaticMode
		{
			get
			{
				return false;
			}
		}

		public IRobot Robot
		{
			set
			{
				this.robot = value;
			}
		}

		public IKRCModel KrcModel
		{
			set
			{
				this.krcModel = value;
			}
		}

		public XmlNode Node
		{
			set
			{
				ReadXml(value);
			}
		}

		public event KLMDataChangedEventHandler KLMDataChanged;

		#pragma warning disable 67 // never used

		public event EventHandler KLMEditableChanged;

		#pragma warning restore 67 // never used

		#endregion

		bool dataRefreshStarted;

		VariableInfo infoAnIn;
		string format;
		int factor;

		public AnalogIn()
		{
			this.dataRefreshStarted = false;
			this.factor = 10;
			this.format = "0.000";
		}

		/// <summary>
		/// Attributes that are left out keep the constructor defaults; factor must be a whole
		/// number, since int.Parse throws on anything else.
		/// </summary>
		void ReadXml(XmlNode node)
		{
			if (node.Attributes["format"] != null)
			{
				this.format = node.Attributes["format"].Value;
			}
			if (node.Attributes["factor"] != null)
			{
				this.factor = int.Parse(node.Attributes["factor"].Value);
			}
		}

		object[] values;

		#region IKLMColumnData Members

		public object GetValue(int gridRow)
		{
			if (values == null)
			{
				return "";
			}
			// Grid rows count from 1, so row 1 maps to values[0], which holds $ANIN[lowerBound];
			// before the first refresh every row shows an empty string.
			return values[gridRow - 1];
		}

		public bool SetValue(int gridRow, object val)
		{
			return false;
		}

		public void StartDataRefresh()
		{
			if (values == null)
			{
				// Sized from the bounds at the first call only, so later changes to the bounds do
				// not resize it.
				values = new object[upperBound - lowerBound + 1];
			}
			if (dataRefreshStarted == false)
			{
				this.infoAnIn = RobotImpl.Instance.KRLVariables["$ANIN[]"];
				this.infoAnIn.Changed += new EventHandler(OnChanged);
				this.dataRefreshStarted = true;
			}
		}

		public void StopDataRefresh()
		{
			if (dataRefreshStarted && (this.infoAnIn != null))
			{
				infoAnIn.Changed -= new EventHandler(OnChanged);
				this.infoAnIn = null;
				this.dataRefreshStarted = false;
			}
		}
		#endregion

		void OnChanged(object sender, EventArgs ea)
		{
			VariableInfo sendinfo = (VariableInfo)sender;
			System.Collections.ArrayList adsarr = (System.Collections.ArrayList)sendinfo.ADSValue.Value;

			for (int i = this.lowerBound; i <= this.upperBound; i++)
			{
				// KRL index i sits at list position i-1; with factor 10 and format "0.000", a raw
				// 0.25 is shown as "2.500".
				RealValue real = (RealValue)adsarr[i-1];
				values[i - this.lowerBound] = ((double)real.Value * factor).ToString(format);
			}

			KLMDataChangedEventArgs args = new KLMDataChangedEventArgs(this.col, values);

			if (this.KLMDataChanged != null)
			{
				this.KLMDataChanged(this, args);
			}
		}
	}
}
