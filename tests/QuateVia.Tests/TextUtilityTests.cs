/*
 * Checks plain helpers on their own, without the engine: number and boolean parsing with defaults,
 * comma or space splitting, permutations, letter structure codes of words and time texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuateVia.stringutils;
using QuateVia.Tools;
using QuateVia.ZalnenorTools;
using QuateVia.ZalnenorTools.Content;
using Xunit;

namespace QuateVia.Tests
{
	public class StringParserTests
	{
		[Fact]
		public void UnparsableTextGivesTheDefault()
		{
			Assert.Equal(7, StringParser.GetByte("abc", 7));
			Assert.Equal(5, StringParser.GetByte(null, 5));
			// Spaces around a number are trimmed before it is parsed.
			Assert.Equal(12, StringParser.GetByte(" 12 "));
			Assert.Equal(-3, StringParser.GetInt("", -3));
			Assert.Equal(42L, StringParser.GetLong(" 42"));
			Assert.Equal(9L, StringParser.GetLong("4x", 9));
			Assert.Equal(1.5, StringParser.GetDouble("1.5"));
			Assert.Equal(2.0, StringParser.GetDouble("one", 2.0));
			Assert.Equal(0.25, StringParser.GetFloat(" 0.25 "));
		}

		[Fact]
		public void OutOfRangeNumbersThrowInsteadOfDefaulting()
		{
			// Text that is a number too big for the type throws rather than giving the default.
			Assert.Throws<OverflowException>(() => StringParser.GetByte("300", 1));
			Assert.Throws<OverflowException>(() => StringParser.GetInt("99999999999", 1));
		}

		[Fact]
		public void GetBooleanDefaultsOnlyForBlankText()
		{
			// Only blank or null text gives the default; text that is not a boolean throws.
			Assert.True(StringParser.GetBoolean("  ", true));
			Assert.True(StringParser.GetBoolean(" True "));
			Assert.False(StringParser.GetBoolean(null));
			Assert.Throws<FormatException>(() => StringParser.GetBoolean("yes", true));
		}

		[Fact]
		public void SplitStringUsesCommasUnlessTheFirstCommaLeads()
		{
			// With a comma the text is split at commas and trimmed, so "b c" stays one entry;
			// without one it is split at spaces.
			Assert.Equal(new[] { "a", "b c" }, StringParser.SplitString("a, b c"));
			Assert.Equal(new[] { "a", "b" }, StringParser.SplitString("a b"));
			// A leading first comma makes the text split at spaces, and the comma stays in the
			// first entry.
			Assert.Equal(new[] { ",a", "b" }, StringParser.SplitString(",a b"));
		}
	}

	public class PermutationGeneratorTests
	{
		[Fact]
		public void GenerateGivesEveryOrderAndLeavesTheInputInOrder()
		{
			List<string> input = new List<string> { "a", "b", "c" };
			List<List<string>> result = new PermutationGenerator().Generate(input);

			Assert.Equal(6, result.Count);
			Assert.Equal(6, result.Select(p => string.Join("", p)).Distinct().Count());
			Assert.All(result, p => Assert.Equal(3, p.Count));
			// The input list keeps its order after Generate.
			Assert.Equal(new[] { "a", "b", "c" }, input);
			Assert.Equal(24, new PermutationGenerator().Generate(new List<string> { "w", "x", "y", "z" }).Count);
		}

		[Fact]
		public void FindPermutationsRepeatsForRepeatedLetters()
		{
			Assert.Equal(new[] { "abc", "acb", "bac", "bca", "cab", "cba" }, PermutationGenerator.FindPermutations("abc"));
			// Repeated letters give repeated results, here "aa" twice.
			Assert.Equal(new[] { "aa", "aa" }, PermutationGenerator.FindPermutations("aa"));
		}
	}

	public class WordStructureTests
	{
		[Fact]
		public void LettersBecomeConsonantsVowelsAndLongVowels()
		{
			// In "soitin" o and i differ and give VV, while a doubled vowel such as "AA" gives LL;
			// case does not matter.
			Assert.Equal("CVVCVC", WordStructure.GetStructure("soitin"));
			Assert.Equal("CLLCV", WordStructure.GetStructure("SAARI"));
			Assert.Equal("CLLC", WordStructure.GetStructure("pööt"));
		}

		[Fact]
		public void NonLettersAreKeptAndShortTextGivesNull()
		{
			// Non-letters are copied into the code as they are.
			Assert.Equal("V-CVVC", WordStructure.GetStructure("e-mail"));
			Assert.Equal("CV2", WordStructure.GetStructure("ka2"));
			// Text shorter than two characters, or null, gives null.
			Assert.Null(WordStructure.GetStructure("a"));
			Assert.Null(WordStructure.GetStructure(null));
		}
	}

	public class TimeUnitsTests
	{
		[Fact]
		public void MinutesAndSecondsText()
		{
			// The invariant culture makes the decimal separator a point.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Assert.Equal("2m 5.50s", TimeUnits.MSToMinSecStr(125500));
			Assert.Equal("0m 0.00s", TimeUnits.MSToMinSecStr(0));
		}

		[Fact]
		public void SecondsRoundToOneDecimalAwayFromZero()
		{
			// 1250 ms is 1.25 s, which rounds up to 1.3, and -1250 ms rounds to -1.3.
			Assert.Equal(1.3f, TimeUnits.MSToSec(1250));
			Assert.Equal(1.2f, TimeUnits.MSToSec(1240));
			Assert.Equal(-1.3f, TimeUnits.MSToSec(-1250));
		}
	}
}
