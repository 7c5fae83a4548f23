using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordListTests : PlayerTest
{
    [Fact]
    public void signInThroughAndroidAndIosAsksForSevenPagesAndDropsTheShortRecord()
    {
        start();
        login();
        // Sign-in asks for seven list pages. A further second brings no more requests, and every
        // record kept lasts more than 3 seconds.
        runUntil(() => requests("/api/ecoach/exam/list") == 7);
        run(1);
        Assert.Equal(7, requests("/api/ecoach/exam/list"));
        Assert.All(Record.instance.curRecordList, r => Assert.True(int.Parse(r.endTimeStamp) - int.Parse(r.startTimeStamp) > 3));

        // ioslogin without a number leaves the list empty; with a number it loads three records.
        Program.command("ioslogin");
        run(1);
        Assert.Empty(Record.instance.curRecordList);
        Program.command("ioslogin 10000000001");
        runUntil(() => Record.instance.curRecordList.Count == 3);
    }

    [Fact]
    public void unreachableServerShowsTheErrorAndSignInGivesUpAfterTheThirdTry()
    {
        proxy.refuse = destination => true;
        Program.buildStartScene();
        run(0.05f);
        runUntil(() => Program.errorText.gameObject.activeSelf);
        Assert.Equal("网络异常，请稍后重试", Program.errorText.text);
        // With every request refused, the third site-list request comes 10 to 15 s after the error
        // first shows.
        float firstError = Time.time;
        runUntil(() => requests("/api/school_site_list.php") == 3);
        Assert.InRange(Time.time - firstError, 10, 15);

        Program.command("login");
        runUntil(() => Program.errorText.text.StartsWith("网络异常,"));
        // 21 list requests is seven pages times three tries, and ten more seconds bring no further
        // request.
        runUntil(() => requests("/api/ecoach/exam/list") == 21);
        run(10);
        Assert.Equal(21, requests("/api/ecoach/exam/list"));
        Assert.Empty(Record.instance.curRecordList);

        // Once requests get through again, the site list loads and the error hides.
        proxy.refuse = destination => false;
        runUntil(() => MapManager.instance.IsFinishedLoadSchoolConfig);
        run(2);
        Assert.False(Program.errorText.gameObject.activeSelf);
    }

    [Fact]
    public void rowsShowTimesAndTypesTurnWhiteOnHoverAndTheExitButtonQuits()
    {
        start();
        login();
        // Signing in twice still leaves three rows.
        login();
        Assert.Equal(3, Program.rows().Length);
        string time(int stamp) => DateTimeOffset.FromUnixTimeSeconds(stamp).ToLocalTime().ToString("MM月dd日 HH:mm:ss");
        Assert.Equal(time(1731632400), Program.rows()[0].startTimeText.text);
        Assert.Equal(time(1731632409), Program.rows()[0].endTimeText.text);
        Assert.Equal(new[] { "考试", "训练", "训练" }, Program.rows().Select(r => r.typeText.text));

        Program.command("hover 1");
        // Hovering a row turns all its text white; leaving it turns the text gray.
        Assert.All(Program.rows()[1].GetComponentsInChildren<Text>(), t => Assert.Equal(Color.white, t.color));
        Program.command("leave 1");
        Assert.All(Program.rows()[1].GetComponentsInChildren<Text>(), t => Assert.Equal(Color.gray, t.color));

        Program.command("esc");
        Assert.False(Program.recordPanel.gameObject.activeSelf);
        Assert.True(Host.quit);
    }

    [Fact]
    public void uiSoundsPlayForTheirLengthAndStop()
    {
        Program.buildStartScene();
        var sounds = UIAudioManager.instance;
        // The click sound ends within 0.15 s, the gear sound is still playing at 0.3 s, and the
        // one-second clip below (44100 samples at 44100 Hz) is still playing at 0.9 s.
        sounds.playClickVoice();
        Assert.True(sounds.getIsPlaying());
        run(0.15f);
        Assert.False(sounds.getIsPlaying());

        sounds.playGearOKVoice();
        run(0.3f);
        Assert.True(sounds.getIsPlaying());
        sounds.stopPlay();
        Assert.False(sounds.getIsPlaying());

        sounds.playOneClip(AudioClip.Create("voice", 44100, 1, 44100, false));
        run(0.9f);
        Assert.True(sounds.getIsPlaying());
    }
}
