using System;
using System.Collections.Generic;
using QuateVia.adaptation;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// The sentence-forming module: the pieces of one sentence are placed in order.
	/// </summary>
	public class SentenceForming : BaseTrialGame, ISentenceFormingModule
	{
		public enum ModuleParams
		{
			[Template(typeof(bool))] RightToLeft,
		}

		protected internal override List<TrialItem> GenerateTrial()
		{
			throw new NotImplementedException();
		}

		public void SetupWordHolders()
		{
			throw new NotImplementedException();
		}
	}
}
