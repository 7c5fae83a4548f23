// The start: the host's part, that is the Unity player and the native phone app around it. It
// builds in code the scenes that the Unity editor would lay out (art is a blank placeholder), runs
// frames in real time and reads one command a line on standard input, each one thing that the phone
// app or the user does; after each it prints what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The panel and error-text fields are set only when the scene registered as "Game" is built, so
/// screen and the panel commands need that scene to exist.
/// </summary>
public static class Program
{
    public static RecordPanel recordPanel;
    public static LoadPanel loadPanel;
    public static RecordViewPanel viewPanel;
    public static Text errorText;

    /// <summary>
    /// Real elapsed time, shared by frame pacing and the wait command.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Starts at zero, so the first frame's deltaTime is the time since the stopwatch started.
    /// </summary>
    static double lastFrame;

    static void Main()
    {
        // The start scene's objects are active when their components are added, and the first
        // frame then runs their Start.
        buildStartScene();
        frame();
        // Standard input is read on a background thread so the main thread keeps running frames
        // while no line is waiting; CompleteAdding at end of input lets IsCompleted turn true once
        // every queued line has been taken.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Host.quit && !lines.IsCompleted)
        {
            // With no command queued the loop just runs one frame, so the scene keeps animating
            // between commands.
            if (!lines.TryTake(out string line))
            {
                frame();
                continue;
            }
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // For example "wait 2" runs frames until two seconds of real time have passed, or
            // until the player quits; the invariant culture makes "0.5" parse the same in every
            // locale, and a number that does not parse throws and ends the program.
            if (words.Length == 2 && words[0] == "wait")
            {
                double end = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
                while (clock.Elapsed.TotalSeconds < end && !Host.quit)
                {
                    frame();
                }
            }
            else
            {
                command(line);
            }
            // Every line, including wait and unknown commands, is echoed and followed by the
            // screen as it stands afterwards.
            Console.WriteLine("> " + line + "\n" + screen());
        }
    }

    /// <summary>One frame of the player, paced in real time.</summary>
    static void frame()
    {
        double now = clock.Elapsed.TotalSeconds;
        // deltaTime is the real time since the previous frame, sleep included, so game time
        // follows the wall clock: frames at 1.000 s and 1.020 s give runFrame(0.02).
        Host.runFrame((float)(now - lastFrame));
        lastFrame = now;
        // The 15 ms sleep keeps the loop near 60 frames a second at most.
        Thread.Sleep(15);
    }

    /// <summary>The first scene: the record player, the phone app's two hand-over objects and the UI sounds.</summary>
    public static void buildStartScene()
    {
        // SceneManager.LoadSceneAsync("Game") calls this builder.
        Host.registerScene("Game", buildGameScene);
        var main = new GameObject("Main");
        main.AddComponent<Record>();
        main.AddComponent<AndroidObject>();
        main.AddComponent<IosObject>();
        var audio = new GameObject("UIAudio");
        audio.AddComponent<AudioSource>();
        var sounds = audio.AddComponent<UIAudioManager>();
        // A clip's length is lengthSamples / frequency: 4410 / 44100 = 0.1 s for the click and
        // 22050 / 44100 = 0.5 s for gearOK.
        sounds.clickVoice = AudioClip.Create("click", 4410, 1, 44100, false);
        sounds.gearOKVoice = AudioClip.Create("gearOK", 22050, 1, 44100, false);
    }

    /// <summary>The "Game" scene: the site model, the cars, the cameras and the three panels.</summary>
    static void buildGameScene()
    {
        make("MapManager", null).AddComponent<MapManager>();
        var templates = make("Templates", null);
        // Children of this inactive object are inactive in the hierarchy, so the car models and
        // the row template get no Awake, Start or Update; only copies placed under an active
        // parent run.
        templates.SetActive(false);
        var cars = make("CarFather", null).AddComponent<CarFather>();
        cars.carModels.Add(makeCar("Car0", templates.transform));
        cars.carModels.Add(makeCar("Car1", templates.transform));

        var cameras = make("Cameras", null).AddComponent<CarCameraMove>();
        cameras.tf_moveByCar = make("MoveByCar", cameras.transform).transform;
        cameras.mapCamera = make("MapCamera", cameras.transform).AddComponent<Camera>();
        // The car camera hangs under MoveByCar, so moving that transform carries the car camera
        // while the map camera stays put.
        cameras.carCamera = make("CarCamera", cameras.tf_moveByCar).AddComponent<Camera>();

        var ui = make("UI", null).AddComponent<UIManager>();
        // UIManager and Program share this one Text, which starts hidden.
        ui.errorText = errorText = make("Error", ui.transform).AddComponent<Text>();
        errorText.gameObject.SetActive(false);

        // Each panel is a direct child of UI named by its p_name, because UIManager shows and
        // hides panels with transform.Find, which looks only at direct children.
        recordPanel = make(RecordPanel.p_name, ui.transform).AddComponent<RecordPanel>();
        recordPanel.uiList = make("List", recordPanel.transform).transform;
        recordPanel.buttonPrefab = make("RecordButton", templates.transform).AddComponent<RecordButton>();
        recordPanel.buttonPrefab.startTimeText = make("Start", recordPanel.buttonPrefab.transform).AddComponent<Text>();
        recordPanel.buttonPrefab.endTimeText = make("End", recordPanel.buttonPrefab.transform).AddComponent<Text>();
        recordPanel.buttonPrefab.typeText = make("Type", recordPanel.buttonPrefab.transform).AddComponent<Text>();

        var load = make(LoadPanel.p_name, ui.transform);
        // Deactivating before AddComponent keeps the panel's Awake and OnEnable from running until
        // it is first shown.
        load.SetActive(false);
        loadPanel = load.AddComponent<LoadPanel>();
        loadPanel.img_process = make("Process", load.transform).AddComponent<Image>();

        var view = make(RecordViewPanel.p_name, ui.transform);
        view.SetActive(false);
        viewPanel = view.AddComponent<RecordViewPanel>();
        viewPanel.processSlider = make("Slider", view.transform).AddComponent<Slider>();
        viewPanel.PlaySprite = new Sprite { name = "play" };
        viewPanel.PauseSprite = new Sprite { name = "pause" };
        viewPanel.playerButtonImg = make("PlayButton", view.transform).AddComponent<Image>();
        viewPanel.wheel = make("Wheel", view.transform).transform;
        viewPanel.extraInfo = make("Info", view.transform).AddComponent<Text>();
        viewPanel.drop = make("Speed", view.transform).AddComponent<Dropdown>();
        // The speed command sets drop.value and relies on this listener to reach OnChangeSpeed.
        viewPanel.drop.onValueChanged.AddListener(viewPanel.OnChangeSpeed);
    }

    /// <summary>
    /// Creates a named object under parent, or at the scene root when parent is null.
    /// </summary>
    static GameObject make(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Builds a car template: MovePoints and a Body with MoveCar, whose four wheels are RotateObj
    /// components turning about X.
    /// </summary>
    static CarArea makeCar(string name, Transform parent)
    {
        var car = make(name, parent).AddComponent<CarArea>();
        car.MovePoints = make("MovePoints", car.transform).transform;
        car.moveCar = make("Body", car.transform).AddComponent<MoveCar>();
        RotateObj wheel(string wheelName)
        {
            var w = make(wheelName, car.moveCar.transform).AddComponent<RotateObj>();
            w.isX = true;
            return w;
        }
        car.moveCar.wheelHL = wheel("HL");
        car.moveCar.wheelHR = wheel("HR");
        car.moveCar.wheelVL = wheel("VL");
        car.moveCar.wheelVR = wheel("VR");
        return car;
    }

    /// <summary>
    /// Rows are listed depth-first under uiList; a command's N is an index into this array.
    /// </summary>
    public static RecordButton[] rows() => recordPanel.uiList.GetComponentsInChildren<RecordButton>();

    /// <summary>
    /// A non-number or an index outside the list throws.
    /// </summary>
    static RecordButton row(string index) => rows()[int.Parse(index)];

    /// <summary>One thing that the phone app or the user does; a tap plays the click voice, as the scene's buttons do.</summary>
    public static void command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null;
        // Only the four tap commands play the click voice, and before acting, as a button press
        // would; hover, seek, speed and pinch stay silent.
        if (new[] { "open", "play", "back", "esc" }.Contains(words.FirstOrDefault()))
        {
            UIAudioManager.instance.playClickVoice();
        }
        switch (words.FirstOrDefault())
        {
            case "login":
                // With no phone number the [ContextMenu] method runs, as the editor's menu item
                // would; with one, the method that the native app calls runs.
                if (arg == null) menu(AndroidObject._Instance); else AndroidObject._Instance.LoginByAndroid(arg);
                break;
            case "ioslogin":
                if (arg == null) menu(IosObject._Instance); else IosObject._Instance.LoginByIOS(arg);
                break;
            case "hover":
                row(arg).OnPointerEnter(new PointerEventData());
                break;
            case "leave":
                row(arg).OnPointerExit(new PointerEventData());
                break;
            case "open":
                row(arg).OnClickRecordBtn();
                break;
            case "play":
                viewPanel.OnClickPlayButton();
                break;
            case "back":
                viewPanel.OnClickReturnButton();
                break;
            case "esc":
                recordPanel.OnClickEsc();
                break;
            case "seek":
                // The argument is a fraction, e.g. "seek 0.25"; setting value acts as dragging the
                // slider.
                viewPanel.processSlider.value = float.Parse(arg, CultureInfo.InvariantCulture);
                break;
            case "speed":
                viewPanel.drop.value = int.Parse(arg);
                break;
            case "pinch":
                // Two fingers start 100 + |pixels| apart and the second moves by pixels: "pinch
                // -30" starts 130 apart and ends 100 apart, a closing pinch. The two frames let
                // the code see the distance before and after, and clearing leaves later frames
                // with no fingers.
                float pixels = float.Parse(arg, CultureInfo.InvariantCulture), apart = 100 + Math.Abs(pixels);
                Host.touches.Add(new Touch { position = new Vector2(0, 0) });
                Host.touches.Add(new Touch { position = new Vector2(apart, 0) });
                frame();
                Host.touches[1] = new Touch { position = new Vector2(apart + pixels, 0) };
                frame();
                Host.touches.Clear();
                break;
            default:
                // An empty or unknown line lands here.
                Console.WriteLine("commands: login [PHONE], ioslogin [PHONE], wait SECONDS, hover N, leave N, open N, play, back, esc, seek FRACTION, speed INDEX, pinch PIXELS");
                break;
        }
    }

    /// <summary>The editor's 登录 menu item: the method marked [ContextMenu].</summary>
    static void menu(MonoBehaviour target)
    {
        // The first method carrying ContextMenu is invoked; none throws InvalidOperationException,
        // and with several, the reflection order decides.
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.GetCustomAttribute<ContextMenu>() != null).Invoke(target, null);
    }

    /// <summary>
    /// Turns a 0–360 angle into -180..180: 350 gives -10, 180 stays 180.
    /// </summary>
    static float signed(float angle) => angle > 180 ? angle - 360 : angle;

    public static string screen()
    {
        var s = new StringBuilder();
        if (recordPanel.gameObject.activeSelf)
        {
            s.AppendLine("[记录列表]");
            RecordButton[] list = rows();
            for (int i = 0; i < list.Length; i++)
            {
                // Only exact white and gray have names; any other color prints as unlit.
                Color color = list[i].typeText.color;
                s.AppendLine($"  {i}: {list[i].startTimeText.text} - {list[i].endTimeText.text} {list[i].typeText.text} ({(color == Color.white ? "white" : color == Color.gray ? "gray" : "unlit")})");
            }
        }
        if (loadPanel.gameObject.activeSelf)
        {
            s.AppendLine($"[加载] {loadPanel.img_process.fillAmount:0.00}");
        }
        if (viewPanel.gameObject.activeSelf)
        {
            // The view panel shows the body of CarFather's current area, so that area must be set
            // while the panel is active.
            MoveCar body = CarFather.instance.m_carArea.moveCar;
            Transform car = body.transform;
            // "pause" or "play" names the sprite the play button shows, not the playback state.
            s.AppendLine($"[回放] {(viewPanel.playerButtonImg.sprite == viewPanel.PauseSprite ? "pause" : "play")} sprite, slider {viewPanel.processSlider.value:0.00}, wheel image {signed(viewPanel.wheel.localEulerAngles.z):0.0}°");
            s.Append(viewPanel.extraInfo.text);
            // Only x and z are printed, the ground-plane position; height is left out.
            s.AppendLine($"  car at ({car.localPosition.x:0.00}, {car.localPosition.z:0.00}) heading {car.localEulerAngles.y:0.0}°, front wheel {signed(body.wheelHL.transform.localEulerAngles.x):0.0}°");
            s.AppendLine($"  field of view {CarCameraMove.instance.mapCamera.fieldOfView:0.0}° / {CarCameraMove.instance.carCamera.fieldOfView:0.0}°");
        }
        if (errorText.gameObject.activeSelf)
        {
            s.AppendLine("[错误] " + errorText.text);
        }
        s.AppendLine(UIAudioManager.instance.getIsPlaying() ? "[声音] playing" : "[声音] -");
        return s.ToString();
    }
}
