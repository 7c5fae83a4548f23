/*
 * Drives playback of the recorded drives through the command interface. It covers opening a
 * record, with its download progress and cached site model; the car and wheels moving along the
 * track; and the playback screen's readouts, seek, speed, pinch zoom and return to the list. Each
 * test signs in and then opens a row, stepping frames until the view panel shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlaybackTests : PlayerTest
{
    static Transform car() => CarFather.instance.m_carArea.moveCar.transform;

    [Fact]
    public void openingARecordLoadsTrackCarAndSiteModelThenShowsPlayback()
    {
        start();
        login();
        Program.command("open 2");
        Assert.True(Program.loadPanel.gameObject.activeSelf);
        float fill = 0;
        runUntil(() =>
        {
            // Clamping with fill as the lower bound keeps the highest progress seen, capped at 1.
            fill = Mathf.Clamp(Program.loadPanel.img_process.fillAmount, fill, 1);
            return Program.viewPanel.gameObject.activeSelf;
        });
        Assert.True(fill > 0.5f);
        Assert.False(Program.recordPanel.gameObject.activeSelf);
        Assert.Equal(10, Record.instance.curGpsPathList.Count);
        Assert.StartsWith("Car1", CarFather.instance.m_carArea.gameObject.name);
        Assert.Equal(new Vector3(2, 0, 0), car().localPosition);
        Assert.Equal(90, car().localEulerAngles.y, 3);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "schools", "site_1.unity3d")));
        Assert.NotNull(MapManager.instance.transform.Find("site_1_model"));
    }

    [Fact]
    public void aFailedModelDownloadReturnsToTheListAndACachedModelLoadsWithoutARequest()
    {
        start();
        login();
        open(0);
        Program.command("back");
        // From here on, every model download goes to a closed local port and fails.
        proxy.refuse = destination => destination.AbsolutePath.StartsWith("/models/");

        Program.command("open 1");
        runUntil(() => Program.recordPanel.gameObject.activeSelf);
        // The missing site_2 model is requested three times before the app returns to the list.
        Assert.Equal(3, requests("/models/site_2.unity3d"));
        Assert.False(Program.loadPanel.gameObject.activeSelf);

        open(2);
        // open(0) downloaded site_1 once; it now comes from disk, and its model is not added a
        // second time.
        Assert.Equal(1, requests("/models/site_1.unity3d"));
        Assert.Single(MapManager.instance.transform.GetComponentsInChildren<Transform>(), t => t.gameObject.name == "site_1_model");
    }

    // How far the front wheel turns over two frames: positive forward, negative back.
    static float spin()
    {
        Quaternion before = CarFather.instance.m_carArea.moveCar.wheelHL.transform.localRotation;
        run(0.1f);
        Quaternion after = CarFather.instance.m_carArea.moveCar.wheelHL.transform.localRotation;
        // For rotations about the local x axis alone, this is the sine of half the turn, so going
        // from 0° to 10° gives sin 5°, about 0.087.
        return before.w * after.x - before.x * after.w;
    }

    [Fact]
    public void playbackGlidesThroughTheTrackWithTheWheelsTurningAndStopsAtTheLastPoint()
    {
        start();
        login();
        open(0);
        Program.command("play");
        // At 20% of the clip the car rolls forward; by 70% it is reversing, with its heading at 20
        // degrees.
        runUntil(() => Record.instance.GetRatioOfReviewClip() >= 0.2f);
        Assert.True(spin() > 0);
        Assert.InRange(car().localPosition.z, 0.1f, 0.9f);
        runUntil(() => Record.instance.GetRatioOfReviewClip() >= 0.7f);
        Assert.True(spin() < 0);
        Assert.Equal(20, car().localEulerAngles.y, 1);
        // After the last point the wheels stop, and the car and camera rest at that point's
        // position, (0.1, 3).
        runUntil(() => !Record.instance.isPlaying);
        run(0.5f);
        Assert.Equal(0, spin());
        Assert.Equal(0.1f, car().localPosition.x, 3);
        Assert.Equal(3, car().localPosition.z, 3);
        Assert.Equal(3, CarCameraMove.instance.tf_moveByCar.localPosition.z, 3);

        // Play after the end starts over, so half a second in, the ratio is back at 0.1.
        Program.command("play");
        run(0.5f);
        Assert.Equal(0.1f, Record.instance.GetRatioOfReviewClip());
    }

    [Fact]
    public void playbackScreenFollowsPlaySeekSpeedPinchAndReturn()
    {
        start();
        login();
        open(0);
        var view = Program.viewPanel;
        run(0.1f);
        Assert.Same(view.PlaySprite, view.playerButtonImg.sprite);
        Program.command("play");
        run(0.1f);
        Assert.Same(view.PauseSprite, view.playerButtonImg.sprite);

        var readouts = new HashSet<string>();
        var wheelAngles = new List<float>();
        runUntil(() =>
        {
            // Readouts are gathered every frame; the first point's readout shows 3.600 km/h with
            // the wheel straight.
            readouts.Add(view.extraInfo.text);
            wheelAngles.Add(view.wheel.localEulerAngles.z);
            return !Record.instance.isPlaying;
        });
        Assert.Contains("项目：倒车入库\n时间：" + Record.instance.GetTime("1731632401") + "\n速度：3.600km/h\n方向盘：正向无转动\n", readouts);
        Assert.Contains(readouts, r => r.Contains("方向盘：右转0.85圈"));
        Assert.Contains(readouts, r => r.Contains("项目：侧方停车") && r.Contains("方向盘：左转0.51圈"));
        Assert.Contains(wheelAngles, a => System.Math.Abs(a - 54) < 0.5f);
        run(3.1f);
        // 3.1 seconds after playback ends, the slider sits at its end.
        Assert.Equal(1, view.processSlider.value);

        Program.command("seek 0.5");
        Assert.Equal(0.5f, Record.instance.GetRatioOfReviewClip());
        Program.command("speed 3");
        // Speeds 3 and 4 both give a 0.05 s frame interval.
        Assert.Equal(0.05f, Record.instance.PlayPreframe);
        Program.command("speed 4");
        Assert.Equal(0.05f, Record.instance.PlayPreframe);

        Program.command("pinch 100");
        // Pinching narrows or widens the field of view, which stays between 30 and 90 for both
        // cameras.
        Assert.Equal(59, CarCameraMove.instance.mapCamera.fieldOfView, 3);
        Program.command("pinch 5000");
        Assert.Equal(30, CarCameraMove.instance.mapCamera.fieldOfView);
        Program.command("pinch -9000");
        Assert.Equal(90, CarCameraMove.instance.mapCamera.fieldOfView);
        Assert.Equal(90, CarCameraMove.instance.carCamera.fieldOfView);

        Program.command("play");
        // Going back while playing stops playback, and the next record opens with its own heading
        // of 180.
        Program.command("back");
        Assert.False(Record.instance.isPlaying);
        Assert.True(Program.recordPanel.gameObject.activeSelf);
        Assert.False(view.gameObject.activeSelf);
        open(1);
        Assert.Equal(180, car().localEulerAngles.y, 3);
    }
}
