// Stand-in, not a product part: a Modbus TCP gateway with Lorvara energy meters behind it.
// No meter, RS-485 bus or gateway exists where CalvaRex is built and tested; this serves their
// registers on 127.0.0.1 so that the program's Modbus TCP jobs have a meter to talk to.
// Start: mono MeterStub.exe PORT METERFILE
// METERFILE, a line a setting, all hex: a meter's address, a first register, then bytes,
// e.g. "1 011E 00 01 E2 40" sets meter 1's registers from 011E on. Lines starting with # are comments.
// Function 03 reads, 06 and 10 write; register 000F holds each meter's address, so writing it moves the meter.
// Unit 0 reaches every meter (the first one answers); a unit with no meter gets exception 0B at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MeterStub
{
	public class Gateway
	{
		readonly List<ushort[]> meters = new List<ushort[]>();
		readonly TcpListener listener;

		public static void Main(string[] args)
		{
			new Gateway(int.Parse(args[0]), args[1]).Serve();
		}

		// Reads the meter file and starts listening on 127.0.0.1 at port
		public Gateway(int port, string meterFile)
		{
			foreach (string line in File.ReadAllLines(meterFile))
			{
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2 || parts[0].StartsWith("#"))
					continue;
				int address = Convert.ToInt32(parts[0], 16);
				ushort[] meter = meters.Find(m => m[0x000F] == address);
				if (meter == null)
				{
					meter = new ushort[0x10000];
					meter[0x000F] = (ushort)address;
					meters.Add(meter);
				}
				int register = Convert.ToInt32(parts[1], 16);
				for (int i = 2; i + 1 < parts.Length; i += 2)
					meter[register++] = (ushort)(Convert.ToByte(parts[i], 16) * 256 + Convert.ToByte(parts[i + 1], 16));
			}
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
		}

		public void Serve()
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Talk(client)) { IsBackground = true }.Start();
			}
		}

		// Answers one connection's requests until it closes
		void Talk(TcpClient client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				BinaryReader reader = new BinaryReader(stream);
				while (true)
				{
					byte[] head = reader.ReadBytes(7);
					if (head.Length < 7)
						break;
					byte[] request = reader.ReadBytes(head[4] * 256 + head[5] - 1);
					byte[] answer = Answer(head[6], request);
					byte[] frame = new byte[7 + answer.Length];
					Array.Copy(head, frame, 4);
					frame[4] = (byte)((answer.Length + 1) / 256);
					frame[5] = (byte)((answer.Length + 1) % 256);
					frame[6] = head[6];
					Array.Copy(answer, 0, frame, 7, answer.Length);
					stream.Write(frame, 0, frame.Length);
				}
			}
			catch (Exception)
			{
			}
			client.Close();
		}

		// The answer (function code onwards) of the meters at unit to one request
		byte[] Answer(byte unit, byte[] request)
		{
			lock (meters)
			{
				List<ushort[]> reached = meters.FindAll(m => unit == 0 || m[0x000F] == unit);
				byte function = request[0];
				int first = request[1] * 256 + request[2];
				int count = request[3] * 256 + request[4];
				if (reached.Count == 0)
					return new byte[] { (byte)(function | 0x80), 0x0B };
				switch (function)
				{
					case 0x03:
						byte[] answer = new byte[2 + 2 * count];
						answer[0] = function;
						answer[1] = (byte)(2 * count);
						for (int i = 0; i < count; i++)
						{
							answer[2 + 2 * i] = (byte)(reached[0][first + i] / 256);
							answer[3 + 2 * i] = (byte)(reached[0][first + i] % 256);
						}
						return answer;
					case 0x06:
						foreach (ushort[] meter in reached)
							meter[first] = (ushort)count;
						return request;
					case 0x10:
						foreach (ushort[] meter in reached)
							for (int i = 0; i < count; i++)
								meter[first + i] = (ushort)(request[6 + 2 * i] * 256 + request[7 + 2 * i]);
						return new byte[] { function, request[1], request[2], request[3], request[4] };
				}
				return new byte[] { (byte)(function | 0x80), 0x01 };
			}
		}
	}
}
