using ProtoBuf;

namespace QuateVia.Protobuf.Logging
{
	/// <summary>
	/// One trial as it is stored in a player's minilog.
	/// </summary>
	[ProtoContract]
	public class ProtoMiniLogTrial
	{
		/// <summary>
		/// The target item of the trial, e.g. the word to read.
		/// </summary>
		[ProtoMember(1)]
		public string target;

		[ProtoMember(2)]
		public bool answerWasCorrect;

		/// <summary>
		/// Seconds the answer could be selected before the player answered.
		/// </summary>
		[ProtoMember(3)]
		public float trialSelectableTime;

		/// <summary>
		/// The text of the item the player chose; null when the answer was no item.
		/// </summary>
		[ProtoMember(4)]
		public string answer;

		public ProtoMiniLogTrial()
		{
		}
	}
}
