/*
 * Checks that GraphData written by Serialize reads back unchanged through Deserialize. It also
 * checks that hand-built streams in formats 0 and 1 still read: z stays 0 before version 1, and
 * the start and end dates come from the first and last points.
 */
using System;
using System.IO;
using QuateVia.player.stats;
using Xunit;

namespace QuateVia.Tests
{
	public class GraphDataTests
	{
		static readonly DateTime first = new DateTime(2024, 3, 1);
		static readonly DateTime last = new DateTime(2024, 3, 9);

		[Fact]
		public void SerializedDataReadsBackWithItsStoredDates()
		{
			GraphData data = new GraphData { yMax = 10f };
			data.graphPoints.Add(new GraphData.GraphPoint { date = first, y = 2f, z = 0.5f, extraInfo = "a" });
			data.graphPoints.Add(new GraphData.GraphPoint { date = last, y = 4f, z = 1.5f });
			data.startDate = new DateTime(2024, 2, 1);
			data.endDate = new DateTime(2024, 4, 1);

			GraphData read = GraphData.Deserialize(data.Serialize());

			Assert.Equal(10f, read.yMax);
			Assert.Equal(2, read.graphPoints.Count);
			Assert.Equal(last, read.graphPoints[1].date);
			Assert.Equal(1.5f, read.graphPoints[1].z);
			Assert.Equal("a", read.graphPoints[0].extraInfo);
			// A point given no extraInfo is expected to read back as an empty string, not null.
			Assert.Equal("", read.graphPoints[1].extraInfo);
			Assert.Equal(new DateTime(2024, 2, 1), read.startDate);
			Assert.Equal(new DateTime(2024, 4, 1), read.endDate);
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		public void OlderVersionsReadWithoutZOrDates(byte version)
		{
			// Layout written by hand: a version byte, yMax as a float, the point count as a short,
			// then for each point its ticks, y, z (from version 1 only) and a length-prefixed
			// string.
			MemoryStream stream = new MemoryStream();
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(version);
				writer.Write(8f);
				writer.Write((short)2);
				foreach (DateTime date in new[] { first, last })
				{
					writer.Write(date.Ticks);
					writer.Write(3f);
					if (version >= 1)
					{
						writer.Write(0.75f);
					}
					writer.Write("x");
				}
			}

			// ToArray still works after the using block has closed the stream.
			GraphData read = GraphData.Deserialize(stream.ToArray());

			Assert.Equal(8f, read.yMax);
			Assert.Equal(version >= 1 ? 0.75f : 0f, read.graphPoints[1].z);
			Assert.Equal("x", read.graphPoints[1].extraInfo);
			// These formats hold no start or end date, so the dates must come from the points
			// themselves.
			Assert.Equal(first, read.startDate);
			Assert.Equal(last, read.endDate);
		}
	}
}
