/*
 * Builds, once in Awake, the folder and file paths that other pages read through the static
 * instance. Relative folder names come from a JSON resource that is decrypted with
 * LibAES256.ReadText. They are appended to a root four directory levels above persistentDataPath.
 * The serial file is a fixed name under the ATS folder, and the sensor library folder is a fixed
 * name two levels above persistentDataPath.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PathManager : MonoBehaviour
{
    public static PathManager instance;

    private JObject atsPathJObject;
    //Master Path
    public string atsFolderPath;
    public string atsIconFolderPath;

    public string atsTempFolderPath;
    public string atsPackageFolderPath;
    public string atsLogFolderPath;

    public string atsbinFilePath;


    public string sensorDllPath;

    public string serialTextPath;

    public string testSMTPath="/storage/emulated/0/Android/data/com.fentador.smt";
    public string testSMTIconPath = "/storage/emulated/0/Android/data/com.fentador.smt/Icon";

    private void Awake()
    {
        // SINGLE-TON
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        atsPathJObject = JObject.Parse(LoadResourceTextfile("FolderPath"));

        // A missing JSON key gives a null token, which concatenates as nothing and leaves the path
        // equal to the prefix.
        atsFolderPath = PathForDocumentsFile() + atsPathJObject["ATS"];

        atsbinFilePath = atsFolderPath + atsPathJObject["Atsbin"];


        atsIconFolderPath = atsFolderPath + atsPathJObject["AtsIcon"];

        atsPackageFolderPath = atsFolderPath + atsPathJObject["AtsPackage"];

        atsTempFolderPath = atsFolderPath + atsPathJObject["AtsTemp"];

        atsLogFolderPath = atsFolderPath + atsPathJObject["AtsLog"];

        serialTextPath = atsFolderPath+"/serial.txt";

        string temp = Application.persistentDataPath;
        // Two cuts at the last '/' turn /r/x/y/files into /r/x, which gives /r/x/Sensor_Dll.
        temp = temp.Substring(0, temp.LastIndexOf('/'));
        temp = temp.Substring(0, temp.LastIndexOf('/'));
        sensorDllPath = temp + "/Sensor_Dll";
    }

    /// <summary>
    /// Each cut needs another '/' in the path. With fewer than four separators, LastIndexOf returns
    /// -1 and Substring throws.
    /// </summary>
    public string PathForDocumentsFile()
    {
        //Android/data/com.Fentador.smt/files
        string path = Application.persistentDataPath;
        //Android/data/com.Fentador.smt
        path = path.Substring(0, path.LastIndexOf('/'));
        //Android/data
        path = path.Substring(0, path.LastIndexOf('/'));
        //Android
        path = path.Substring(0, path.LastIndexOf('/'));
        //0
        path = path.Substring(0, path.LastIndexOf('/'));
        return path;
    }

    private string LoadResourceTextfile(string path)
    {
        // Strips a .json extension because Resources.Load takes asset names without extensions.
        return LibAES256.ReadText(Resources.Load<TextAsset>(path.Replace(".json", "")).bytes);
    }

}
