/*
 * Drives Form1's bus tools against the Modbus TCP gateway that Window starts. One test runs a full
 * address scan. The other types a raw hex command and checks that it is sent with its TCP header
 * and that the reply is logged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class BusTests
	{
		[Fact]
		public void Scan_finds_both_meters_and_no_other()
		{
			using (Window window = new Window())
			{
				window.Click("StartStopScan4");
				Assert.Equal(new[] { "Meter found at address 1, its address register holds 1", "Meter found at address 2, its address register holds 2", "Scan ended, 2 meters found" }, window.Log("logbox4"));
				// The progress bar ends at 255, and the button text goes back to its idle label
				// when the scan finishes.
				Assert.Equal(255, window.Get<ProgressBar>("scanBar4").Value);
				Assert.Equal("Start scan", window.Get<Button>("StartStopScan4").Text);
			}
		}

		[Fact]
		public void Raw_command_is_grouped_in_bytes_and_brings_the_answer()
		{
			using (Window window = new Window())
			{
				TextBox rawHEXInput = window.Get<TextBox>("rawHEXInput");
				foreach (char key in "0103011e0002")
					rawHEXInput.Text += key;
				// Typing one character at a time lets the text box group the digits into spaced,
				// upper-case byte pairs.
				Assert.Equal("01 03 01 1E 00 02", rawHEXInput.Text);
				window.Click("sendRawCommand");
				// The reply's length field is 7: the unit byte plus function, byte count and the
				// four bytes held from register 011E of meter 1.
				Assert.Equal(new[] { "Out - 00 01 00 00 00 06 01 03 01 1E 00 02 ", "In - 00 01 00 00 00 07 01 03 04 00 01 E2 40 " }, window.Log("debugBox"));
			}
		}
	}
}
