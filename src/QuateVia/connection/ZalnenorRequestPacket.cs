using System.IO;

namespace QuateVia.connection
{
	/// <summary>
	/// A request to the game server: a command and its positional parameters, the first of which
	/// is the user's auth token. Sent as the body of an HTTP POST; the layout is the command as an
	/// int, then the parameters as ZalnenorPacket writes them.
	/// </summary>
	public class ZalnenorRequestPacket : ZalnenorPacket
	{
		public ZalnenorServerCommands Command { get; private set; }

		public ZalnenorRequestPacket(ZalnenorServerCommands command)
		{
			Command = command;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((int)Command);
					WriteParameters(writer);
				}
				return stream.ToArray();
			}
		}

		public static ZalnenorRequestPacket FromBytes(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				ZalnenorRequestPacket packet = new ZalnenorRequestPacket((ZalnenorServerCommands)reader.ReadInt32());
				packet.ReadParameters(reader);
				return packet;
			}
		}
	}
}
