/*
 * Exercises the clock and tariff tools of the MF4T meter type, which is combo index 2. Writes are
 * checked by overwriting the controls and then reading the values back from the gateway. The
 * grid's validation is checked by typing into cells.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace CalvaRex.Tests
{
	public class MF4TTests
	{
		[Fact]
		public void Written_time_reads_back_and_a_silent_meter_leaves_the_picker()
		{
			using (Window window = new Window())
			{
				window.Get<ComboBox>("meterVersion").SelectedIndex = 2;
				DateTimePicker datetime4 = window.Get<DateTimePicker>("datetime4");
				// This guards the next check: the picker must not already hold the time that the
				// read is expected to bring.
				Assert.NotEqual(new DateTime(2026, 12, 10, 14, 30, 0), datetime4.Value);
				window.Click("readTime4");
				// The first read brings the time that the meter file sets at registers 2000
				// onwards of meter 1.
				Assert.Equal(new DateTime(2026, 12, 10, 14, 30, 0), datetime4.Value);
				datetime4.Value = new DateTime(2031, 7, 9, 23, 59, 58);
				window.Click("writeTime4");
				// The picker is set to another value before the read-back, so a read that did
				// nothing would fail the check.
				datetime4.Value = new DateTime(2020, 1, 1);
				window.Click("readTime4");
				Assert.Equal(new DateTime(2031, 7, 9, 23, 59, 58), datetime4.Value);
				// No meter has address 9, so the gateway answers with an exception. The picker
				// must then keep its last value, and the debug log records the failure.
				window.Get<NumericUpDown>("meterNumber4").Value = 9;
				window.Click("readTime4");
				Assert.Equal(new DateTime(2031, 7, 9, 23, 59, 58), datetime4.Value);
				Assert.Contains("Meter 9 did not answer", window.Log("debugBox"));
			}
		}

		[Fact]
		public void Written_tariffs_read_back()
		{
			using (Window window = new Window())
			{
				window.Get<ComboBox>("meterVersion").SelectedIndex = 2;
				DataGridView grid = window.Get<DataGridView>("tariffGrid");
				grid[1, 0].Value = 700;
				grid[2, 0].Value = 2;
				// Row 9 is given strings while row 0 is given numbers; both forms must be written,
				// and both read back as ints.
				grid[1, 9].Value = "2345";
				grid[2, 9].Value = "4";
				window.Click("writeTariff4");
				for (int row = 0; row < 10; row++)
				{
					// Every row is overwritten before reading, so each checked value must come
					// from the meter.
					grid[1, row].Value = 1111;
					grid[2, row].Value = 3;
				}
				window.Click("readTariff4");
				// Row 5 is never set by the test and is expected back as time 0 and tariff 1.
				Assert.Equal(new object[] { 700, 2, 0, 1, 2345, 4 }, new[] { grid[1, 0].Value, grid[2, 0].Value, grid[1, 5].Value, grid[2, 5].Value, grid[1, 9].Value, grid[2, 9].Value });
			}
		}

		[Fact]
		public void Grid_refuses_a_time_past_2359_and_a_tariff_past_4()
		{
			using (Window window = new Window())
			{
				window.Get<ComboBox>("meterVersion").SelectedIndex = 2;
				// Selecting the MF4T tab puts the grid on screen before its cells are edited.
				window.Get<TabControl>("tabs").SelectedTab = window.Get<TabPage>("tabMF4T");
				DataGridView grid = window.Get<DataGridView>("tariffGrid");
				Assert.Equal("The value must be a valid time", Type(grid, 1, "2460"));
				Assert.Equal("", Type(grid, 1, "2359"));
				Assert.Equal("The value must be a valid tariff", Type(grid, 2, "5"));
				Assert.Equal("", Type(grid, 2, "4"));
			}
		}

		// Types text into a cell of the first row and leaves it; the row's error, empty when the grid took the value
		static string Type(DataGridView grid, int column, string text)
		{
			// Moving to a cell of row 1 ends the edit, and that is what runs the grid's validation
			// of the typed text.
			grid.CurrentCell = grid[column, 0];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.CurrentCell = grid[0, 1];
			// This ends any edit left open after a refused value, so the next call starts from a
			// cell that is not in edit mode.
			grid.CancelEdit();
			return grid.Rows[0].ErrorText;
		}
	}
}
