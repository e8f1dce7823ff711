/*
 * Collects a serial number, saves it encrypted to the serial file path and then moves the updater
 * to delete/install. Entry ends either on Enter through an end-edit listener, which is added on
 * enable and removed on disable, or automatically once the upper-cased text reaches the length
 * limit. NextBtnClik writes the file and starts a spinner and SerialCheck. SerialCheck hides the
 * input, reports the result after 1.5 seconds and changes state 1.5 seconds later.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SerialInputPage : MonoBehaviour
{
    [SerializeField] GameObject serialInputPage;
    [SerializeField] Text serialNumberText;
    [SerializeField] InputField inputField;
    [SerializeField] GameObject loadingAni;
    [SerializeField] Text infoText;
    [SerializeField] GameObject clickBtn;


    int serialLimit = 14;
    bool stopLoop = false;
    private void OnEnable()
    {
        inputField.Select();
        inputField.onEndEdit.AddListener(HandleEnterKey);
    }

    void HandleEnterKey(string text)
    {
        // onEndEdit also fires when the field loses focus, so this key check limits submission to
        // an actual Enter press.
        if ((Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)))
        {
            NextBtnClik();
        }
    }

    public void OnInputValueChange(InputField inputField)
    {
        string upperText = inputField.text.ToUpper();
        inputField.SetTextWithoutNotify(upperText);

        // A serial containing K may have 15 characters and any other 14, so typing the 14th
        // character of ABC12345678901 submits at once.
        if (upperText.Contains("K") || upperText.Contains("k"))
        {
            serialLimit = 15;
        }
        else
        {
            serialLimit = 14;
        }

        if (inputField.text.Length == serialLimit)
        {
            NextBtnClik();
        }
    }

    private void OnDisable()
    {
        // InputField의 onEndEdit 이벤트에서 핸들러 메서드 제거
        inputField.onEndEdit.RemoveListener(HandleEnterKey);
    }





    // 다음 버튼 클릭 시 실행되는 메서드
    public void NextBtnClik()
    {
        // The value comes from the display Text rather than the InputField, and an empty value
        // does nothing.
        string temp = serialNumberText.text;
        if (temp == "")
            return;
        if (!Directory.Exists(PathManager.instance.atsFolderPath))
        {
            Directory.CreateDirectory(PathManager.instance.atsFolderPath);
        }
        new LibAES256().Write(PathManager.instance.serialTextPath, temp);
        StartCoroutine(LoadingAni(loadingAni));
        StartCoroutine(SerialCheck());
    }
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


    IEnumerator SerialCheck()
    {
        bool isFileOk = false;
        inputField.gameObject.SetActive(false);
        clickBtn.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        if (File.Exists(PathManager.instance.serialTextPath))
        {
            isFileOk = true;
        }

        if (isFileOk)
        {
            infoText.text = "The serial number was entered correctly.\r\n\r\n시리얼이 정상적으로 입력되었습니다.";
        }
        else
        {
            infoText.text = "asdf.\r\n\r\nasdf.";
        }

        yield return new WaitForSeconds(1.5f);
        // Setting stopLoop ends the spinner coroutine on its next frame, just before the page is
        // hidden and the state advances.
        stopLoop = true;
        serialInputPage.SetActive(false);
        // Change GameManagerState
        GameManager.instance.updaterState = GameManager.UpdaterState.DELETEINSTALL;
    }
}
