using UnityEngine;

public class PackageManager : MonoBehaviour
{
    // Hands over to the main app's update: launches the app whose package is the last folder of testSMTPath.
    public void UpdateRun()
    {
        string path = PathManager.instance.testSMTPath;
        string packageName = path.Substring(path.LastIndexOf('/') + 1);

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
        currentActivity.Call("startActivity", launchIntent);
    }
}
