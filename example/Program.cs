// Does the list monitor's part: loads the two columns with their elements of the XML file, sets the analog inputs from the arguments and edits AnalogOut rows from standard input.
using BelneVel.KRCModel;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot;
using System;
using System.Xml;

namespace BelneVel.KRCListMonitor
{
	class Program
	{
		static void Main(string[] args)
		{
			XmlDocument document = new XmlDocument();
			document.Load(args[0]);
			KRCModelImpl krcModel = new KRCModelImpl();
			AnalogOut analogOut = new AnalogOut();
			// The AnalogOut column is also kept in its own variable because the input loop below
			// edits only that column; column 0 shows inputs and column 1 shows outputs.
			IKLMColumnData[] columns = new IKLMColumnData[] { new AnalogIn(), analogOut };
			for (int col = 0; col < columns.Length; col++)
			{
				columns[col].Col = col;
				columns[col].LowerBound = 1;
				columns[col].UpperBound = 4;
				columns[col].Robot = RobotImpl.Instance;
				columns[col].KrcModel = krcModel;
				// Each column takes the child of the root element named after its class, so the
				// file needs AnalogIn and AnalogOut elements; a missing child gives null.
				columns[col].Node = document.DocumentElement[columns[col].GetType().Name];
				// The handler is attached before refresh starts, so every change event raised
				// after start reaches OnDataChanged.
				columns[col].KLMDataChanged += new KLMDataChangedEventHandler(OnDataChanged);
				columns[col].StartDataRefresh();
			}
			for (int i = 1; i < args.Length; i++)
			{
				// Argument i sets input channel i scaled down by ten, so an argument of 25 stores
				// 2.5.
				RobotImpl.Instance.KRLVariables["$ANIN[" + i + "]"].RawValue = double.Parse(args[i]) / 10;
			}
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] edit = line.Split(' ');
				// Counting the messages before the edit lets GetRange print only the ones this
				// edit added.
				int count = krcModel.Messages.Count;
				analogOut.SetValue(int.Parse(edit[0]), edit[1]);
				foreach (MessageData message in krcModel.Messages.GetRange(count, krcModel.Messages.Count - count))
				{
					Console.WriteLine("message: " + message.Key + " " + string.Join(" ", message.Parameter));
				}
			}
			foreach (LogData log in krcModel.LogBook)
			{
				Console.WriteLine("log: " + log.Key + " " + string.Join(" ", log.Parameter));
			}
			foreach (IKLMColumnData column in columns)
			{
				column.StopDataRefresh();
			}
		}

		static void OnDataChanged(object sender, KLMDataChangedEventArgs e)
		{
			Console.WriteLine("column " + e.Col + ": " + string.Join(" ", e.Values));
		}
	}
}
