using System;
using System.Collections.Generic;
using System.IO;

namespace QuateVia.connection
{
	/// <summary>
	/// The positional parameter list shared by request and response packets. Parameters are read
	/// back in the order they were added. On the wire each parameter is a one-byte type tag
	/// followed by its value; a null string or byte array is written as the Null tag alone.
	/// </summary>
	public abstract class ZalnenorPacket
	{
		private enum ParameterType : byte
		{
			Null = 0,
			String = 1,
			Long = 2,
			Int = 3,
			Byte = 4,
			Bool = 5,
			DateTime = 6,
			Bytes = 7
		}

		private List<object> parameters = new List<object>();
		private int readIndex = 0;

		public void AddParameter(string value)
		{
			parameters.Add(value);
		}

		public void AddParameter(long value)
		{
			parameters.Add(value);
		}

		public void AddParameter(int value)
		{
			parameters.Add(value);
		}

		public void AddParameter(byte value)
		{
			parameters.Add(value);
		}

		public void AddParameter(bool value)
		{
			parameters.Add(value);
		}

		public void AddParameter(DateTime value)
		{
			parameters.Add(value);
		}

		public void AddParameter(byte[] value)
		{
			parameters.Add(value);
		}

		/// <summary>
		/// True while GetNextParameter has parameters left to read.
		/// </summary>
		public bool HasMoreParameters
		{
			get { return readIndex < parameters.Count; }
		}

		/// <summary>
		/// Reads the next parameter. A Null parameter gives default(T); an enum type is read from
		/// its numeric value, and other types are converted from the stored one.
		/// </summary>
		public T GetNextParameter<T>()
		{
			object value = parameters[readIndex];
			readIndex++;

			if (value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}

			Type type = typeof(T);
			if (type.IsEnum)
			{
				return (T)Enum.ToObject(type, value);
			}
			return (T)Convert.ChangeType(value, type);
		}

		/// <summary>
		/// Writes the parameter count and then each parameter with its tag.
		/// </summary>
		protected void WriteParameters(BinaryWriter writer)
		{
			writer.Write(parameters.Count);

			foreach (object value in parameters)
			{
				if (value == null)
				{
					writer.Write((byte)ParameterType.Null);
				}
				else if (value is string)
				{
					writer.Write((byte)ParameterType.String);
					writer.Write((string)value);
				}
				else if (value is long)
				{
					writer.Write((byte)ParameterType.Long);
					writer.Write((long)value);
				}
				else if (value is int)
				{
					writer.Write((byte)ParameterType.Int);
					writer.Write((int)value);
				}
				else if (value is byte)
				{
					writer.Write((byte)ParameterType.Byte);
					writer.Write((byte)value);
				}
				else if (value is bool)
				{
					writer.Write((byte)ParameterType.Bool);
					writer.Write((bool)value);
				}
				else if (value is DateTime)
				{
					writer.Write((byte)ParameterType.DateTime);
					writer.Write(((DateTime)value).ToBinary());
				}
				else
				{
					byte[] bytes = (byte[])value;
					writer.Write((byte)ParameterType.Bytes);
					writer.Write(bytes.Length);
					writer.Write(bytes);
				}
			}
		}

		/// <summary>
		/// Reads parameters written by WriteParameters, appending them to this packet.
		/// </summary>
		protected void ReadParameters(BinaryReader reader)
		{
			int count = reader.ReadInt32();

			for (int i = 0; i < count; i++)
			{
				ParameterType type = (ParameterType)reader.ReadByte();

				switch (type)
				{
					case ParameterType.Null:
						parameters.Add(null);
						break;
					case ParameterType.String:
						parameters.Add(reader.ReadString());
						break;
					case ParameterType.Long:
						parameters.Add(reader.ReadInt64());
						break;
					case ParameterType.Int:
						parameters.Add(reader.ReadInt32());
						break;
					case ParameterType.Byte:
						parameters.Add(reader.ReadByte());
						break;
					case ParameterType.Bool:
						parameters.Add(reader.ReadBoolean());
						break;
					case ParameterType.DateTime:
						parameters.Add(DateTime.FromBinary(reader.ReadInt64()));
						break;
					case ParameterType.Bytes:
						parameters.Add(reader.ReadBytes(reader.ReadInt32()));
						break;
					default:
						throw new InvalidDataException("Unknown parameter type " + (byte)type);
				}
			}
		}
	}
}
