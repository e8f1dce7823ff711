/*
 * Holds the single GameManager instance and the updater's current UpdaterState, which other pages
 * assign to move between screens. Every frame, Update enables at most one of the serial input,
 * delete/install and end pages to match that state, and leaves all three off on the start page.
 * Awake also sets a 1080x1920 windowed resolution, keeps the screen awake, starts the native UART
 * instance and initialises its COM port.
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public UpdaterState updaterState = UpdaterState.STARTPAGE;

    [SerializeField] GameObject startPanel;
    [SerializeField] GameObject startBtn;
    [SerializeField] GameObject startText;
    [SerializeField] GameObject startLoadingImg;

    [SerializeField] GameObject failPanel;
    [SerializeField] GameObject failQuitBtn;

    [SerializeField] GameObject installDeletePage;
    [SerializeField] GameObject serialInputPage;
    [SerializeField] GameObject endPage;

    [SerializeField] GameObject loadingAni;


    bool stopLoop = false;
    Coroutine scanUsb;
    Coroutine timeLoop;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        Screen.SetResolution(1080, 1920, false);
        Screen.sleepTimeout=SleepTimeout.NeverSleep;
        Application.runInBackground = false;
        NativeInternaluart.Instance.StartA();

        NativeInternaluart.Instance.ComPortInit();
    }


    void Start()
    {
    }

    void Update()
    {
        serialInputPage.SetActive(updaterState == UpdaterState.SERIALINPUT);
        installDeletePage.SetActive(updaterState == UpdaterState.DELETEINSTALL);
        endPage.SetActive(updaterState == UpdaterState.END);
    }
    public void InstallStartButton()
    {
        // Jumping straight to END turns on the end page on the next Update, and that page's
        // OnEnable starts its countdown.
        updaterState = UpdaterState.END;
    }
    public void Quit()
    {
        Application.Quit();
    }
	
	#region LoadingAni
	/// <summary>
	/// Spins the given object clockwise at 120 degrees per second until stopLoop is set, so one
	/// full turn takes 3 seconds.
	/// </summary>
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

    public enum UpdaterState
    {
        STARTPAGE,
        DELETEINSTALL,
        SERIALINPUT,
        END
    }

}
