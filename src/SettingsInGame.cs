/*
 * Restores the master volume saved under "volume" onto the audio listener, a scrollbar and a
 * percent label, saves each change, and swaps a settings panel with the play button. Start must
 * run first, because the handlers use the objects it finds by hierarchy path.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsInGame : MonoBehaviour
{
    private Text uiTextValue;
    private Scrollbar uiSound;
    private Transform settings;
    private Transform playMenu;

    void Start()
    {
        playMenu = GameObject.Find("Menu").transform.Find("menuPlay").Find("playBanner").Find("playButton");
        settings = GameObject.Find("Menu").transform.Find("menuPlay").Find("playBanner").Find("settings");
        uiSound = settings.Find("sounds").GetComponent<Scrollbar>();
        uiTextValue = settings.Find("valueSound").GetComponent<Text>();
        // With nothing saved, the volume defaults to 1, which is full volume.
        AudioListener.volume = PlayerPrefs.GetFloat("volume", 1f);
        float v = PlayerPrefs.GetFloat("volume", 1f);
        uiSound.value = v;
        // The cast truncates, so 0.657 shows as 65%.
        uiTextValue.text = "sound : "+(int)(v*100)+"%";
    }

    public void changeVolume(float v)
    {
        AudioListener.volume = v;
        PlayerPrefs.SetFloat("volume", v);
        uiTextValue.text = "sound : " + (int)(v * 100) + "%";
    }

    public void exitApp()
    {
        Application.Quit();
    }

    public void activeUnactiveSettings()
    {
        // Showing one panel hides the other, so after each call exactly one of them is active.
        if (settings.gameObject.activeSelf)
        {
            settings.gameObject.SetActive(false);
            playMenu.gameObject.SetActive(true);
        }
        else
        {
            settings.gameObject.SetActive(true);
            playMenu.gameObject.SetActive(false);
        }
    }
}
