using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sound on/off toggle that swaps its icon and mutes or unmutes through SoundManager.
/// </summary>
public class SwitchSoundToggle : MonoBehaviour
{
    [SerializeField]
    private Toggle _toggle;

    [SerializeField]
    private Sprite s_isOnSound;

    [SerializeField]
    private Sprite s_noSound;

    private void Start()
    {
        // The kept SoundManager sets only the first scene's toggle; each later one reads the saved state.
        SetToggleActive(PlayerPrefs.GetInt(StringClass.MUTED_GAME) == 0);
    }

    public void SetToggleActive(bool isOn)
    {
        _toggle.isOn = isOn;
        // Called directly because setting isOn to its current value does not fire change
        // listeners.
        ToggleChange();
    }

    public void ToggleChange()
    {
        if (_toggle.isOn)
        {
            _toggle.image.sprite = s_isOnSound;
            // Needs SoundManager.instance to exist already, or it throws.
            SoundManager.instance.UnMute();
        }
        else
        {
            _toggle.image.sprite = s_noSound;
            SoundManager.instance.Mute();
        }
    }
}
