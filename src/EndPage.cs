/*
 * Counts down five one-second ticks on screen once the end page is enabled. It then disconnects
 * the shared native UART instance and stops its serial check, waits 0.3 seconds, and calls
 * Application.Quit followed by the package manager's UpdateRun.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndPage : MonoBehaviour
{
    [SerializeField] Text countdownText;
    [SerializeField] PackageManager packageManager;
    [SerializeField] Text infoText;

    string test = "The update has been completed.\r\nAfter 5 seconds, the update screen will appear and the update will proceed.\r\n\r\n업데이트가 완료되었습니다.\r\n5초 뒤 업데이트 화면이 나오고\r\n업데이트 진행됩니다.";
    string test2 = "The update has been completed.\r\nAfter 5 seconds, SMT will reboot and start updating.\r\n\r\n업데이트가 완료되었습니다.\r\n5초 뒤 SMT가 재부팅 후 업데이트를 시작합니다.";

    /// <summary>
    /// Decremented once per tick, so across the five ticks the label shows 4, 3, 2, 1 and then 0.
    /// </summary>
    float maximumTime = 5;

    private void OnEnable()
    {
        StartCoroutine(CheckTime());
    }
     IEnumerator CheckTime()
    {
        float time = 0;
        do
        {
            yield return new WaitForSeconds(1);
            time += 1;
            maximumTime -= 1;
            countdownText.text = maximumTime.ToString();
        } while (time < 5);
        // The link is closed and serial checking stopped before the short wait and the quit call.
        NativeInternaluart.Instance.Disconnect();
        NativeInternaluart.Instance.StopSerialCheck(true);

        yield return new WaitForSeconds(0.3f);

        Application.Quit();
        packageManager.UpdateRun();
    }
}
