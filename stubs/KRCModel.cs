// Stand-in for the robot controller's HMI model (BelneVel.KRCModel, BelneVel.KRLDom) and the robot, which are not here: the analog channels live in memory.
using BelneVel.KRCModel.Exceptions;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot.RemoteObjects;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRLDom;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelneVel.KRLDom
{
	public class ADSValue
	{
		object value;

		public ADSValue(object value)
		{
			this.value = value;
		}

		public object Value
		{
			get
			{
				return value;
			}
		}
	}

	public class RealValue : ADSValue
	{
		public RealValue(double value) : base(value)
		{
		}
	}
}

namespace BelneVel.KRCModel.Messages
{
	public class MessageData
	{
		public enum MessageTypes
		{
			Note
		}

		string key;
		string[] parameter;

		public MessageData(string key, string[] parameter)
		{
			this.key = key;
			this.parameter = parameter;
		}

		public string Key
		{
			get
			{
				return key;
			}
		}

		public string[] Parameter
		{
			get
			{
				return parameter;
			}
		}
	}

	public class MessageList : List<MessageData>
	{
		public MessageData CreateMessage(MessageData.MessageTypes type, string module, int number, string source, string key, params string[] parameter)
		{
			return new MessageData(key, parameter);
		}
	}
}

namespace BelneVel.KRCModel.LogBook
{
	public class LogData : MessageData
	{
		public enum LogClasses
		{
			Note
		}

		public enum LogTypes
		{
			Application
		}

		public LogData(string key, string[] parameter) : base(key, parameter)
		{
		}
	}

	public class LogList : List<LogData>
	{
		public LogData CreateLog(LogData.LogClasses logClass, LogData.LogTypes type, string module, uint number, string source, string key, params string[] parameter)
		{
			return new LogData(key, parameter);
		}
	}
}

namespace BelneVel.KRCModel.Exceptions
{
	public class KRCException : Exception
	{
		MessageData messageData;

		public KRCException(MessageData messageData)
		{
			this.messageData = messageData;
		}

		public MessageData MessageData
		{
			get
			{
				return messageData;
			}
		}
	}
}

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{
		MessageList Messages { get; }

		LogList LogBook { get; }
	}

	public class KRCModelImpl : IKRCModel
	{
		MessageList messages = new MessageList();
		LogList logBook = new LogList();

		public MessageList Messages
		{
			get
			{
				return messages;
			}
		}

		public LogList LogBook
		{
			get
			{
				return logBook;
			}
		}
	}
}

namespace BelneVel.KRCModel.Robot.Variables
{
	public class VariableInfo
	{
		ADSValue adsValue;
		VariableInfo array;
		int index;

		public VariableInfo(ADSValue adsValue)
		{
			this.adsValue = adsValue;
		}

		public VariableInfo(VariableInfo array, int index)
		{
			this.array = array;
			this.index = index;
		}

		public ADSValue ADSValue
		{
			get
			{
				return adsValue;
			}
		}

		public object RawValue
		{
			set
			{
				((ArrayList)array.adsValue.Value)[index - 1] = new RealValue((double)value);
				if (array.Changed != null)
				{
					array.Changed(array, EventArgs.Empty);
				}
			}
		}

		public event EventHandler Changed;
	}
}

namespace BelneVel.KRCModel.Robot.RemoteObjects
{
	public class VariableList
	{
		Dictionary<string, VariableInfo> arrays = new Dictionary<string, VariableInfo>();

		public VariableList(params string[] names)
		{
			foreach (string name in names)
			{
				ArrayList channels = new ArrayList();
				for (int i = 0; i < 32; i++)
				{
					channels.Add(new RealValue(0.0));
				}
				arrays[name] = new VariableInfo(new ADSValue(channels));
			}
		}

		public VariableInfo this[string name]
		{
			get
			{
				int open = name.IndexOf('[');
				VariableInfo array = arrays[name.Substring(0, open) + "[]"];
				if (name.EndsWith("[]"))
				{
					return array;
				}
				int index = int.Parse(name.Substring(open + 1, name.Length - open - 2));
				if (index < 1 || index > ((ArrayList)array.ADSValue.Value).Count)
				{
					throw new KRCException(new MessageData("ArrayIndexInvalid", new string[] { name }));
				}
				return new VariableInfo(array, index);
			}
		}
	}
}

namespace BelneVel.KRCModel.Robot
{
	public interface IRobot
	{
		VariableList KRLVariables { get; }
	}

	public class RobotImpl : IRobot
	{
		static RobotImpl instance = new RobotImpl();
		VariableList krlVariables = new VariableList("$ANIN[]", "$ANOUT[]");

		public static RobotImpl Instance
		{
			get
			{
				return instance;
			}
		}

		public VariableList KRLVariables
		{
			get
			{
				return krlVariables;
			}
		}
	}
}
