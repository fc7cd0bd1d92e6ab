/*
 * Unit tests for clsUtill's time text and diamond price, both taking seconds as a string.
 */
using Xunit;

public class UtillTests
{
    [Theory]
    [InlineData("59", "59초")]
    [InlineData("60", "1분 0초")]
    [InlineData("3600", "1시 0초")]
    [InlineData("3725", "1시 2분 5초")]
    public void CalcTimeToString_shows_only_the_parts_that_are_there(string seconds, string text)
    {
        Assert.Equal(text, new clsUtill().CalcTimeToString(seconds));
    }

    [Theory]
    [InlineData("59", "1")]
    [InlineData("60", "2")]
    public void CalcDiaByTime_asks_one_diamond_a_started_minute(string seconds, string dia)
    {
        Assert.Equal(dia, new clsUtill().CalcDiaByTime(seconds));
    }
}
