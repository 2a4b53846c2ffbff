/*
 * Checks two small rules that need no engine running. A CardSettings blacklist starts null and
 * keeps every ID in call order, duplicates included. Play-time strings turn 5400000 ms (90
 * minutes) into "1h 30m" and round a partial minute up, so 150000 ms (2.5 minutes) gives "3m".
 */
using QuateVia.game;
using Xunit;

namespace QuateVia.Tests
{
	public class CardSettingsTests
	{
		[Fact]
		public void BlacklistAppendsAndFlagsAreMaskedOneByOne()
		{
			CardSettings settings = new CardSettings();
			Assert.Null(settings.BlacklistedCardIDs);

			settings.BlacklistCardIDs(3, 1);
			settings.BlacklistCardIDs(3);
			Assert.Equal(new[] { 3, 1, 3 }, settings.BlacklistedCardIDs);

			// Clearing one category flag leaves the other flags set.
			settings.availableCardCategories &= ~CardCategory.Ammatit;
			Assert.False(settings.availableCardCategories.HasFlag(CardCategory.Ammatit));
			Assert.True(settings.availableCardCategories.HasFlag(CardCategory.Aakkoset));
		}
	}

	public class PlayerManagerElementTests
	{
		[Fact]
		public void PlayTimeShowsHoursAndMinutesOrRoundedUpMinutes()
		{
			Assert.Equal("1h 30m", PlayerManagerElement.GetPlayTimeString(5400000));
			Assert.Equal("1m", PlayerManagerElement.GetPlayTimeString(1));
			Assert.Equal("0m", PlayerManagerElement.GetPlayTimeString(0));
			Assert.Equal("3m", PlayerManagerElement.GetPlayTimeString(150000));
		}
	}
}
