/*
 * Runs the settings panel for music and sound volume, voice input and output devices, screen
 * resolution, windowed mode and half-resolution rendering. The panel follows the Options state.
 * ShowOptions subscribes all control handlers and then OpenPanel fills the controls from
 * PlayerPrefs, the render pipeline asset, Screen and the Vivox device lists. HideOptions
 * unsubscribes the same handlers and deactivates the object, so handlers only react while the
 * panel is open. A separate back-to-menu button is tied to the InGame and InsideRoom states. Both
 * exit buttons write the current settings to PlayerPrefs before changing state.
 */
using System.Linq;
using CALMENO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using VivoxUnity;

namespace VoiceChatRoom
{
    public class OptionsPanel : MonoBehaviour
    {
        [SerializeField] private Button _closeOptionsButton;
        [SerializeField] private Button _backToMenuButton;
        [SerializeField] private Toggle _toggleHalfRes;

        [Header("Categories")] [SerializeField]
        private Toggle _toggleCategory_General;

        [SerializeField] private Toggle _toggleCategory_Graphics;
        [SerializeField] private GameObject _categoryGeneral;
        [SerializeField] private GameObject _categoryGraphics;

        [Header("Audio Device")] [SerializeField]
        private GameObject _audioDevicesTransform;

        [SerializeField] private TMP_Dropdown _audioInputDropdown;
        [SerializeField] private TMP_Dropdown _audioOutputDropdown;


        [Header("Resolution Settings")] [SerializeField]
        private GameObject _resolutionPickerTransform;

        [SerializeField] private TMP_Dropdown _resolutionDropdown;
        [SerializeField] private Toggle _toggleWindowed;

        [Header("Slider Music")] [SerializeField]
        private Slider _sliderMusic;

        [SerializeField] private TextMeshProUGUI _sliderMusicValueText;
        [SerializeField] private AudioMixer _mixerMusic;

        [Header("Slider Sound")] [SerializeField]
        private Slider _sliderSound;

        [SerializeField] private TextMeshProUGUI _sliderSoundValueText;
        [SerializeField] private AudioMixer _mixerSound;

        [SerializeField]
        private TextMeshProUGUI _resolutionScaleValue;

        [Header("Player ID")] [SerializeField] private TextMeshProUGUI _playerID;

        /// <summary>
        /// Fetched again in every OpenPanel. OnToggleHalfResPressed changes its renderScale
        /// directly.
        /// </summary>
        private UniversalRenderPipelineAsset _pipelineAsset;

        /// <summary>
        /// Hiding first makes the panel start inactive, with no listeners and no back button,
        /// before the state machine starts driving it.
        /// </summary>
        private void Start()
        {
            HideOptions();
            HideBackToMenuButton();

            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.Options }, null, null, ShowOptions,
                HideOptions, this);
            // The states are passed in the third array argument rather than the first, as the
            // Options registration uses. This shows the back button for InGame and InsideRoom.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(null, null, new[] { VoiceChatStates.InGame, VoiceChatStates.InsideRoom },
         ShowBackToMenuButton, HideBackToMenuButton, this);
        }

        private void OnDestroy()
        {
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        /// <summary>
        /// Listeners are added before OpenPanel runs. OpenPanel's plain .value assignments on the
        /// volume sliders therefore reach OnSliderMusicChanged and OnSliderSoundChanged and push
        /// the stored volumes into the mixers, whenever the stored value differs from the slider's
        /// current one.
        /// </summary>
        public void ShowOptions()
        {
            _closeOptionsButton.onClick.AddListener(OnCloseButtonPressed);
            _backToMenuButton.onClick.AddListener(OnBackToMenuButtonPressed);
            _toggleHalfRes.onValueChanged.AddListener(OnToggleHalfResPressed);
            _toggleWindowed.onValueChanged.AddListener(OnToggleWindowedPressed);
            _resolutionDropdown.onValueChanged.AddListener(OnResolutionChanged);

            _toggleCategory_General.onValueChanged.AddListener(OnToggleCategoryGeneralPressed);
            _toggleCategory_Graphics.onValueChanged.AddListener(OnToggleCategoryGraphicsPressed);

            _sliderMusic.onValueChanged.AddListener(OnSliderMusicChanged);
            _sliderSound.onValueChanged.AddListener(OnSliderSoundChanged);

            _audioInputDropdown.onValueChanged.AddListener(OnAudioInputDeviceChanged);
            _audioOutputDropdown.onValueChanged.AddListener(OnAudioOutputDeviceChanged);

            gameObject.SetActive(true);
            OpenPanel();
        }

        /// <summary>
        /// Windowed keeps the current window size. Fullscreen also resizes to the monitor's current
        /// resolution.
        /// </summary>
        private void OnToggleWindowedPressed(bool windowMode)
        {
            if (windowMode)
            {
                Screen.fullScreenMode = FullScreenMode.Windowed;
                Screen.fullScreen = false;
            }
            else
            {
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                Screen.fullScreen = true;
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
            }
        }

        /// <summary>
        /// The dropdown stores no Resolution values, only their text. The picked entry is matched
        /// back by comparing its text with each Screen.resolutions entry's ToString. Every match is
        /// applied in turn, so if several match, the last one decides.
        /// </summary>
        private void OnResolutionChanged(int resolutionId)
        {
            Debug.Log("res picked " + resolutionId);
            // Ignores indices past the option list, for example index 0 on an empty dropdown.
            if (resolutionId >= _resolutionDropdown.options.Count) return;

            string resText = _resolutionDropdown.options[resolutionId].text;

            foreach (Resolution _res in Screen.resolutions)
            {
                if (_res.ToString() == resText)
                {
                    Debug.Log("Set Res " + _res.width + " x " + _res.height);
                    Screen.SetResolution(_res.width, _res.height, Screen.fullScreen, _res.refreshRate);
                }
            }
        }

        /// <summary>
        /// Each category toggle only shows or hides its own page. Whether the two toggles exclude
        /// each other depends on their setup in the scene.
        /// </summary>
        private void OnToggleCategoryGraphicsPressed(bool arg0)
        {
            _categoryGraphics.SetActive(arg0);
        }

        private void OnToggleCategoryGeneralPressed(bool arg0)
        {
            _categoryGeneral.SetActive(arg0);
        }

        /// <summary>
        /// Mirrors ShowOptions listener for listener, so a later ShowOptions starts from no
        /// subscriptions.
        /// </summary>
        public void HideOptions()
        {
            _closeOptionsButton.onClick.RemoveListener(OnCloseButtonPressed);
            _backToMenuButton.onClick.RemoveListener(OnBackToMenuButtonPressed);
            _toggleHalfRes.onValueChanged.RemoveListener(OnToggleHalfResPressed);
            _toggleWindowed.onValueChanged.RemoveListener(OnToggleWindowedPressed);
            _resolutionDropdown.onValueChanged.RemoveListener(OnResolutionChanged);
            _toggleCategory_General.onValueChanged.RemoveListener(OnToggleCategoryGeneralPressed);
            _toggleCategory_Graphics.onValueChanged.RemoveListener(OnToggleCategoryGraphicsPressed);
            _sliderMusic.onValueChanged.RemoveListener(OnSliderMusicChanged);
            _sliderSound.onValueChanged.RemoveListener(OnSliderSoundChanged);
            _audioInputDropdown.onValueChanged.RemoveListener(OnAudioInputDeviceChanged);
            _audioOutputDropdown.onValueChanged.RemoveListener(OnAudioOutputDeviceChanged);
            gameObject.SetActive(false);
        }

        private void HideBackToMenuButton()
        {
            _backToMenuButton.gameObject.SetActive(false);
        }

        private void ShowBackToMenuButton()
        {
            _backToMenuButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The 0..1 slider value is converted by CarrotHelper.FloatToDb before it is written to the
        /// mixer's "Master" parameter. The label shows the raw value as a percentage, so 0.75 shows
        /// "75%".
        /// </summary>
        private void OnSliderMusicChanged(float arg0)
        {
            _mixerMusic.SetFloat("Master", CarrotHelper.FloatToDb(arg0));
            _sliderMusicValueText.text = (arg0 * 100f).ToString("F0") + "%";
        }

        private void OnSliderSoundChanged(float arg0)
        {
            _mixerSound.SetFloat("Master", CarrotHelper.FloatToDb(arg0));
            _sliderSoundValueText.text = (arg0 * 100f).ToString("F0") + "%";
        }

        /// <summary>
        /// On means half render scale (0.5), off means full scale (1). The choice is stored as 1 or
        /// 0 under "LowQuality".
        /// </summary>
        private void OnToggleHalfResPressed(bool arg0)
        {
            _pipelineAsset.renderScale = arg0 ? 0.5f : 1f;
            PlayerPrefs.SetInt("LowQuality", arg0 ? 1 : 0);
        }

        /// <summary>
        /// The device is found by its display name in Vivox's available list. The switch is
        /// asynchronous: BeginSetActiveDevice starts it, and the callback finishes it with
        /// EndSetActiveDevice once the result reports completion. Every device with a matching name
        /// gets a request.
        /// </summary>
        private void OnAudioInputDeviceChanged(int entryIndex)
        {
            if (entryIndex >= _audioInputDropdown.options.Count) return;


            string nameOfDevice = _audioInputDropdown.options[entryIndex].text;

            IAudioDevices devices = VivoxVoiceManager.Instance.AudioInputDevices;
            foreach (IAudioDevice _device in devices.AvailableDevices)
            {
                if (_device.Name == nameOfDevice)
                {
                    devices.BeginSetActiveDevice(
                     _device,
                     ar =>
                     {
                         if (ar.IsCompleted)
                         {
                             devices.EndSetActiveDevice(ar);
                         }

                     }
                    );
                }
            }
        }

        /// <summary>
        /// Same name lookup and asynchronous begin/end switch as the input handler, for the output
        /// device list.
        /// </summary>
        private void OnAudioOutputDeviceChanged(int entryIndex)
        {
            if (entryIndex >= _audioOutputDropdown.options.Count) return;

            string nameOfDevice = _audioOutputDropdown.options[entryIndex].text;

            IAudioDevices devices = VivoxVoiceManager.Instance.AudioOutputDevices;

            foreach (IAudioDevice _device in devices.AvailableDevices)
            {
                if (_device.Name == nameOfDevice)
                {
                    devices.BeginSetActiveDevice(
                     _device,
                     ar =>
                     {
                         if (ar.IsCompleted)
                         {
                             devices.EndSetActiveDevice(ar);
                         }

                     }
                    );
                }
            }
        }

        /// <summary>
        /// Loads the live settings into the controls. It is called only from ShowOptions, after the
        /// listeners are attached.
        /// </summary>
        private void OpenPanel()
        {
            _pipelineAsset = GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset;
            if (_pipelineAsset == null) Debug.LogError("OptionsPanel: UniversalRenderPipelineAsset not found");

            // Uses the same "debugprofile" key suffix as the main menu. When no ID is stored, it
            // shows the localized "UILabel_NoPersonal_ID" text.
            string id = PlayerPrefs.GetString("PlayfabLoginID" + Basics.HelperFunctions.GetArg("debugprofile"), "");
            _playerID.text = string.IsNullOrEmpty(id) ? id = Utilities.Localization.Localizer.Instance["UILabel_NoPersonal_ID"] : id;

            // The WithoutNotify setters only show the current state. A notifying set of the
            // windowed toggle would call OnToggleWindowedPressed and change the screen mode just
            // from opening the panel.
            _toggleHalfRes.SetIsOnWithoutNotify(_pipelineAsset.renderScale < 1f);
            _toggleWindowed.SetIsOnWithoutNotify(!Screen.fullScreen);


            // A missing preference gives 1, which is full volume and shows as "100%".
            _sliderMusic.value = PlayerPrefs.GetFloat("MusicVolume", 1f);
            _sliderSound.value = PlayerPrefs.GetFloat("SoundVolume", 1f);


            //INPUT DEVs Audio

            IAudioDevices mInputDevices = VivoxVoiceManager.Instance.AudioInputDevices;

            // The list is rebuilt from the devices Vivox reports now. The active device is
            // selected by its position just after it is added: if it is the third device, index 2
            // is selected.
            _audioInputDropdown.ClearOptions();
            foreach (IAudioDevice inputDevice in mInputDevices.AvailableDevices)
            {
                _audioInputDropdown.options.Add(new TMP_Dropdown.OptionData(inputDevice.Name));

                if (Equals(inputDevice, mInputDevices.ActiveDevice))
                {
                    _audioInputDropdown.SetValueWithoutNotify(_audioInputDropdown.options.Count - 1);
                }
            }
            // The options list was changed directly, so the caption has to be refreshed to show
            // the selected entry.
            _audioInputDropdown.RefreshShownValue();

            IAudioDevices mOutputDevices = VivoxVoiceManager.Instance.AudioOutputDevices;
            _audioOutputDropdown.ClearOptions();
            foreach (IAudioDevice outputDevice in mOutputDevices.AvailableDevices)
            {
                _audioOutputDropdown.options.Add(new TMP_Dropdown.OptionData(outputDevice.Name));
                if (Equals(outputDevice, mOutputDevices.ActiveDevice))
                {
                    _audioOutputDropdown.SetValueWithoutNotify(_audioOutputDropdown.options.Count - 1);
                }
            }
            // Same refresh for the output list.
            _audioOutputDropdown.RefreshShownValue();


            //RESOLUTION PICKER

               
            Resolution[] resolutions = Screen.resolutions;
            Debug.Log("Screen.currentResolution "+Screen.currentResolution);
            _resolutionDropdown.ClearOptions();

            foreach (Resolution item in resolutions)
            {

                _resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(item.ToString()));
                // A resolution is selected only if it equals Screen.currentResolution. Otherwise
                // the dropdown keeps whatever index ClearOptions left.
                if (Equals(item, Screen.currentResolution))
                {
                    _resolutionDropdown.SetValueWithoutNotify(_resolutionDropdown.options.Count - 1);
                }
            }

            _resolutionDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Settings are saved before leaving Options, because leaving the state runs HideOptions.
        /// </summary>
        private void OnCloseButtonPressed()
        {
            WritePlayerPrefs();
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Options);
        }

        private void OnBackToMenuButtonPressed()
        {
            WritePlayerPrefs();
            // Also saves first, then requests the ResetToMainmenu state.
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.ResetToMainmenu);
        }

        /// <summary>
        /// The index checks skip saving a device when its dropdown has no entry at the selected
        /// index, as with an empty device list.
        /// </summary>
        private void WritePlayerPrefs()
        {
            PlayerPrefs.SetFloat("MusicVolume", _sliderMusic.value);
            PlayerPrefs.SetFloat("SoundVolume", _sliderSound.value);

            if (_audioInputDropdown.value < _audioInputDropdown.options.Count)
            {
                PlayerPrefs.SetString("AudioInputDevice", _audioInputDropdown.options[_audioInputDropdown.value].text);
            }
            if (_audioOutputDropdown.value < _audioOutputDropdown.options.Count)
            {
                PlayerPrefs.SetString("AudioOutputDevice", _audioOutputDropdown.options[_audioOutputDropdown.value].text);
            }
            PlayerPrefs.SetInt("Fullscreen", Screen.fullScreen ? 1 : 0);
            // The size is saved from Screen.width and Screen.height, which give the window size.
            // The refresh rate comes from the monitor's current mode.
            PlayerPrefs.SetInt("Resolution_Width", Screen.width);
            PlayerPrefs.SetInt("Resolution_Height", Screen.height);
            PlayerPrefs.SetInt("Resolution_Refreshrate", Screen.currentResolution.refreshRate);

        }
    }
}
