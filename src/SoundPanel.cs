/*
 * Fills the two sliders from PlayerPrefs when the panel is shown and pushes slider changes
 * straight into AudioScript's levels. It writes them back to PlayerPrefs only when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundPanel : MonoBehaviour
{
    public Slider bgmSlider;
    public Slider sfxSlider;

    void OnEnable()
    {
        // A missing key reads as 0.
        bgmSlider.value = PlayerPrefs.GetFloat("BGM");
        sfxSlider.value = PlayerPrefs.GetFloat("SFX");
    }

    public void OnSliderValueChange()
    {
        AudioScript.BGM_LEVEL = bgmSlider.value;
        AudioScript.SFX_LEVEL = sfxSlider.value;
    }

    public void OK_Bttn()
    {
        Debug.Log("Saved BGM: " + bgmSlider.value);
        Debug.Log("Saved SFX: " + sfxSlider.value);

        PlayerPrefs.SetFloat("BGM", bgmSlider.value);
        PlayerPrefs.SetFloat("SFX", sfxSlider.value);
    }
}
