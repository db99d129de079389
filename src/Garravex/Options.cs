/*
 * Binds the settings panel to Persistence and SoundManager: Init copies stored values into toggles
 * and sliders, and the callbacks write changes straight back, while SaveChanges persists them
 * through Persistence.SaveSettings and fires "ui change". The d-pad size, position and spacing
 * groups are shown only while the d-pad is on, and both Init and DpadOnOffChanged refresh that.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Garravex {
    public class Options : MonoBehaviour {

        public Slider bgmSlider;
        public Slider sfxSlider;

        public GameObject dpadPositionGroup;
        public GameObject dpadSizeGroup;
        public GameObject dpadSpacingGroup;
        public Slider dpadSizeSlider;
        public Slider dpadSpacingSlider;

        public GameObject resetButtonGroup;

        public ToggleButton dpadOn;
        public ToggleButton dpadOff;

        public ToggleButton dpadLeft;
        public ToggleButton dpadRight;

        public GameObject controlsGroup;

        public ToggleButton languageEnglish;
        public ToggleButton languageJapanese;
        public ToggleButton languageRussian;

        public string appId;

        public GameObject sendMailGroup;
        public GameObject cloudSaveGroup;

        public GameObject cloudSaveDelimiter;
        public GameObject languageDelimiter;

        AndroidJavaObject currentActivity;
        AndroidJavaObject sendMailClass;

        /// <summary>
        /// Outside the in-game scene the reset button stays visible; the Android activity and the
        /// Java class are fetched once here so SendMail can reuse them.
        /// </summary>
        void Awake () {
            bool presentDelimiter = false;

            if (SceneManager.GetActiveScene ().name == "InGameScene") {
                resetButtonGroup.SetActive (false);

            } else {
                presentDelimiter = true;
            }

            // send mail
            AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            sendMailClass = new AndroidJavaClass ("jp.priritec.sendmail.SendMail");

            // hide cloud save related
            presentDelimiter = true;
            cloudSaveGroup.SetActive (false);
            cloudSaveDelimiter.SetActive (false);

            if (!presentDelimiter) {
                languageDelimiter.SetActive (false);
            }
        }

        /// <summary>
        /// dpad_on equal to 1 selects On and anything else Off; dpad 0 selects Left and anything
        /// else Right; a language outside the three known ones leaves every language toggle
        /// untouched.
        /// </summary>
        public void Init () {
            if (Persistence.dpad_on == 1) {
                dpadOn.SetUpToggled ();
            } else {
                dpadOff.SetUpToggled ();
            }

            if (Persistence.dpad == 0) {
                dpadLeft.SetUpToggled ();
            } else {
                dpadRight.SetUpToggled ();
            }

            if (Persistence.language == LocalizationManager.ENGLISH) {
                languageEnglish.SetUpToggled ();
            } else if (Persistence.language == LocalizationManager.JAPANESE) {
                languageJapanese.SetUpToggled ();
            } else if (Persistence.language == LocalizationManager.RUSSIAN) {
                languageRussian.SetUpToggled ();
            }

            // Volumes are converted back to slider positions so the sliders match the current
            // sound levels, e.g. a BGM volume of -20 shows as 5.
            bgmSlider.value = VolumeToSlider (SoundManager.instance.BgmVolume);
            sfxSlider.value = VolumeToSlider (SoundManager.instance.SfxVolume);
            dpadSizeSlider.value = Persistence.dpad_size;
            dpadSpacingSlider.value = Persistence.dpad_spacing;

            ManageDpadGroupVisibility ();
        }

        /// <summary>
        /// dpad_on of 1 shows all three d-pad groups; any other value hides them.
        /// </summary>
        void ManageDpadGroupVisibility () {
            if (Persistence.dpad_on == 1) {
                dpadSizeGroup.SetActive (true);
                dpadPositionGroup.SetActive (true);
                dpadSpacingGroup.SetActive (true);

            } else {
                dpadSizeGroup.SetActive (false);
                dpadPositionGroup.SetActive (false);
                dpadSpacingGroup.SetActive (false);
            }
        }

        public void SaveChanges () {
            Persistence.SaveSettings ();
            EventManager.TriggerEventNoArgs ("ui change");
        }

        /// <summary>
        /// Clears the saved game and saved yokai records, resets the in-memory yokai data to match,
        /// then notifies listeners with "yokai data reset".
        /// </summary>
        public void ResetData () {
            Persistence.DeleteCurrentGame ();
            Persistence.DeleteYokaiInfo ();
            YokaiIndex.ResetYokaiInfo ();

            EventManager.TriggerEventNoArgs ("yokai data reset");
        }

        public void BgmSliderChanged (float value) {
            SoundManager.instance.BgmVolume = SliderToVolume (value);
        }

        public void SfxSliderChanged (float value) {
            SoundManager.instance.SfxVolume = SliderToVolume (value);
        }

        /// <summary>
        /// A value below 1 pushes the slider back to 1; the stored size is the argument truncated
        /// toward zero, e.g. 3.7 becomes 3.
        /// </summary>
        public void DpadSizeSliderChanged (float value) {
            if (value < 1) {
                dpadSizeSlider.value = 1;
            }
            Persistence.dpad_size = (int) value;
        }

        /// <summary>
        /// Same clamp and truncation as the size slider, applied to spacing.
        /// </summary>
        public void DpadSpacingSliderChanged (float value) {
            if (value < 1) {
                dpadSpacingSlider.value = 1;
            }
            Persistence.dpad_spacing = (int) value;
        }

        public void DpadChanged (int index) {
            Persistence.dpad = index;
        }

        /// <summary>
        /// Visibility is refreshed before the event fires, so "dpad changed" listeners already see
        /// the new dpad_on value.
        /// </summary>
        public void DpadOnOffChanged (int index) {
            // 0=off, 1=on
            Persistence.dpad_on = index;
            ManageDpadGroupVisibility ();

            EventManager.TriggerEventNoArgs ("dpad changed");
        }

        /// <summary>
        /// The index follows the toggle order English, Japanese, Russian; any other index keeps the
        /// current language but still reloads it with an empty completion callback.
        /// </summary>
        public void LanguageChanged (int index) {
            if (index == 0) {
                Persistence.language = LocalizationManager.ENGLISH;
            } else if (index == 1) {
                Persistence.language = LocalizationManager.JAPANESE;
            } else if (index == 2) {
                Persistence.language = LocalizationManager.RUSSIAN;
            }
            LocalizationManager.instance.ReloadLanguage (Persistence.language, () => {});
        }

        /// <summary>
        /// Calls the static Java method otoiawase with the activity and appId cached in Awake, plus
        /// an empty string.
        /// </summary>
        public void SendMail () {
            sendMailClass.CallStatic ("otoiawase", currentActivity, appId, string.Empty);
        }

        public void OpenControlMapper () {
            EventManager.TriggerEventNoArgs ("show control mapper");
        }

        /// <summary>
        /// Slider 0 maps to -80 and positions above 0 map linearly to value * 4 - 40, so 10 gives 0
        /// and 5 gives -20.
        /// </summary>
        float SliderToVolume (float value) {
            float volume = -80f;

            if (value > 0) {
                volume = value * 4 - 40;
            }
            return volume;
        }

        /// <summary>
        /// Inverse of SliderToVolume for volumes above -40 (0 gives 10, -20 gives 5); -40 and
        /// below, -80 included, give 0.
        /// </summary>
        float VolumeToSlider (float value) {
            float slider = 0;

            if (value > -40) {
                slider = 10 + value / 4;
            }
            return slider;
        }
    }
}
