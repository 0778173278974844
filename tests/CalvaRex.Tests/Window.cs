using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MeterStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace CalvaRex.Tests
{
	// Form1 built as Program builds it, talking Modbus TCP to the stand-in gateway of stubs/ on 127.0.0.1
	sealed class Window : IDisposable
	{
		// Meter 1 has a counter, an MF item, a clock and tariffs; meter 2 a counter in reverse byte order
		public const string Meters = "1 011E 00 01 E2 40\n1 1006 42 48 00 00\n1 102E 3F 73 33 33\n1 2000 14 30 00 10 12 26\n2 011E 40 E2 01 00\n";

		public readonly Form1 Form = new Form1();

		public Window()
		{
			// The gateway reads the meter table from this file.
			string file = Path.GetTempFileName();
			File.WriteAllText(file, Meters);
			// Port 0 lets the system pick a free port; the listener is stopped so the gateway can
			// bind it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Background thread, so a gateway still serving doesn't keep the test process alive.
			new Thread(new Gateway(port, file).Serve) { IsBackground = true }.Start();
			Form.Show();
			Get<ComboBox>("modbusSelector").SelectedIndex = 1;
			Get<TextBox>("hostName").Text = "127.0.0.1";
			Get<TextBox>("portNum").Text = port.ToString();
		}

		public T Get<T>(string name)
		{
			return Get<T>(Form, name);
		}

		public void Click(string button)
		{
			Click(Form, button);
		}

		// The messages of a log box, without their time
		public string[] Log(string box)
		{
			// Lines read "time - message". Without " - ", IndexOf gives -1 and the first 2
			// characters are dropped.
			return Get<ListBox>(box).Items.Cast<string>().Select(line => line.Substring(line.IndexOf(" - ") + 3)).ToArray();
		}

		public void Dispose()
		{
			Form.Dispose();
		}

		public static T Get<T>(object form, string name)
		{
			// Designer fields are private, hence reflection. An unknown name gives a null field
			// and a NullReferenceException.
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		// A click as the button's Click event delivers it, on whatever tab the button stands
		public static void Click(object form, string button)
		{
			// PerformClick does nothing for a button that can't be selected, such as one on a
			// hidden tab; OnClick raises Click regardless.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<Control>(form, button), new object[] { EventArgs.Empty });
		}
	}
}
