using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the music across scenes. The first instance is kept; copies in later scenes destroy
/// themselves.
/// </summary>
public class AudioScript : MonoBehaviour
{
    public static float SFX_LEVEL;
    public static float BGM_LEVEL;

    // Clip 0 plays on the start and level-select screens, then one clip per chapter of 20 levels.
    public AudioClip[] clips;

    static AudioScript _instance;
    AudioSource audioSource;
    bool fading;

    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Full volume until the player saves other levels; stored so that SoundPanel shows the same.
        if (!PlayerPrefs.HasKey("BGM"))
            PlayerPrefs.SetFloat("BGM", 1.0f);
        if (!PlayerPrefs.HasKey("SFX"))
            PlayerPrefs.SetFloat("SFX", 1.0f);

        BGM_LEVEL = PlayerPrefs.GetFloat("BGM");
        SFX_LEVEL = PlayerPrefs.GetFloat("SFX");

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = clips[0];
        audioSource.volume = BGM_LEVEL;
        audioSource.Play();
    }

    void Update()
    {
        // Follows the sound panel's slider while no fade is running.
        if (!fading)
            audioSource.volume = BGM_LEVEL;
    }

    public void FadeOutAndTransition(int nextLevel, int currentLevel)
    {
        StartCoroutine(FadeTransition(ClipIndex(nextLevel), ClipIndex(currentLevel)));
    }

    int ClipIndex(int level)
    {
        // Level 0 and below are the start and level-select screens.
        if (level <= 0)
            return 0;
        return (level - 1) / 20 + 1;
    }

    IEnumerator FadeTransition(int nextClip, int currentClip)
    {
        fading = true;

        // Fades out over the half second LevelManager waits before the load.
        float time = 0f;
        while (time < 0.5f)
        {
            time += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(BGM_LEVEL, 0f, time / 0.5f);
            yield return null;
        }

        // The track starts again when it changes or when a game over stopped it.
        if (nextClip != currentClip || !audioSource.isPlaying)
        {
            audioSource.clip = clips[nextClip];
            audioSource.Play();
        }

        time = 0f;
        while (time < 0.5f)
        {
            time += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(0f, BGM_LEVEL, time / 0.5f);
            yield return null;
        }

        fading = false;
    }
}
