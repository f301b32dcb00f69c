/*
 * Restores and stores player settings in PlayerPrefs. Init loads the music volume into the slider
 * and reapplies the saved quality level, defaulting to Medium, while the change handlers save new
 * values. QualityLevelChanged maps Low, Medium and High to quality indices 0, 1 and 2 and marks
 * the matching button. The class also asks for confirmation before resetting progress and reports
 * a Play Games event result in msg.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPresenter : MonoBehaviour
{
    public Text msg;

    public Image QualityLowButton;
    public Image QualityMediumButton;
    public Image QualityHighButton;
    public Sprite RegularButtonSprite;
    public Sprite SelectedButtonSprite;

    public QualityLevel qualityLevel;
    public Slider musicVolumeSlider;

    public void Init()
    {
        if (PlayerPrefs.HasKey("musicVolume") && musicVolumeSlider != null)
        {
            var volumeValue = PlayerPrefs.GetFloat("musicVolume");
            musicVolumeSlider.value = volumeValue;
        }
        if (PlayerPrefs.HasKey("qualityLevel"))
        {
            qualityLevel = (QualityLevel)PlayerPrefs.GetInt("qualityLevel");
            // Reapplying the level also writes it back to PlayerPrefs and updates the buttons.
            QualityLevelChanged((int)qualityLevel);
        }
        else
        {
            QualityLevelChanged((int)QualityLevel.Medium);
        }
    }

    /// <summary>
    /// Only saves the slider value; nothing here changes playback volume.
    /// </summary>
    public void MusicVolumeChanged ()
    {
        if(musicVolumeSlider != null)
        {
            float vol = musicVolumeSlider.value;
            PlayerPrefs.SetFloat("musicVolume", vol);
        }
    }

    public void QualityLevelChanged (int level)
    {
        qualityLevel = (QualityLevel)level;
        PlayerPrefs.SetInt("qualityLevel", level);
        // Every button is reset to the regular sprite first, so only the chosen one ends up
        // selected; a level outside the three cases leaves all of them regular and the quality
        // setting unchanged.
        QualityLowButton.sprite = RegularButtonSprite;
        QualityMediumButton.sprite = RegularButtonSprite;
        QualityHighButton.sprite = RegularButtonSprite;
        switch (qualityLevel)
        {
            case QualityLevel.Low:
                QualityLowButton.sprite = SelectedButtonSprite;
                // The true argument also applies expensive changes such as anti-aliasing.
                QualitySettings.SetQualityLevel(0, true);
                break;
            case QualityLevel.Medium:
                QualityMediumButton.sprite = SelectedButtonSprite;
                QualitySettings.SetQualityLevel(1, true);
                break;
            case QualityLevel.High:
                QualityHighButton.sprite = SelectedButtonSprite;
                QualitySettings.SetQualityLevel(2, true);
                break;
        }
    }

    public void ResetProgress ()
    {
        var game = FindObjectOfType<GameLoader>();
        if(game == null)
        {
            return;
        }

        // ResetGame runs only if the player confirms.
        Services.Confirmation.Show("Are you sure you wish to permanently reset all your progress?", "Reset", game.ResetGame);
    }


    public void Welcome ()
    {
        msg.text = "welcome event pre call";
        // msg reports each step. The null-conditional skips a call when Events is null, and the
        // fetched result arrives in WelcomeCallback.
        PlayGamesPlatform.Instance.Events?.IncrementEvent(
            "YOUR_PLAY_GAMES_EVENT_ID", 1);
        msg.text = "fetching event data";
        PlayGamesPlatform.Instance.Events?.FetchEvent(
            DataSource.ReadCacheOrNetwork, "YOUR_PLAY_GAMES_EVENT_ID",
            WelcomeCallback);
    }

    private void WelcomeCallback(ResponseStatus status, IEvent @event)
    {
        msg.text = string.Format("Response status: {0} ", status);
        // Without an event, only the status is shown.
        if (@event == null)
        {
            return;
        }
        msg.text = string.Format("Response status: {0} count {1} desc:{2}  ", status, @event.CurrentCount, @event.Description);
    }
}
