/*
 * Holds a series of dated graph points with y and z values, together with display bounds, and
 * converts it to and from a compact byte array. Serialize writes a format version, yMax, a point
 * count, each point's fields, and the startDate and endDate ticks. Deserialize reads the fields
 * back in the same order. Which fields it reads depends on the version byte, so older arrays still
 * load. feedDate widens the startDate–endDate interval one date at a time. zMax, zMin, zName,
 * graphType and yName are not part of the byte format, so a deserialized instance carries their
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuateVia.player.stats
{
	[Serializable()]
	public class GraphData {
		public List<GraphPoint> graphPoints = new List<GraphPoint> ();
		public float yMax;
		public float zMax;
		public float zMin;
		public string zName;
		public GraphType graphType;

		internal string yName;
		//startDate and endDate are meant to declare the date interval of graphpoints
		internal DateTime startDate;
		internal DateTime endDate;

		public GraphData(){}

		//Methods for manually serializing data to byteArray and reversely
		public byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream ()) {
				using (BinaryWriter binaryWriter = new BinaryWriter (stream)) {
					// The version byte decides which fields Deserialize expects; writing version 2
					// means z and the trailing start/end ticks are always present.
					binaryWriter.Write ((byte)2); //format version number
					binaryWriter.Write (yMax);
					// The count is stored as a 16-bit value, matching the ReadInt16 in
					// Deserialize.
					binaryWriter.Write ((short)graphPoints.Count);
					for (int i = 0; i < graphPoints.Count; i++) {
						GraphPoint point = graphPoints[i];
						binaryWriter.Write (point.date.Ticks);
						binaryWriter.Write (point.y);
						binaryWriter.Write (point.z);
						// BinaryWriter writes the string length-prefixed; GraphPoint starts
						// extraInfo as empty, so a point built with the default constructor
						// serializes.
						binaryWriter.Write (point.extraInfo);
					}

					binaryWriter.Write (startDate.Ticks);
					binaryWriter.Write (endDate.Ticks);
					
					binaryWriter.Flush ();
					return stream.ToArray ();
				}
			}
		}

		public static GraphData Deserialize(byte[] data) {
			GraphData r = new GraphData ();
			using (MemoryStream stream = new MemoryStream (data, 0, data.Length)) {
				using (BinaryReader binaryReader = new BinaryReader (stream)) {
					// Version 0 arrays lack z, and versions below 2 lack the trailing start/end
					// ticks.
					byte version = binaryReader.ReadByte ();

					r.yMax = binaryReader.ReadSingle ();
					short graphPointsCount = binaryReader.ReadInt16 ();
					for (int i = 0; i < graphPointsCount; i++) {
						GraphPoint point = new GraphPoint ();
						point.date = new DateTime (binaryReader.ReadInt64 ());
						// For older arrays the interval comes from the first and last points read,
						// e.g. three points give startDate from point 0 and endDate from point 2;
						// with zero points both keep their defaults.
						if (i == 0) {
							r.startDate = point.date;
						}
						if (i == graphPointsCount - 1) {
							r.endDate = point.date;
						}
						point.y = binaryReader.ReadSingle ();
						if (version >= 1) {
							// Without this field, as in version 0 data, z stays 0.
							point.z = binaryReader.ReadSingle ();
						}
						point.extraInfo = binaryReader.ReadString ();
						r.graphPoints.Add (point);
					}
					if (version >= 2) {
						// Start and End data overrides the irrelevant calculations made above
						r.startDate = new DateTime (binaryReader.ReadInt64 ());
						r.endDate = new DateTime (binaryReader.ReadInt64 ());
					}
				}
			}
			return r;
		}

		internal void feedDate(DateTime date) {
			// Either bound is replaced when IsUnixZeroOrLess holds for it or the date falls
			// outside it, e.g. bounds of day 5 to day 9 fed day 3 become 3 to 9, then fed day 12
			// become 3 to 12.
			if (startDate.IsUnixZeroOrLess() || date < startDate) {
				startDate = date;
			}
			if (endDate.IsUnixZeroOrLess() || date > endDate) {
				endDate = date;
			}
		}

		/// <summary>
		/// One sample on the graph: its date plus y, z and a free-text extraInfo, all persisted by
		/// Serialize.
		/// </summary>
		[Serializable()]
		public class GraphPoint
		{
			public DateTime date;
			public float y;
			public float z;
			public string extraInfo = string.Empty;

			public GraphPoint() { }
		}

		/// <summary>
		/// The chart style; it is not written by Serialize.
		/// </summary>
		public enum GraphType {
			dots,
			bars
		}
	}
}
