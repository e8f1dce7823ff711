/*
 * Runs the example program as a separate dotnet process, typing taps on its standard input when an
 * awaited console line appears. The tests then check what it printed and what it left under its
 * device folder. Start builds the process and the device paths. StartPageTests covers what the
 * start page shows for each board answer, SerialManager's key rules and LibAES256 round trips, and
 * PageTests walks from the start page through the notice to the serial, install and end pages.
 * Every test that runs the program makes its own device folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// Each test runs the start (example/) as a user does, on a device folder of its own, and taps when a line shows.
public static class Start
{
    public static string NewDevice() => Directory.CreateTempSubdirectory("updater-test").FullName;

    public static string Ats(string device) => device + "/storage/emulated/0/ATS";

    // Waits for each line in turn, then types its tap; a last tap of null leaves the app running, and it is ended.
    public static string Run(string device, string[] args, params (string waitFor, string tap)[] steps)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // Runs Example.dll from the test output folder, passing the board's version and key as
        // arguments.
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        foreach (string arg in args) info.ArgumentList.Add(arg);
        // Program reads this variable, so the app's storage and the ATS folder fall under this
        // test's device folder.
        info.Environment["UPDATER_DEVICE"] = device;
        using Process process = Process.Start(info);
        using System.Threading.Timer guard = new System.Threading.Timer(_ => process.Kill(), null, 60000, -1);
        StringBuilder output = new StringBuilder();
        // from marks the end of the last match, so a step that waits for text seen before needs a
        // new occurrence; ToSerialPage waits for "Notice: shown" twice, and the second must come
        // after the first.
        int from = 0;
        foreach ((string waitFor, string tap) in steps)
        {
            while (output.ToString().IndexOf(waitFor, from) < 0)
            {
                string line = process.StandardOutput.ReadLine();
                // A null line means the output has ended, because the program exited or the
                // 60-second guard killed it, and the failure message carries everything printed so
                // far.
                Assert.True(line != null, "never shown: " + waitFor + "\n" + output);
                output.Append(line).Append('\n');
            }
            from = output.ToString().IndexOf(waitFor, from) + waitFor.Length;
            if (tap != null) process.StandardInput.WriteLine(tap);
        }
        // When the last tap is null the app is still running, so it is killed; otherwise it must
        // end by itself and exit with code 0, which is checked only in that case.
        if (steps[^1].tap == null) process.Kill();
        output.Append(process.StandardOutput.ReadToEnd());
        process.WaitForExit();
        if (steps[^1].tap != null) Assert.True(process.ExitCode == 0, "not ended by itself\n" + output);
        return output.ToString();
    }

    /// <summary>
    /// The text read back is trimmed of trailing NUL characters before it is compared.
    /// </summary>
    public static string StoredSerial(string device) => new LibAES256().Read(Ats(device) + "/serial.txt").TrimEnd('\0');
}

public class StartPageTests
{
    [Fact]
    public void StartShowsTheBoardUnpacksTheSensorDllsAndExitEnds()
    {
        string device = Start.NewDevice();
        string sensorDll = device + "/storage/emulated/0/Android/data/Sensor_Dll";
        // The second run finds the files left by the first, so unpacking must succeed again with
        // Placeholder.dll already present.
        for (int start = 0; start < 2; start++)
        {
            string output = Start.Run(device, ["1.0.3", "AB12CD34EF5678"], ("ExitButton: shown", "exit"));
            Assert.Contains("Version: SERIAL VER : 1.0.3", output);
            Assert.Contains("Key: SERIAL KEY : \nAB12CD34EF5678", output);
            Assert.DoesNotContain("Exception", output);
            Assert.True(File.Exists(sensorDll + "/Placeholder.dll"));
            Assert.False(File.Exists(sensorDll + "/SensorDll.zip"));
        }
    }

    /// <summary>
    /// No key gives IS NULL; an 8-character key fails the 14-character rule and gives IS ERROR; no
    /// arguments leave the board silent and give NotConnect.
    /// </summary>
    [Theory]
    [InlineData("Key: SERIAL KEY IS NULL", "1.0.3")]
    [InlineData("Key: SERIAL KEY IS ERROR\n\n\nSERIAL KEY : AB12CD34", "1.0.3", "AB12CD34")]
    [InlineData("NotConnect: shown")]
    public void StartPageShowsWhatTheBoardGave(string shown, params string[] board)
    {
        Assert.Contains(shown, Start.Run(Start.NewDevice(), board, ("ExitButton: shown", "exit")));
    }

    [Fact]
    public void SerialManagerRules()
    {
        SerialManager serialManager = new SerialManager();
        Assert.False(serialManager.oldSerialBoard);
        // "\r" is trimmed away. With a version and no key the board counts as old.
        serialManager.ReceiveData("VER:1.0.3\r");
        Assert.Equal("1.0.3", serialManager.serialVer);
        Assert.True(serialManager.oldSerialBoard);
        Assert.False(serialManager.errorKey);
        // This 15-character key ends in K, the length a K needs, so it is no error.
        serialManager.ReceiveData("KEY:AB12CD34EF5678K");
        Assert.False(serialManager.oldSerialBoard);
        Assert.False(serialManager.errorKey);
        // Only 14 characters with a K, so errorKey is true.
        serialManager.ReceiveData("KEY:AB12CD34EF567K");
        Assert.True(serialManager.errorKey);
    }

    [Fact]
    public void WhatEitherWriteWritesReadsBack()
    {
        string path = Path.GetTempFileName();
        LibAES256 aes = new LibAES256();
        aes.Write(path, Encoding.UTF8.GetBytes("hello bytes"));
        Assert.Equal("hello bytes", aes.Read(path).TrimEnd('\0'));
        // The string is longer than the earlier bytes, so reading back checks that the shorter old
        // content leaves nothing behind.
        aes.Write(path, "a text of more than one block");
        Assert.Equal("a text of more than one block", aes.Read(path).TrimEnd('\0'));
    }
}

public class PageTests
{
    /// <summary>
    /// Backs out of the notice once, then starts again and accepts. The runs using this give only a
    /// version, while the install test, given a key as well, expects the serial page never to show.
    /// </summary>
    static readonly (string, string)[] ToSerialPage =
        [("ExitButton: shown", "start"), ("Notice: shown", "back"), ("Notice: hidden", "start"), ("Notice: shown", "ok")];

    [Fact]
    public void ALowerCaseSerialIsUpperCasedAndStored()
    {
        string device = Start.NewDevice();
        // Typed in lower case, the serial must reach both the label and serial.txt in upper case.
        string output = Start.Run(device, ["1.0.3"], [.. ToSerialPage, ("SerialInputPage: shown", "ab12cd34ef5678"),
            ("The serial number was entered correctly.", null), ("InstallDeletePage: shown", null)]);
        Assert.Contains("SerialNumber: AB12CD34EF5678", output);
        Assert.Equal("AB12CD34EF5678", Start.StoredSerial(device));
    }

    [Fact]
    public void ASerialWithAKWaitsForItsFifteenthCharacter()
    {
        string device = Start.NewDevice();
        // With a K, 14 characters are not enough, so the page stays until "x" makes the fifteenth.
        Start.Run(device, ["1.0.3"], [.. ToSerialPage, ("SerialInputPage: shown", "ab12cd34ef567k"),
            ("SerialNumber: AB12CD34EF567K", "x"), ("InstallDeletePage: shown", null)]);
        Assert.Equal("AB12CD34EF567KX", Start.StoredSerial(device));
    }

    [Fact]
    public void EnterSubmitsWhatWasTypedAndNextOnAnEmptyFieldChangesNothing()
    {
        string device = Start.NewDevice();
        // An empty waitFor matches at once, since IndexOf("", from) returns from, so "ab12" is
        // typed right after the "next" tap.
        string output = Start.Run(device, ["1.0.3"], [.. ToSerialPage, ("SerialInputPage: shown", "next"), ("", "ab12"),
            ("SerialNumber: AB12", "enter"), ("InstallDeletePage: shown", null)]);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal("AB12", Start.StoredSerial(device));
    }

    [Fact]
    public void InstallEndsWithTheLaunchOfTheUpdate()
    {
        // The package named in the launch is the last segment of testSMTPath, as UpdateRun takes
        // it.
        string package = Path.GetFileName(new PathManager().testSMTPath);
        string output = Start.Run(Start.NewDevice(), ["1.0.3", "AB12CD34EF5678"],
            ("ExitButton: shown", "start"), ("Notice: shown", "ok"), ("InstallDeletePage: shown", "install"));
        // The countdown must run from 4 down to 0 on consecutive lines right after the end page
        // shows.
        Assert.Contains("EndPage: shown\nCountdown: 4\nCountdown: 3\nCountdown: 2\nCountdown: 1\nCountdown: 0\n", output);
        // The stub names each returned Android object after its call text, so the launch intent's
        // name ends in "))" inside startActivity's argument.
        Assert.Contains(".getLaunchIntentForPackage(" + package + "))", output);
        Assert.Contains("currentActivity.startActivity(", output);
        Assert.DoesNotContain("SerialInputPage: shown", output);
    }
}
