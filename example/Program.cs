// The start: does the player's part. It builds the scene in code, starts the board stand-in with the version
// and key given (none for a board that answers nothing), and runs the frames; each line typed is a tap.
// dotnet run --project example -- VERSION KEY     (device folders under $UPDATER_DEVICE, else /tmp/updater-device)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    // Adds a script to an object with its serialized fields set, as the scene file would.
    static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : MonoBehaviour, new()
    {
        // Fields are set after AddComponent but before Player.Run, and the stub sends Awake and
        // OnEnable only once the scene is loaded, so every script already has its fields when it
        // wakes. A misspelled field name makes GetField return null, and SetValue then throws and
        // stops the start.
        T script = gameObject.AddComponent<T>();
        foreach ((string field, object value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        return script;
    }

    /// <summary>
    /// The object's name is what the Text stub prints before each text it is given, so the tests
    /// look for lines such as "Version: ..."; active false starts the label hidden.
    /// </summary>
    static Text Label(string name, GameObject parent, bool active = true) => new GameObject(name, parent, active).AddComponent<Text>();

    static void Main(string[] args)
    {
        string device = Environment.GetEnvironmentVariable("UPDATER_DEVICE") ?? Path.Combine(Path.GetTempPath(), "updater-device");
        // The app's storage sits under the device folder at the path it would have on the device,
        // so each run keeps its files there, and the tests look for them under the same layout.
        Application.persistentDataPath = Path.GetFullPath(device) + "/storage/emulated/0/Android/data/updater/files";
        // A missing argument becomes empty, and the board never answers a query whose value is
        // empty. With no arguments the board stays silent.
        Board board = new Board(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : "");
        // The port must name this pseudo-terminal before StartA builds the SerialPort, because
        // StartA reads portName only then.
        NativeInternaluart.Instance.portName = board.portName;

        // Of the pages, only StartPage begins shown; the notice and the later pages start hidden
        // until a script or a tap shows them.
        GameObject startPage = new GameObject("StartPage");
        GameObject notice = new GameObject("Notice", null, false);
        GameObject serialPage = new GameObject("SerialInputPage", null, false);
        GameObject installPage = new GameObject("InstallDeletePage", null, false);
        GameObject endPage = new GameObject("EndPage", null, false);

        GameManager gameManager = Add<GameManager>(new GameObject("GameManager"),
            ("installDeletePage", installPage), ("serialInputPage", serialPage), ("endPage", endPage));
        Add<PathManager>(new GameObject("PathManager"));
        PackageManager packageManager = Add<PackageManager>(new GameObject("PackageManager"));

        // ExitButton starts hidden, and the tests take its showing as the sign that the start page
        // has finished.
        GameObject exitButton = new GameObject("ExitButton", startPage, false);
        StartPage start = Add<StartPage>(startPage, ("waitText", Label("Wait", startPage)),
            ("versionText", Label("Version", startPage, false)), ("keyText", Label("Key", startPage, false)),
            ("notConnectText", Label("NotConnect", startPage, false)),
            ("loadingAni", new GameObject("StartLoading", startPage, false)), ("exitButton", exitButton));
        NoticePanel noticePanel = Add<NoticePanel>(notice, ("startPage", startPage));

        InputField inputField = new GameObject("SerialField", serialPage).AddComponent<InputField>();
        // textComponent must be set before anything is typed, since setting the field's text
        // writes it through to this label.
        inputField.textComponent = Label("SerialNumber", inputField.gameObject);
        GameObject nextButton = new GameObject("NextButton", serialPage);
        SerialInputPage serialInput = Add<SerialInputPage>(serialPage, ("serialInputPage", serialPage),
            ("serialNumberText", inputField.textComponent), ("inputField", inputField),
            ("loadingAni", new GameObject("SerialLoading", serialPage, false)), ("infoText", Label("SerialInfo", serialPage)),
            ("clickBtn", nextButton));
        // Each change of the field's text calls the page's handler, so a typed line calls it once
        // per character.
        inputField.onValueChanged.AddListener(_ => serialInput.OnInputValueChange(inputField));

        Add<EndPage>(endPage, ("countdownText", Label("Countdown", endPage)), ("packageManager", packageManager),
            ("infoText", Label("EndInfo", endPage)));

        // Each tap: the button that must be on screen for it, and what it does.
        Dictionary<string, (GameObject button, Action click)> taps = new Dictionary<string, (GameObject, Action)>
        {
            // A tap acts only while its button is active in the hierarchy, so "ok" and "back" do
            // nothing until the notice shows. "enter" puts Return among this frame's keys down,
            // which the frame loop clears at the frame's end, and then fires the field's
            // end-of-edit event with what was typed.
            ["start"] = (new GameObject("StartButton", startPage), () => { start.StartBtnClick(); notice.SetActive(true); }),
            ["ok"] = (new GameObject("OKButton", notice), noticePanel.OKBtnClick),
            ["back"] = (new GameObject("BackButton", notice), noticePanel.BackBtnClick),
            ["next"] = (nextButton, serialInput.NextBtnClik),
            ["install"] = (new GameObject("InstallButton", installPage), gameManager.InstallStartButton),
            ["exit"] = (exitButton, start.Quit),
            ["enter"] = (inputField.gameObject, () => { Input.keysDown.Add(KeyCode.Return); inputField.onEndEdit.Invoke(inputField.text); }),
        };

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        // Console lines are read on a background thread, so the frame loop never waits on input,
        // and the thread does not keep the process alive after Quit.
        new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) lines.Enqueue(line.Trim()); }) { IsBackground = true }.Start();
        Player.Run(() =>
        {
            // At most one line is taken per frame, so each tap's Start, Update and coroutine steps
            // run before the next tap.
            if (!lines.TryDequeue(out string line)) return;
            if (taps.TryGetValue(line, out var tap))
            {
                if (tap.button.activeInHierarchy) tap.click();
            }
            else
            {
                // Any other line is typed into the serial field one character at a time, and only
                // while the field is shown. For example, "ab12" sets the text to "a", "ab", "ab1"
                // and then "ab12". Lines are trimmed, so a blank line types nothing.
                foreach (char key in line)
                    if (inputField.gameObject.activeInHierarchy) inputField.text += key;
            }
        });
    }
}
