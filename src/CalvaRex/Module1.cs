namespace CalvaRex
{
	public static class Module1
	{
		// Folds one byte of a frame into the Modbus RTU CRC-16 (start 0xFFFF, reflected polynomial 0xA001)
		public static ushort update_crc_16(ushort crc, sbyte c)
		{
			crc ^= (ushort)(c & 0xFF);
			for (int bit = 0; bit < 8; bit++)
			{
				if ((crc & 1) != 0)
					crc = (ushort)((crc >> 1) ^ 0xA001);
				else
					crc = (ushort)(crc >> 1);
			}
			return crc;
		}
	}
}
