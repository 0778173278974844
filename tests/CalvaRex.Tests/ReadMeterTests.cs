/*
 * Tests the Read meter tab against the gateway. It covers one-off reads for each meter type,
 * automatic reads driven by the readTime timer, a connection lost during automatic reading, and a
 * meter number with no meter. It checks the log lines and which controls are enabled or disabled
 * while reading runs.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class ReadMeterTests
	{
		[Fact]
		public void Read_once_logs_the_counter_or_the_item_in_its_unit()
		{
			using (Window window = new Window())
			{
				ComboBox meterVersion = window.Get<ComboBox>("meterVersion");
				// The first read uses the meter type the form starts with and logs meter 1's
				// counter.
				window.Click("ReadMeter1");
				meterVersion.SelectedIndex = 1;
				window.Get<ComboBox>("itemMF1T").SelectedIndex = 3;
				window.Click("ReadMeter1");
				meterVersion.SelectedIndex = 2;
				window.Get<ComboBox>("itemMF4T").SelectedIndex = 23;
				window.Click("ReadMeter1");
				meterVersion.SelectedIndex = 3;
				window.Get<NumericUpDown>("meterNumber1").Value = 2;
				// Meter 2 stores its counter in reverse byte order, and type 3 must still log the
				// same 1234.56 kWh as meter 1.
				window.Click("ReadMeter1");
				Assert.Equal(new[] { "Meter 1: 1234.56 kWh", "Meter 1: Frequency 50 Hz", "Meter 1: Power factor total 0.95", "Meter 2: 1234.56 kWh" }, window.Log("logbox1"));
			}
		}

		[Fact]
		public void Read_automatically_reads_at_start_and_each_tick_until_stop()
		{
			using (Window window = new Window())
			{
				window.Get<CheckBox>("autoRead1").Checked = true;
				window.Click("ReadMeter1");
				// A single entry right after the click shows that automatic reading does one read
				// at start.
				Assert.Single(window.Log("logbox1"));
				Assert.True(window.Get<System.Windows.Forms.Timer>("readTime").Enabled);
				Assert.False(window.Get<TabPage>("changeAddress").Enabled);
				Assert.False(window.Get<ComboBox>("modbusSelector").Enabled);
				// Events are pumped for up to five seconds so that the timer can tick and add the
				// second line.
				for (DateTime end = DateTime.Now.AddSeconds(5); window.Log("logbox1").Length < 2 && DateTime.Now < end; Thread.Sleep(50))
					Application.DoEvents();
				Assert.Equal(new[] { "Meter 1: 1234.56 kWh", "Meter 1: 1234.56 kWh" }, window.Log("logbox1"));
				window.Click("ReadMeter1");
				Assert.False(window.Get<System.Windows.Forms.Timer>("readTime").Enabled);
				// Stopping also drops the TCP connection and enables the address tab and the bus
				// selector again.
				Assert.False(window.Get<TcpClient>("modbusTCP").Connected);
				Assert.Equal("Start reading", window.Get<Button>("ReadMeter1").Text);
				Assert.True(window.Get<TabPage>("changeAddress").Enabled);
				Assert.True(window.Get<ComboBox>("modbusSelector").Enabled);
			}
		}

		[Fact]
		public void A_connection_lost_while_reading_automatically_logs_no_answer_until_stop()
		{
			using (Window window = new Window())
			{
				window.Get<CheckBox>("autoRead1").Checked = true;
				window.Get<ComboBox>("autoReadTime1").SelectedIndex = 8;
				window.Click("ReadMeter1");
				// Shutting the socket down makes the next writes fail while the form still holds
				// the client.
				window.Get<TcpClient>("modbusTCP").Client.Shutdown(SocketShutdown.Both);
				for (int tick = 0; tick < 2; tick++)
					typeof(Form1).GetMethod("readTime_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.Form, new object[] { null, EventArgs.Empty });
				Assert.Equal(new[] { "Meter 1: 1234.56 kWh", "Meter 1 did not answer", "Meter 1 did not answer" }, window.Log("logbox1"));
				// Each failed read logs "did not answer", and stopping must still work after the
				// connection is lost.
				Assert.Contains("Out - Connection lost on write", window.Log("debugBox"));
				window.Click("ReadMeter1");
				Assert.Equal("Start reading", window.Get<Button>("ReadMeter1").Text);
			}
		}

		[Fact]
		public void A_meter_number_with_no_meter_logs_no_answer()
		{
			using (Window window = new Window())
			{
				window.Get<NumericUpDown>("meterNumber1").Value = 9;
				window.Click("ReadMeter1");
				// The gateway answers an exception at once for an address with no meter, and the
				// form logs it as no answer.
				Assert.Equal(new[] { "Meter 9 did not answer" }, window.Log("logbox1"));
			}
		}
	}
}
