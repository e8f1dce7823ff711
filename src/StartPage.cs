/*
 * On start, unpacks the bundled sensor library archive. It then sends five Q and five S commands
 * over the native UART, half a second apart, while a spinner turns. After those 5 seconds it reads
 * SerialManager's serialVer, serialKey and errorKey and shows either a not-connected message or
 * the version and key status, then reveals the exit button. Quit disconnects the UART before
 * quitting, and OnApplicationQuit tells SerialManager to exit.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StartPage : MonoBehaviour
{
    [SerializeField] Text waitText;
    [SerializeField] Text versionText;
    [SerializeField] Text keyText;
    [SerializeField] Text notConnectText;
    [SerializeField] GameObject loadingAni;
    [SerializeField] GameObject exitButton;
    bool stopLoop = false;
    void Start()
    {
        // Serial Input Page 에서도 GetVer 할 수 있게 StartPage Object 에서 Coroutine 실행
        StartCoroutine(LoadingAni(loadingAni));
        StartCoroutine(SendVerCheck());
    }
    public void StartBtnClick()
    {

    }
    public IEnumerator SendVerCheck()
    {
       
        // The archive is unpacked synchronously before the first command, so a slow extraction
        // delays the polling.
        MoveSensorDllFolder();
        // Q Send
        for (int i = 0; i < 5; i++)
        {
            NativeInternaluart.Instance.SendData("Q\n");
            yield return new WaitForSeconds(0.5f);
        }

        // S Send
        for (int i = 0; i < 5; i++)
        {
            NativeInternaluart.Instance.SendData("S\n");
            yield return new WaitForSeconds(0.5f);
        }

        stopLoop = true;
        StopCoroutine(LoadingAni(loadingAni));
        // Not connected means an empty version, an empty key and no key error; if any one of these
        // is present, the details are shown instead.
        if (SerialManager.Instance.serialVer == "" && SerialManager.Instance.serialKey == "" && !SerialManager.Instance.errorKey)
        {
            notConnectText.gameObject.SetActive(true);
            versionText.gameObject.SetActive(false);
            keyText.gameObject.SetActive(false);
        }
        else
        {
            versionText.text = "SERIAL VER : " + SerialManager.Instance.serialVer;
            // The key line has three cases: an empty key without error shows a null message,
            // errorKey shows the key under an error label even when empty, and otherwise the key
            // is shown.
            if (SerialManager.Instance.serialKey == "" &&!SerialManager.Instance.errorKey)
            {
                keyText.text = "SERIAL KEY IS NULL";
            }
            else if(SerialManager.Instance.errorKey)
            {
                keyText.text = "SERIAL KEY IS ERROR\r\n\r\r\nSERIAL KEY : "+ SerialManager.Instance.serialKey;
            }
            else
            {
                keyText.text = "SERIAL KEY : \r\n" + SerialManager.Instance.serialKey;
            }
            notConnectText.gameObject.SetActive(false);
            versionText.gameObject.SetActive(true);
            keyText.gameObject.SetActive(true);
        }

        loadingAni.SetActive(false);
        waitText.gameObject.SetActive(false);
        exitButton.SetActive(true);
    }
    #region LoadingAni
    IEnumerator LoadingAni(GameObject gameObject)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        while (!stopLoop)
        {
            yield return null;
            gameObject.transform.Rotate(0, 0, -120 * Time.deltaTime);
        }
    }
    #endregion


    #region MoveSensorDllToPara
    void MoveSensorDllFolder()
    {
        // The zip's raw bytes come from a TextAsset in Resources and are written out and unpacked
        // on every start, and then the temporary zip is deleted.
        byte[] zip = Resources.Load<TextAsset>("SensorDll/SensorDll").bytes;

        string zipFilePath = "SensorDll.zip";
        // Backslashes from Path.Combine are replaced so the destination path uses only '/'.
        string destination = Path.Combine(PathManager.instance.sensorDllPath, zipFilePath).Replace('\\', '/');

        if (!Directory.Exists(PathManager.instance.sensorDllPath))
        {
            Directory.CreateDirectory(PathManager.instance.sensorDllPath);
        }

        File.WriteAllBytes(destination, zip);
        PackageZip packageZip = new PackageZip();
        packageZip.UnZipFile(destination, PathManager.instance.sensorDllPath);
        File.Delete(destination);
    }
    #endregion



    //QUIT
    public void Quit()
    {
        // Serial Thread가 종료돼야 Quit 함수 종료됨
        NativeInternaluart.Instance.Disconnect();
        Application.Quit();
    }

    private void OnApplicationQuit()
    {
        SerialManager.Instance.SerialExit();
    }

}
