/*
 * Checks calctool's hex conversions to and from int, float and reversed int. Each test runs both
 * directions of one field pair through a single helper. Too short, empty or out-of-range input
 * must leave the target field empty.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class CalcToolTests
	{
		// Converts upper into lower with the first button and back with the second; the texts each way
		static string[] Convert(string hex, string number, string toNumber, string toHex, string hexField, string numberField)
		{
			using (calctool tool = new calctool())
			{
				tool.Show();
				TextBox hexBox = Window.Get<TextBox>(tool, hexField);
				TextBox numberBox = Window.Get<TextBox>(tool, numberField);
				hexBox.Text = hex;
				Window.Click(tool, toNumber);
				string numberText = numberBox.Text;
				hexBox.Text = "";
				numberBox.Text = number;
				Window.Click(tool, toHex);
				return new[] { numberText, hexBox.Text };
			}
		}

		[Fact]
		public void Hex_to_int_both_ways()
		{
			Assert.Equal(new[] { "123456", "00 01 E2 40" }, Convert("0001e240", "123456", "H2I", "I2H", "hex1", "int1"));
		}

		[Fact]
		public void Hex_to_float_both_ways()
		{
			// The expected float text is built with ToString, so the test uses the same decimal
			// separator as the current culture.
			Assert.Equal(new[] { 230.5f.ToString(), "43 66 80 00" }, Convert("43668000", 230.5f.ToString(), "H2F", "F2H", "hex2", "float2"));
		}

		[Fact]
		public void Reverse_hex_to_int_both_ways()
		{
			// Reversed byte order: 40E20100 holds the same 123456 that 0001E240 holds in the first
			// pair.
			Assert.Equal(new[] { "123456", "40 E2 01 00" }, Convert("40E20100", "123456", "rH2I", "rI2H", "hex3", "int3"));
		}

		[Fact]
		public void Short_empty_or_too_large_fields_convert_to_empty()
		{
			Assert.Equal(new[] { "", "" }, Convert("0001E2", "", "H2I", "I2H", "hex1", "int1"));
			Assert.Equal(new[] { "", "" }, Convert("", "1e39", "H2F", "F2H", "hex2", "float2"));
			// Seven hex digits are too few, and 4294967296 is one more than the largest unsigned
			// 32-bit value.
			Assert.Equal(new[] { "", "" }, Convert("40E2010", "4294967296", "rH2I", "rI2H", "hex3", "int3"));
		}
	}
}
