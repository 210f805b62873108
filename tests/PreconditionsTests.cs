/*
 * Checks two argument guards: the length guard throws ArgumentException, with the parameter name
 * as its message, only for strings over the limit; the blank guard throws ArgumentNullException
 * for null or whitespace-only strings.
 */
using System;
using Unity.Cloud;
using Xunit;

public class PreconditionsTests
{
	[Fact]
	public void LengthCheckThrowsOnlyForLongStrings()
	{
		Preconditions.ArgumentIsLessThanOrEqualToLength("abc", 3, "s");
		// Non-string values and null pass the length guard.
		Preconditions.ArgumentIsLessThanOrEqualToLength(12345, 3, "n");
		Preconditions.ArgumentIsLessThanOrEqualToLength(null, 3, "n");
		Assert.Equal("s", Assert.Throws<ArgumentException>(() => Preconditions.ArgumentIsLessThanOrEqualToLength("abcd", 3, "s")).Message);
	}

	[Fact]
	public void NotNullOrWhitespaceRefusesNullAndBlankStrings()
	{
		Preconditions.ArgumentNotNullOrWhitespace(" x ", "s");
		Preconditions.ArgumentNotNullOrWhitespace(0, "n");
		Assert.Throws<ArgumentNullException>(() => Preconditions.ArgumentNotNullOrWhitespace(null, "s"));
		Assert.Throws<ArgumentNullException>(() => Preconditions.ArgumentNotNullOrWhitespace(" \t", "s"));
	}
}
