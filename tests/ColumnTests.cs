/*
 * Exercises the AnalogIn and AnalogOut columns against the in-memory robot, with a fresh
 * KRCModelImpl for each test. Load wires a column to rows 3 to 4 from an XML snippet and keeps the
 * latest change event in changed. Channel reads a stored channel value directly, bypassing the
 * column. The robot is a shared singleton, so channel values outlive a test, while messages and
 * log entries start empty each time.
 */
using BelneVel.KRCListMonitor;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRLDom;
using System.Collections;
using System.Xml;
using Xunit;

public class ColumnTests
{
	KRCModelImpl krcModel = new KRCModelImpl();
	KLMDataChangedEventArgs changed;

	void Load(IKLMColumnData column, string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		column.LowerBound = 3;
		column.UpperBound = 4;
		column.Robot = RobotImpl.Instance;
		column.KrcModel = this.krcModel;
		column.Node = document.DocumentElement;
		column.KLMDataChanged += delegate(object sender, KLMDataChangedEventArgs e) { this.changed = e; };
		column.StartDataRefresh();
	}

	double Channel(string name, int index)
	{
		return (double)((ADSValue)((ArrayList)RobotImpl.Instance.KRLVariables[name].ADSValue.Value)[index - 1]).Value;
	}

	[Fact]
	public void AnalogInShowsInputsInVoltsUntilStopped()
	{
		AnalogIn analogIn = new AnalogIn();
		this.Load(analogIn, "<AnalogIn />");
		RobotImpl.Instance.KRLVariables["$ANIN[4]"].RawValue = 0.25;
		// Bounds 3 to 4 put channel 4 in grid row 2 and at index 1 of Values, and the stored 0.25
		// is shown as 2.500.
		Assert.Equal("2.500", this.changed.Values[1]);
		Assert.Equal("2.500", analogIn.GetValue(2));
		analogIn.StopDataRefresh();
		this.changed = null;
		RobotImpl.Instance.KRLVariables["$ANIN[4]"].RawValue = 0.5;
		// After StopDataRefresh, a further write must raise no event.
		Assert.Null(this.changed);
	}

	[Fact]
	public void AnalogOutEditIsWrittenShownAndLogged()
	{
		AnalogOut analogOut = new AnalogOut();
		this.Load(analogOut, "<AnalogOut />");
		Assert.True(analogOut.SetValue(2, "-7.5"));
		analogOut.StopDataRefresh();
		Assert.Equal(-0.75, this.Channel("$ANOUT[]", 4));
		Assert.Equal("-7.500", analogOut.GetValue(2));
		Assert.Equal("LogValueChanged", this.krcModel.LogBook[0].Key);
		Assert.Equal(new string[] { "$ANOUT[4]", "-7.5" }, this.krcModel.LogBook[0].Parameter);
	}

	[Fact]
	public void AnalogOutRefusesBadEdits()
	{
		AnalogOut analogOut = new AnalogOut();
		this.Load(analogOut, "<AnalogOut />");
		Assert.False(analogOut.SetValue(1, "abc"));
		Assert.False(analogOut.SetValue(1, "10.5"));
		// Row 40 maps to channel 3 + 40 - 1 = 42, which the error message names.
		Assert.False(analogOut.SetValue(40, "1"));
		analogOut.StopDataRefresh();
		Assert.Equal("WrongFormatReal", this.krcModel.Messages[0].Key);
		Assert.Equal(new string[] { "-10", "10" }, this.krcModel.Messages[1].Parameter);
		Assert.Equal(new string[] { "$ANOUT[42]" }, this.krcModel.Messages[2].Parameter);
		Assert.Empty(this.krcModel.LogBook);
	}

	[Fact]
	public void AnalogOutReadsItsSettingsFromTheNode()
	{
		AnalogOut analogOut = new AnalogOut();
		this.Load(analogOut, "<AnalogOut format=\"0.0\" factor=\"100\" maxVal=\"50\" />");
		Assert.True(analogOut.SetValue(1, "20"));
		// With maxVal 50, the upper limit moves from the default 10 to 50, and factor 100 stores
		// the entered 20 as 0.2.
		Assert.False(analogOut.SetValue(1, "51"));
		analogOut.StopDataRefresh();
		Assert.Equal(0.2, this.Channel("$ANOUT[]", 3));
		Assert.Equal("20.0", analogOut.GetValue(1));
		Assert.Equal(new string[] { "-10", "50" }, this.krcModel.Messages[0].Parameter);
	}
}
