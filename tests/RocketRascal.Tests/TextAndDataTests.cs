/*
 * Calls DataHelper's save-string converters and EMLocalizedText's lookups and number formatting
 * directly, with no scene or SceneTest setup. Round trips check that writing then reading returns
 * the input, and edge cases pin what empty, null, missing and unparseable input produce.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TextAndDataTests
{
	[Fact]
	public void SaveStringsRoundTripListsAndEmptyValues()
	{
		var ints = new List<int> { 3, -1, 0, 42 };
		// Values are joined with bare commas, and an empty list and an empty string convert into
		// each other.
		Assert.Equal("3,-1,0,42", DataHelper.IntArrayToString(ints));
		Assert.Equal(ints, DataHelper.StringToIntArray(DataHelper.IntArrayToString(ints)));
		Assert.Equal(string.Empty, DataHelper.IntArrayToString(new List<int>()));
		Assert.Empty(DataHelper.StringToIntArray(string.Empty));

		var names = new List<string> { "Survive", "Twofer", "Finder" };
		Assert.Equal(names, DataHelper.StringToStringArray(DataHelper.StringArrayToString(names)));
		Assert.Equal(string.Empty, DataHelper.StringArrayToString(new List<string>()));
		Assert.Empty(DataHelper.StringToStringArray(string.Empty));
	}

	[Fact]
	public void SaveStringsRoundTripDatesAndFallBackOnMissingOrBadOnes()
	{
		var date = new DateTime(2024, 2, 29, 13, 45, 10);
		Assert.Equal(date, DataHelper.StringToDate(DataHelper.DateToString(date)));
		// DateTime.MinValue saves as an empty string; empty or null reads back as about now, while
		// unparseable text gives DateTime.MinValue.
		Assert.Equal(string.Empty, DataHelper.DateToString(DateTime.MinValue));
		Assert.True((DateTime.Now - DataHelper.StringToDate(string.Empty)).TotalSeconds < 5);
		Assert.True((DateTime.Now - DataHelper.StringToDate(null)).TotalSeconds < 5);
		Assert.Equal(DateTime.MinValue, DataHelper.StringToDate("not a date"));
	}

	[Fact]
	public void TextsComeFromTheStringsFileWithParametersAndTheKeyWhenMissing()
	{
		Assert.Equal("Play", EMLocalizedText.Get("[PLAY]"));
		Assert.Equal("Score: 1,234", EMLocalizedText.Get("[SCORE_LONG]", EMLocalizedText.FormatNumber(1234)));
		Assert.Equal("Unlock a Rare character for 600 coins", EMLocalizedText.Get("[COINS_FOR_CHARACTER]", "600", "Rare"));
		Assert.StartsWith("New missions in\n", EMLocalizedText.Get("[NEW_MISSIONS]"));
		// A missing key comes back unchanged, and null gives null.
		Assert.Equal("[NO_SUCH_KEY]", EMLocalizedText.Get("[NO_SUCH_KEY]"));
		Assert.Null(EMLocalizedText.Get(null));

		Host.log.Clear();
		// With fewer parameters than placeholders, the text comes back with every placeholder left
		// as written, and a log line names the key.
		Assert.Equal("Rerolling costs {0} coins, and you have {1}.", EMLocalizedText.Get("[REROLL_INSUFFICIENT]", "50"));
		Assert.Contains(Host.log, l => l.Contains("[REROLL_INSUFFICIENT]"));

		Assert.Equal("0", EMLocalizedText.FormatNumber(0));
		Assert.Equal("999", EMLocalizedText.FormatNumber(999));
		Assert.Equal("1,234,567", EMLocalizedText.FormatNumber(1234567));
		// Negative numbers keep comma grouping after the minus sign.
		Assert.Equal("-1,000", EMLocalizedText.FormatNumber(-1000));
	}
}
