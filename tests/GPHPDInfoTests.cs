/*
 * Feeds hand-built comma-separated lines to GPHPDInfo's two parsers, checks the fields they read
 * and the 完全错误 state for short, out-of-range or unparsable input, and checks distanceTo between
 * two fixes.
 */
using System.Linq;
using Xunit;

public class GPHPDInfoTests
{
    /// <summary>
    /// Every field is "1" except the ones the test checks: 3, 9 and 35 come back as courseAngle,
    /// eastDistance and currentProject, 12 and 13 feed getSpeed, and 21 holds a state the parser
    /// accepts.
    /// </summary>
    static string[] fullLine()
    {
        string[] fields = Enumerable.Repeat("1", 37).ToArray();
        fields[3] = "90.5";
        fields[9] = "150";
        fields[12] = "3";
        fields[13] = "4";
        fields[21] = "4*5A";
        fields[35] = "7";
        return fields;
    }

    [Fact]
    public void getInfoFromStrReadsAFullLineAndGivesCompleteErrorForABadOne()
    {
        GPHPDInfo info = GPHPDInfo.getInfoFromStr(string.Join(",", fullLine()));
        Assert.Equal(GPHPDState.RTK稳定解定位定向, info.state);
        Assert.Equal(90.5f, info.courseAngle);
        Assert.Equal(150f, info.eastDistance);
        Assert.Equal("7", info.currentProject);
        // The expected 18 equals 5, the length of (3, 4) from fields 12 and 13, times 3.6.
        Assert.Equal(18f, info.getSpeed(), 3);
        // A line cut to its first 22 fields still gives the same state.
        Assert.Equal(GPHPDState.RTK稳定解定位定向, GPHPDInfo.getInfoFromStr(string.Join(",", fullLine().Take(22))).state);

        Assert.Equal(GPHPDState.完全错误, GPHPDInfo.getInfoFromStr("$GPFPD,2100,345600.5").state);
        string[] outOfRange = fullLine();
        // Changing only field 21 to 12 makes the whole line 完全错误.
        outOfRange[21] = "12";
        Assert.Equal(GPHPDState.完全错误, GPHPDInfo.getInfoFromStr(string.Join(",", outOfRange)).state);
        string[] unparsable = fullLine();
        unparsable[2] = "x";
        Assert.Equal(GPHPDState.完全错误, GPHPDInfo.getInfoFromStr(string.Join(",", unparsable)).state);
    }

    [Fact]
    public void getInfoFromStr2ReadsDisplacementAndSteering()
    {
        // The second parser takes 32 fields and reads fields 6, 7 and 8 as east, north and course.
        string[] fields = Enumerable.Repeat("0", 32).ToArray();
        fields[6] = "12";
        fields[7] = "-3";
        fields[8] = "180";
        GPHPDInfo info = GPHPDInfo.getInfoFromStr2(string.Join(",", fields));
        Assert.Equal(12f, info.eastDistance);
        Assert.Equal(-3f, info.northDistance);
        Assert.Equal(180f, info.courseAngle);
        Assert.Equal(GPHPDState.完全错误, GPHPDInfo.getInfoFromStr2("1,2,3").state);
    }

    [Fact]
    public void distanceToIsFarWhenEitherFixHasNoPosition()
    {
        var a = new GPHPDInfo { state = GPHPDState.RTK稳定解定位定向 };
        var b = new GPHPDInfo { state = GPHPDState.RTK稳定解定位定向, eastDistance = 3, northDistance = 4 };
        // a sits at the origin, so the distance is the 3-4-5 hypotenuse; once b has no fix, the
        // result is 999999.
        Assert.Equal(5f, a.distanceTo(b));
        b.state = GPHPDState.不定位不定向;
        Assert.Equal(999999f, a.distanceTo(b));
    }
}
