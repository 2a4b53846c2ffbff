using System.IO;

namespace QuateVia.connection
{
	/// <summary>
	/// The server's reply: a status and positional parameters, read back with GetNextParameter in
	/// the order the server added them. The layout is the status as an int, then the parameters as
	/// ZalnenorPacket writes them.
	/// </summary>
	public class ZalnenorResponsePacket : ZalnenorPacket
	{
		public ZalnenorStatusCode Status { get; private set; }

		public ZalnenorResponsePacket(ZalnenorStatusCode status)
		{
			Status = status;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((int)Status);
					WriteParameters(writer);
				}
				return stream.ToArray();
			}
		}

		public static ZalnenorResponsePacket FromBytes(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				ZalnenorResponsePacket packet = new ZalnenorResponsePacket((ZalnenorStatusCode)reader.ReadInt32());
				packet.ReadParameters(reader);
				return packet;
			}
		}
	}
}
