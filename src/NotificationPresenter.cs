/*
 * Shows a timed level-up popup. Levelup, subscribed to the profile's LevelGained event in Start,
 * fills the panel, records the time and plays effects at the player, and Update hides the panel
 * once duration seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPresenter : MonoBehaviour
{
    public GameObject MainPanel;
    public Text levelNumber;
    public Text message;
    public Image image;

    public float duration; //how long the message will stay

    float timeStamp;

    public AudioClipGroup LevelUpSound;
    public ParticleGroup LevelUpParticle;

    void Awake()
    {
        MainPanel.SetActive(false);
    }

    void Start()
    {
        Services.Profile.LevelGained += Levelup;
    }

    private void Update()
    {
        // With duration 3 and a level gained at 10s, the panel hides on the first frame after 13s;
        // another level-up in the meantime restarts the timer.
        if(Time.time > timeStamp + duration && MainPanel.activeSelf)
        {
            MainPanel.SetActive(false);
        }
    }

    void Levelup(PlayerSkill skill)
    {
        timeStamp = Time.time;
        image.sprite = skill.Icon;
        levelNumber.text = string.Format("{0}", skill.Level);
        message.text = string.Format("{0} level increased!", skill.Name);
        MainPanel.SetActive(true);

        if(FindObjectOfType<Player>() is Player player)
        {
            LevelUpSound?.Play(player.transform);
            LevelUpParticle?.Play(player.transform, Vector3.zero, 0);
        }
    }
}
