/*
 * OK advances the updater state and hides this notice and the start page, while Back only hides
 * the notice.
 */
using System.IO;
using UnityEngine;

public class NoticePanel : MonoBehaviour
{
    [SerializeField] GameObject startPage;
    
    public void OKBtnClick()
    {
        // Serial entry is needed only for an old serial board that has no saved serial file.
        if (SerialManager.Instance.oldSerialBoard && !File.Exists(PathManager.instance.serialTextPath))
            GameManager.instance.updaterState = GameManager.UpdaterState.SERIALINPUT;
        else
            GameManager.instance.updaterState = GameManager.UpdaterState.DELETEINSTALL;
        gameObject.SetActive(false);
        // START TEXT AND BUTTON SETACTIVE FALSE
        startPage.SetActive(false);
    }

    public void BackBtnClick()
    {
        gameObject.SetActive(false);
    }
}
