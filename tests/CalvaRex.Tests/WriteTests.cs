/*
 * Tests the address and baudrate changing tabs. Each write is checked through the log and through
 * its effect: reading the moved meter, stepping of the autoincrement field, and the program's own
 * serial settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class WriteTests
	{
		[Fact]
		public void Change_address_moves_the_meter_and_autoincrement_steps_on()
		{
			using (Window window = new Window())
			{
				NumericUpDown changeMeterNumber2 = window.Get<NumericUpDown>("changeMeterNumber2");
				changeMeterNumber2.Value = 7;
				window.Get<CheckBox>("autoIncr2").Checked = true;
				window.Click("ChangeAddress2");
				// With autoincrement on, a successful change steps the field on, from 7 to 8.
				Assert.Equal(8, changeMeterNumber2.Value);
				window.Get<NumericUpDown>("meterNumber1").Value = 7;
				// Reading at address 7 proves that the write to the address register moved meter
				// 1.
				window.Click("ReadMeter1");
				Assert.Equal(new[] { "Meter 7: 1234.56 kWh" }, window.Log("logbox1"));
				window.Get<NumericUpDown>("meterNumber2").Value = 7;
				changeMeterNumber2.Value = 255;
				window.Click("ChangeAddress2");
				// At 255 the field does not step on, even with autoincrement still on.
				Assert.Equal(255, changeMeterNumber2.Value);
				Assert.Equal(new[] { "Meter 1 changed to address 7", "Meter 7 changed to address 255" }, window.Log("logbox2"));
			}
		}

		[Fact]
		public void Change_baudrate_with_autoupdate_sets_the_programs_own_rate()
		{
			using (Window window = new Window())
			{
				window.Get<ComboBox>("baudrate3").SelectedIndex = 2;
				window.Get<CheckBox>("autoUpdate3").Checked = true;
				window.Click("ChangeBaud3");
				Assert.Equal(new[] { "Meter 1 changed to 4800 baud" }, window.Log("logbox3"));
				// With autoupdate checked, the program's own baudrate choice and serial port
				// follow the new rate, even though the bus in use is TCP.
				Assert.Equal(2, window.Get<ComboBox>("baudRate").SelectedIndex);
				Assert.Equal(4800, window.Get<System.IO.Ports.SerialPort>("serialPort").BaudRate);
			}
		}

		[Fact]
		public void Change_baudrate_with_no_rate_chosen_sends_nothing()
		{
			using (Window window = new Window())
			{
				window.Click("ChangeBaud3");
				Assert.Equal(new[] { "Choose the baudrate to change to" }, window.Log("logbox3"));
				// An empty debug box shows that no frame was sent.
				Assert.Empty(window.Log("debugBox"));
			}
		}
	}
}
