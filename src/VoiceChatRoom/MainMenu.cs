/*
 * Builds and drives the start menu from the serialized _menuType: InitMainMenu picks one of three
 * entry-data arrays and a logo, instantiates one MainMenuEntry per array element, hooks up the
 * buttons and loads the saved language. Visibility follows the shared MultiStateMachine. Mainmenu
 * is registered with ShowMainMenu first and HideMainMenu second, while CharacterDesigner, Login,
 * RoomSelection and InGame pass the two handlers in swapped order. Every show calls UpdateEntries,
 * which re-reads the stored player name and look and enables or disables entries to match.
 * _menuEntries and _currentEntryData are indexed in parallel, so their order must stay the same.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CALMENO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Utilities.Localization;
using Button = UnityEngine.UI.Button;
using Debug = UnityEngine.Debug;

namespace VoiceChatRoom

{
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Configures one menu row. EntryType decides both what a click does and how UpdateEntries
        /// enables the row. LabelStrID is a localization key that is resolved again on every
        /// UpdateEntries, so a language switch relabels the rows. IconColor is applied to the row
        /// icon.
        /// </summary>
        [Serializable] public struct EntryData
        {
            public MainMenuEntry.EntryType EntryType;
            public string                  LabelStrID;
            public Color                   IconColor;
        }
 
        [SerializeField] private CharacterPortrait         _portrait;
        [SerializeField] private TextMeshProUGUI           _portraitLabel;
        [SerializeField] private Image           _logo;
        [SerializeField] private MainMenuEntry _menuEntryPrefab;
        [SerializeField] private RectTransform _menuEntriesTransform;
        [SerializeField] private CameraRig _cameraRig;
        
        [Header("Menu Types")]
        [SerializeField] private MenuType _menuType;
        [SerializeField] private MainMenu.EntryData[] _entryData_ChatTool;
        [SerializeField] private MainMenu.EntryData[] _entryData_Fair;
        [SerializeField] private MainMenu.EntryData[] _entryData_Adventure;
        /// <summary>
        /// Assigned in InitMainMenu from the array for _menuType. UpdateEntries reads it by the
        /// same index as _menuEntries.
        /// </summary>
        private MainMenu.EntryData[] _currentEntryData;
        [SerializeField] private Sprite _logo_Fair;
        [SerializeField] private Sprite _logo_Adventure;
        [SerializeField] private Sprite _logo_ChatTool;
        
        [Header("Elements")]
        [SerializeField] private PrivacyNotice         _privacyNotice;
        [SerializeField] private Button                _languageButton;
        [SerializeField] private Button                _fullscreenButton;
        [SerializeField] private TextMeshProUGUI       _languageButtonLabel;
        [SerializeField] private Button                _createMeetingButton;


        [Header("Links")]
        [SerializeField] private Button _button_link_kiss;
        [SerializeField] private Button _button_link_valrodex;
        [SerializeField] private Button _button_link_cc;


        /// <summary>
        /// Filled in InitMainMenu in the same order as _currentEntryData.
        /// </summary>
        private List<MainMenuEntry> _menuEntries = new List<MainMenuEntry>();


        /// <summary>
        /// Only a fallback; InitMainMenu overwrites it from PlayerPrefs key "Language", which also
        /// defaults to "de".
        /// </summary>
        private string _currentLanguage = "de";

        private string _playerName;
        private string _playerLookDefinition;

        private void Start()
        {
            Debug.Log("START MAINMENU ("+_menuType.ToString()+")");
            // The two handler arguments are ShowMainMenu then HideMainMenu here, and HideMainMenu
            // then ShowMainMenu for the four states below. This makes those states act on the menu
            // in the opposite way to Mainmenu.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.Mainmenu        }, null, null, ShowMainMenu, HideMainMenu, this);
            
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.CharacterDesigner }, null, null, HideMainMenu, ShowMainMenu, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.Login             }, null, null, HideMainMenu, ShowMainMenu, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.RoomSelection      }, null, null, HideMainMenu, ShowMainMenu, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.InGame             }, null, null, HideMainMenu, ShowMainMenu, this);

            // InitMainMenu ends by calling ShowMainMenu, so the menu is visible and its entries
            // are updated right after start.
            InitMainMenu();
        }

        private void OnDestroy()
        {
            // Removes the listeners added in InitMainMenu and every state registration made with
            // this as owner, so the static state machine keeps no callbacks into a destroyed menu.
            _fullscreenButton.onClick.RemoveListener(ToggleFullscreen);
            _languageButton.onClick.RemoveListener(ToggleLanguage);

            _button_link_valrodex.onClick.RemoveListener(OpenVALRODEXWebsite);
            _button_link_kiss.onClick.RemoveListener(OpenKISSWebsite);
            _button_link_cc.onClick.RemoveListener(OpenGarsaVexWebsite);
            _createMeetingButton.onClick.RemoveListener(OpenJaldeRiaWebsite);

            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        public void InitMainMenu()
        {
            // Chooses the entry set and logo. Only ChatTool and Fair touch the camera rig;
            // Adventure leaves it in whatever state the scene has. The meeting button is shown
            // only for ChatTool.
            switch (_menuType)
            {
            case MenuType.ChatTool:
                _currentEntryData = _entryData_ChatTool;
                _logo.sprite = _logo_ChatTool;
                
                _cameraRig.gameObject.SetActive(false);
                _createMeetingButton.gameObject.SetActive(true);
                break;
            case MenuType.Fair:
                _currentEntryData = _entryData_Fair;
                _logo.sprite = _logo_Fair;
                _cameraRig.gameObject.SetActive(true);
                _createMeetingButton.gameObject.SetActive(false);
                break;
            case MenuType.Adventure:
                _currentEntryData = _entryData_Adventure;
                _logo.sprite = _logo_Adventure;
                _createMeetingButton.gameObject.SetActive(false);
                break;
            }

            //spawn & setup menu entries
            for (int i = 0; i < _currentEntryData.Length; i++)
            {
                // Each entry is spawned under _menuEntriesTransform in array order. Its click is
                // routed to EntryClicked together with its EntryType.
                MainMenuEntry _menuEntryInstance = Instantiate(_menuEntryPrefab, _menuEntriesTransform);
                _menuEntryInstance.Init(_currentEntryData[i].EntryType);
                _menuEntryInstance.OnClicked += EntryClicked;
                _menuEntries.Add(_menuEntryInstance);
            }

            _currentLanguage = PlayerPrefs.GetString("Language", "de");

            _languageButton.onClick.AddListener(ToggleLanguage);
            _fullscreenButton.onClick.AddListener(ToggleFullscreen);

            _button_link_valrodex.onClick.AddListener(OpenVALRODEXWebsite);
            _button_link_kiss.onClick.AddListener(OpenKISSWebsite);
            _button_link_cc.onClick.AddListener(OpenGarsaVexWebsite);
            _createMeetingButton.onClick.AddListener(OpenJaldeRiaWebsite);

            // The button label names the language the button will switch to: a saved "de" shows
            // "EN", and any other value shows "DE".
            if (_currentLanguage == "de")
            {
                _languageButtonLabel.text = "EN";
            }
            else
            {
                _languageButtonLabel.text = "DE";
            }

            // The language file must be loaded before refreshing the LocalizeThis objects and
            // building entry labels, otherwise they would show the old texts.
            Localizer.Instance.LoadLanguageJson(_currentLanguage);

            UpdateLocalizeThisObjects();
            ShowMainMenu();
        }

        public void ShowMainMenu()
        {
           
            gameObject.SetActive(true);
            UpdateEntries();
            
            
        }

        public void HideMainMenu()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Turns a row click into state-machine changes. StartGame depends on _menuType: Fair
        /// enters InGame and Help and leaves Mainmenu, Adventure enters InGame and leaves Mainmenu,
        /// and ChatTool has no case, so StartGame does nothing there. Help sets both Help and
        /// InfoPage.
        /// </summary>
        private void EntryClicked(MainMenuEntry.EntryType entryType)
        {
            switch (entryType)
            {
                case MainMenuEntry.EntryType.Join:
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Login);

                    break;
                case MainMenuEntry.EntryType.StartGame:
                    switch (_menuType)
                    {
                        case MenuType.Fair:
                            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InGame);
                            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Help );
                            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Mainmenu );
                            break;
                        case MenuType.Adventure:
                            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InGame);

                            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Mainmenu );
                            break;
                    }
                    break;
                case MainMenuEntry.EntryType.Settings:
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Options);
                    break;
                case MainMenuEntry.EntryType.Designer:
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.CharacterDesigner);
                    break;
                case MainMenuEntry.EntryType.Help:
                    
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Help);
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InfoPage);
                    break;
                case MainMenuEntry.EntryType.Exit:
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Quit);
                    break;
                case MainMenuEntry.EntryType.PrivacySettings:
                    MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.PrivacyNotice);
                    break;
            }
        }

        public void UpdateEntries()
        {
           // Whatever GetArg returns for "debugprofile" is appended to each PlayerPrefs key, so
           // different profiles read separate stored names and looks.
           string profileArg = Basics.HelperFunctions.GetArg("debugprofile");
 
                 _playerName       = PlayerPrefs.GetString("Name" + profileArg, null);
                _playerLookDefinition = PlayerPrefs.GetString("LookDefinition" + profileArg, null);

            bool hasValidPlayerSetup;
            // Fair needs only a stored look; the other menu types need both a name and a look. For
            // example, an empty name with a stored look counts as valid for Fair and invalid for
            // ChatTool or Adventure.
            if (_menuType == MenuType.Fair)
            {
                hasValidPlayerSetup = !string.IsNullOrEmpty( _playerLookDefinition);
            }
            else
            {
                hasValidPlayerSetup = !string.IsNullOrEmpty(_playerName) && !string.IsNullOrEmpty(_playerLookDefinition);
            }

            // With no stored name the label is hidden rather than showing empty text.
            if (string.IsNullOrEmpty(_playerName))
            {
                _portraitLabel.gameObject.SetActive(false);
            }
            else
            {
                _portraitLabel.text = _playerName;
                _portraitLabel.gameObject.SetActive(true);
            }

            if (string.IsNullOrEmpty(_playerLookDefinition))
            {
                _portrait.SetEmpty();
            }
            else
            {
                // The stored look string is turned back into a look definition and passed to the
                // portrait, together with a default second argument.
                _portrait.SetLook(
                                  CharacterLook.CharacterLookDefinition.DeserializeFromString(
                                                                                              _playerLookDefinition
                                                                             ), default
                                 );
            }

            // Each row is first reset to its base state: its colour, its label localized again, no
            // hint, and interactable. The type switch then adjusts it. Help, PrivacySettings and
            // Exit stay enabled. Join and StartGame are enabled only with a valid player setup.
            // Designer always stays enabled, but shows the "Menu_CreateAvatar" hint while the
            // setup is incomplete.
            for (int i = 0; i < _menuEntries.Count; i++)
            {
                _menuEntries[i].SetColor(_currentEntryData[i].IconColor);
                _menuEntries[i].SetLabel(_currentEntryData[i].LabelStrID.Localize());
                _menuEntries[i].SetHint();
                _menuEntries[i].SetInteractable(true);

                switch (_currentEntryData[i].EntryType)
                {
                    case MainMenuEntry.EntryType.Help:
                        continue;
                    case MainMenuEntry.EntryType.PrivacySettings:
                        continue;
                    case MainMenuEntry.EntryType.Exit:
                        continue;
                    case MainMenuEntry.EntryType.Join:
                        _menuEntries[i].SetInteractable(hasValidPlayerSetup);
                        continue;
                    case MainMenuEntry.EntryType.StartGame:
                        _menuEntries[i].SetInteractable(hasValidPlayerSetup);
                        continue;
                    case MainMenuEntry.EntryType.Designer:
                        if (!hasValidPlayerSetup)
                        {
                            _menuEntries[i].SetHint( Localizer.Instance["Menu_CreateAvatar"] );
                        }
                        else
                        {
                            _menuEntries[i].SetHint();
                        }

                        break;
                       
                }
            }
        }

        /// <summary>
        /// Each of the four link handlers opens one fixed web address through Application.OpenURL,
        /// which hands the address to the platform's browser.
        /// </summary>
        private void OpenJaldeRiaWebsite()
        {
            Application.OpenURL(@"https://videocall.example");
        }

        private void OpenVALRODEXWebsite()
        {
            Application.OpenURL(@"https://insurer.example");
        }
        private void OpenKISSWebsite()
        {
            Application.OpenURL(@"https://selfhelp.example");
        }
        private void OpenGarsaVexWebsite()
        {
            Application.OpenURL(@"https://studio.example");
        }
        /// <summary>
        /// Switches between windowed and fullscreen. Leaving fullscreen halves the monitor size
        /// with integer division, so 1920x1080 becomes a 960x540 window. Entering fullscreen uses
        /// the full current monitor resolution in FullScreenWindow mode.
        /// </summary>
        private void ToggleFullscreen()
        {
            if (Screen.fullScreen)
            {
                Screen.fullScreen = false;
                Screen.SetResolution(Mathf.RoundToInt(Screen.currentResolution.width / 2), Mathf.RoundToInt(Screen.currentResolution.height / 2), FullScreenMode.Windowed);
            }
            else
            {
                Screen.fullScreen = true;
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
            }

            // Saves the new mode as 1 or 0 under "Fullscreen".
            PlayerPrefs.SetInt("Fullscreen", Screen.fullScreen ? 1 : 0);
        }

        /// <summary>
        /// The label is set to the current language before switching, so it always names the
        /// language that the next press would return to. Starting at "de", the label becomes "DE"
        /// and the language becomes "en".
        /// </summary>
        private void ToggleLanguage()
        {
            _languageButtonLabel.text = _currentLanguage.ToUpper();
            if (_currentLanguage == "de")
            {
                _currentLanguage = "en";
            }
            else
            {
                _currentLanguage = "de";
            }

            // The choice is stored so that InitMainMenu restores it on the next start.
            PlayerPrefs.SetString("Language", _currentLanguage);

            Localizer.Instance.LoadLanguageJson(_currentLanguage);
            UpdateLocalizeThisObjects();
            // UpdateEntries runs after the new language has loaded so that the row labels and the
            // Designer hint are localized again.
            UpdateEntries();
        }

        /// <summary>
        /// Walks every root object of the active scene, and includes inactive children because of
        /// the true argument. Hidden panels are therefore retranslated too, not only the visible
        /// ones.
        /// </summary>
        private void UpdateLocalizeThisObjects()
        {
            List<GameObject> objects = new List<GameObject>();
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(objects);
            for (int i = 0; i < objects.Count; i++)
            {
                foreach (LocalizeThis _locTex in objects[i].GetComponentsInChildren<LocalizeThis>(true))
                {
                    _locTex.Refresh();
                }
            }
        }

        private void OpenCharacterDesigner()
        {
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.CharacterDesigner);
        }

        private void OpenOptionsPanel()
        {
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Options);
        }

        private void CloseCharacterDesigner()
        {
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.CharacterDesigner);
        }

        /// <summary>
        /// Leaves Options instead of entering a new state.
        /// </summary>
        private void CloseOptionsPanel()
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Options);
        }

        private void Quit()
        {
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Quit);
        }
    }
}
