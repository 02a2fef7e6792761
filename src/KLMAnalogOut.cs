/*
 * Shows a range of the robot's analog outputs as a grid column that reports itself editable,
 * though not in automatic mode. Reading works as in the input column: StartDataRefresh sizes the
 * buffer and subscribes to the $ANOUT array, and each change fills the buffer with scaled,
 * formatted values and raises KLMDataChanged. SetValue goes the other way: it checks the entered
 * number against minVal and maxVal, divides it by factor, writes one element through the Robot
 * object and logs the change. Failures are reported as operator messages through the KrcModel
 * object.
 */
using System;
using System.Xml;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Exceptions;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRLDom;

namespace BelneVel.KRCListMonitor
{
	public class AnalogOut : IKLMColumnData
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
				return true;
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

		VariableInfo infoAnOut;
		string format;
		int factor;
		int minVal;
		int maxVal;

		public AnalogOut()
		{
			this.dataRefreshStarted = false;
			this.factor = 10;
			this.format = "0.000";
			this.minVal = -10;
			this.maxVal = 10;
		}

		/// <summary>
		/// Attributes that are left out keep the constructor defaults; all four are parsed as
		/// integers, so int.Parse throws on fractional or malformed text.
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
			if (node.Attributes["minVal"] != null)
			{
				this.minVal = int.Parse(node.Attributes["minVal"].Value);
			}
			if (node.Attributes["maxVal"] != null)
			{
				this.maxVal = int.Parse(node.Attributes["maxVal"].Value);
			}
		}

		void AddMessage(string key, params string[] parameter)
		{
			MessageData message = krcModel.Messages.CreateMessage(MessageData.MessageTypes.Note, "KLM", 200, "KRCListMonitor", key, parameter);
			krcModel.Messages.Add(message);
		}

		void AddLog(string key, params string[] parameter)
		{
			LogData logData = krcModel.LogBook.CreateLog(LogData.LogClasses.Note, LogData.LogTypes.Application, "KLM", 201u, "KRCListMonitor", key, parameter);
			krcModel.LogBook.Add(logData);
		}

		object[] values;

		#region IKLMColumnData Members

		public object GetValue(int gridRow)
		{
			if (values == null)
			{
				return "";
			}
			return values[gridRow - 1];
		}

		public bool SetValue(int gridRow, object val)
		{
			double real;
			try
			{
				real = double.Parse(val.ToString());
			}
			catch
			{
				this.AddMessage("WrongFormatReal");
				return false;
			}
			// The inclusive bounds apply to the scaled value the user sees, before it is divided
			// by factor.
			if (real < this.minVal || real > this.maxVal)
			{
				this.AddMessage("OutOfBoundary", this.minVal.ToString(), this.maxVal.ToString());
				return false;
			}
			try
			{
				// Grid row 1 maps to $ANOUT[lowerBound]; with lowerBound 3, row 2 writes
				// $ANOUT[4], and an entry of 5 with factor 10 stores a raw 0.5.
				string name = "$ANOUT[" + (gridRow + this.lowerBound - 1) + "]";
				robot.KRLVariables[name].RawValue = real / factor;
				//KLM changed - Log
				this.AddLog("LogValueChanged", name, real.ToString());
			}
			catch (KRCException krexc)
			{
				// Controller errors carry their own message data, which is shown as it is; any
				// other failure returns false without a message.
				krcModel.Messages.Add(krexc.MessageData);
				return false;
			}
			catch
			{
				return  false;
			}
			return true;
		}

		public void StartDataRefresh()
		{
			if (values == null)
			{
				// Sized once from the bounds at the first call, and before the subscription,
				// because OnChanged writes into it.
				values = new object[upperBound - lowerBound + 1];
			}
			if (dataRefreshStarted == false)
			{
				this.infoAnOut = RobotImpl.Instance.KRLVariables["$ANOUT[]"];
				this.infoAnOut.Changed += new EventHandler(OnChanged);
				this.dataRefreshStarted = true;
			}
		}

		public void StopDataRefresh()
		{
			if (dataRefreshStarted && (this.infoAnOut != null))
			{
				// A new delegate for the same method and instance compares equal to the one added
				// in StartDataRefresh, so this removes that handler.
				infoAnOut.Changed -= new EventHandler(OnChanged);
				this.infoAnOut = null;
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
				// List position i-1 holds KRL index i; each raw value is multiplied by factor,
				// which reverses the division in SetValue.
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
