/*
 * Settings popup that copies the stored options from LocalDB into its sliders and toggles when
 * shown, and writes each control change straight back through LocalDB's update methods. Only the
 * two volume handlers also call saveAudioSet; the other handlers rely on their LocalDB setters
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Game settings
/// </summary>
public class SettingDlg : BasePopupUI
{
    public Slider musicSlider;
    public Slider soundSlider;
    public Toggle shakeToggle;
    public Toggle blurToggle;
    public Toggle qualityToggle;
    // Indexed by LocalDB.ControlMode and by LocalDB.camMode.
    public Toggle[] controlToggles;
    public Toggle[] camToggles;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        // Each setter fires its handler, which stores the same value again.
        musicSlider.value = LocalDB.musicVolume;
        soundSlider.value = LocalDB.soundVolume;
        shakeToggle.isOn = LocalDB.shockState;
        blurToggle.isOn = LocalDB.blurState;
        qualityToggle.isOn = LocalDB.isHightQuality();
        // The toggle arrays are indexed directly by the stored modes, so a stored value outside an
        // array throws IndexOutOfRangeException here, and the camera toggle below is then never
        // set.
        controlToggles[(int)LocalDB.controlMode].isOn = true;
        camToggles[LocalDB.camMode].isOn = true;
    }

    public void onMusicVolume(float vol)
    {
        LocalDB.updateMusicVol(vol);
        LocalDB.saveAudioSet();
    }

    public void onSoundVolume(float vol)
    {
        LocalDB.updateSoundVol(vol);
        LocalDB.saveAudioSet();
    }

    public void onShake(bool state)
    {
        LocalDB.updateShockState(state);
    }

    public void onBlur(bool state)
    {
        LocalDB.updateBlurState(state);
    }

    public void onHighQuality(bool state)
    {
        LocalDB.updateHighQuality(state);
    }

    public void onTilt(bool state)
    {
        // Only two modes are reachable here: true stores Tilt and false stores Touch.
        LocalDB.updateControlMode(state ? LocalDB.ControlMode.Tilt : LocalDB.ControlMode.Touch);
    }

    public void onCamMode(bool state)
    {
        // The state argument is ignored: the loop stores the index of every toggle that is on, so
        // with several on the last one wins. For example, toggles [off, on, off] store 1, and with
        // none on, camMode keeps its old value.
        for (int i = 0, len = camToggles.Length; i < len; i++)
        {
            if (camToggles[i].isOn)
            {
                LocalDB.updateCamMode(i);
            }
        }
    }

    public void commonClick(GameObject btn)
    {
        // Only "Btn-Close" is handled; clicks from buttons with any other name do nothing.
        switch (btn.name)
        {
            case "Btn-Close":
                hide();
                break;
        }
    }
}
