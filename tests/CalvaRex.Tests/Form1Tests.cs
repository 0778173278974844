/*
 * Checks that each meter type shows its own set of tabs. It also checks that Module1's CRC-16
 * gives the Modbus value for a known read request.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class Form1Tests
	{
		[Fact]
		public void Each_meter_type_shows_its_tabs()
		{
			using (Window window = new Window())
			{
				TabControl tabs = window.Get<TabControl>("tabs");
				string[][] expected = {
					new[] { "Read meter", "Change meter address", "Change Baudrate" },
					new[] { "Read meter", "Change meter address", "Change Baudrate" },
					new[] { "Read meter", "Change meter address", "Change Baudrate", "MF4T extra" },
					new[] { "Read meter", "Change meter address" } };
				// The expected array is indexed by meter type, not by the order in which the types
				// are visited.
				foreach (int type in new[] { 2, 3, 1, 0 })
				{
					window.Get<ComboBox>("meterVersion").SelectedIndex = type;
					Assert.Equal(expected[type], tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
				}
			}
		}

		[Fact]
		public void Crc16_of_a_request_is_the_modbus_one()
		{
			ushort crc = 0xFFFF;
			foreach (byte b in new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 })
				crc = Module1.update_crc_16(crc, (sbyte)b);
			// Sent low byte first, this CRC ends the frame as 84 0A.
			Assert.Equal(0x0A84, crc);
		}
	}
}
