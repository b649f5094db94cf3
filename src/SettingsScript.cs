/*
 * Connects the settings panels to saved preferences: opening settings loads the stored flags into
 * the toggles, each change saves its flag as 1 or 0, and both back buttons return to gameplay.
 * GetComponent needs the GameController on this same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour
{
    public Toggle soundToggle;
    public Toggle musicToggle;
    public Button settingsBackButton;
    public Button howToPlayBackButton;

    private GameController gameController;

    void Start()
    {
        gameController = GetComponent<GameController>();
        gameController.settingsButton.onClick.AddListener(ShowSavedSettings);
        soundToggle.onValueChanged.AddListener(OnSoundToggled);
        musicToggle.onValueChanged.AddListener(OnMusicToggled);
        settingsBackButton.onClick.AddListener(ShowGamePlayPanel);
        howToPlayBackButton.onClick.AddListener(ShowGamePlayPanel);
    }

    private void ShowGamePlayPanel()
    {
        gameController.ShowPanel(Utils.PanelType.GamePlayPanel);
    }

    private void ShowSavedSettings()
    {
        // Without notify, loading neither writes the flags back nor rechecks the music; a key
        // never saved reads as 0, shown as off.
        soundToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(Utils.StaticStrings.Key_Sounds) == 1);
        musicToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(Utils.StaticStrings.Key_Music) == 1);
    }

    private void OnSoundToggled(bool isOn)
    {
        PlayerPrefs.SetInt(Utils.StaticStrings.Key_Sounds, isOn ? 1 : 0);
    }

    private void OnMusicToggled(bool isOn)
    {
        PlayerPrefs.SetInt(Utils.StaticStrings.Key_Music, isOn ? 1 : 0);
        gameController.CheckAndPlayBGMusic();
    }
}
