using System.Text;

/// <summary>
/// CRC-32 (polynomial 0xEDB88320, as in zip) of the UTF-8 bytes of a text, sent with the online
/// game's uploads so the server can check them.
/// </summary>
public class PbemCrc32
{
	private static uint[] table;

	public PbemCrc32()
	{
		if (table == null) {
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++) {
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[i] = c;
			}
			table = t;
		}
	}

	public uint UintCrc32(string text)
	{
		uint crc = 0xFFFFFFFFu;
		foreach (byte b in Encoding.UTF8.GetBytes(text))
			crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		return crc ^ 0xFFFFFFFFu;
	}
}
