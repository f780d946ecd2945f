/*
 * Drives the voice-chat character designer: a screen with data entry, look design and look-code
 * sub-screens, shown and hidden by the CharacterDesigner state of the voice-chat state machine.
 * ShowCharacterDesigner wires every UI listener, loads the saved name and look from PlayerPrefs
 * and resets into data entry. SwitchState first runs the exit side of the current sub-screen, such
 * as slide-out tweens, then the entry side of the new one. AcceptClicked writes name and look back
 * to PlayerPrefs and leaves the state, while HideCharacterDesigner undoes all the wiring.
 */
using Basics;
using CALMENO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalroLio.GUI;

namespace VoiceChatRoom
{
    public class CharacterDesigner : MonoBehaviour
    {
        /// <summary>
        /// Sub-screens of the designer. Uninitialized is only a reset step that hides every panel
        /// and places the camera.
        /// </summary>
        public enum DesignerState
        {
            Uninitialized = 0,
            DataEntry,
            Design,
            CodeGeneration,
        }

        /// <summary>
        /// Hiding never resets this field, so it can still hold Design or CodeGeneration when the
        /// designer is shown again.
        /// </summary>
        private DesignerState _currentState;

        [SerializeField] private Character _character;
        [SerializeField] private CameraRig _cameraRig;
        [SerializeField] private CharacterDesignerControls _designerControls;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _generateCodeButton;
        [SerializeField] private Button _cancelButton;

        [Header("Data Entry Panel")] [SerializeField]
        private Button _randomButton;

        [SerializeField] private Toggle _toggleVoice_High;
        [SerializeField] private Toggle _toggleVoice_Low;
        [SerializeField] private Button _designButton;
        [SerializeField] private GameObject _dataEntryPanel;
        [SerializeField] private GameObject _dataEntryButtonsPanel;
        [SerializeField] private TMP_InputField _nameInputField;
        [SerializeField] private GameObject _inputHint;
        
        [Header("LookDefinition Panel")]
        [SerializeField] private GameObject _lookDefinitionPanel;
        [SerializeField] private TMP_InputField _lookDefinitionInputField;
        [SerializeField] private Button _closeLookDefinitionButton;
        [SerializeField] private Button _copyToClipboardButton;
        [SerializeField] private TextMeshProUGUI _copyToClipboardLabel;
        /// <summary>
        /// CODECOPIEDLABEL embeds a TextMeshPro sprite tag that reads from the "icons" sprite
        /// asset. SwitchState puts CODELABEL back each time CodeGeneration is entered.
        /// </summary>
        private const string CODELABEL = "Code in die Zwischenablage kopieren";
        private const string CODECOPIEDLABEL = "Code kopiert! <sprite=\"icons\" name=\"okay\">";

        [Header("Design Panel")] [SerializeField]
        private CharacterDesignerControls _designPanel;

        [SerializeField] private Button _acceptDesignButton;

        /// <summary>
        /// Follows the name field through CheckNameInput and decides whether AcceptClicked may
        /// save, but the name that gets saved is read from the field itself.
        /// </summary>
        private string _playerName;
        private string _playerLookDefinition;

        [Header("Mode")]
        [SerializeField]
        private MenuType _menuType;
        
        /// <summary>
        /// Pending call that hides the input hint after a delay. It is killed whenever the hint is
        /// hidden or shown again, so an old timer cannot hide a newer hint.
        /// </summary>
        private Tween _delayedHintHidingTween;

        private void Start()
        {
            // Deactivates the object before the state machine first shows it.
            HideCharacterDesigner();

            // Show and Hide are registered for the CharacterDesigner state, with this as owner so
            // OnDestroy can remove both at once.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(
                new[] { VoiceChatStates.CharacterDesigner },
                null,
                null,
                ShowCharacterDesigner,
                HideCharacterDesigner,
                this);
        }

        private void OnDestroy()
        {
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        /// <summary>
        /// Show the character designer and all its UI elements
        /// </summary>
        private void ShowCharacterDesigner()
        {
            gameObject.SetActive(true);
            
            // Each listener added here has a matching RemoveListener in HideCharacterDesigner, so
            // repeated show and hide cycles do not stack duplicate handlers.
            _designButton.onClick.AddListener(OnDesignButtonClicked);
            _closeLookDefinitionButton.onClick.AddListener(OnCloseLookDefinitionButtonClicked);
            _acceptDesignButton.onClick.AddListener(OnAcceptDesignButtonClicked);
            _acceptButton.onClick.AddListener(AcceptClicked);
            _generateCodeButton.onClick.AddListener(OnGenerateCodeButtonClicked);
            _cancelButton.onClick.AddListener(CancelClicked);
            _nameInputField.onValueChanged.AddListener(CheckNameInput);
            _toggleVoice_High.onValueChanged.AddListener(OnToggleVoiceHighChanged);
            _toggleVoice_Low.onValueChanged.AddListener(OnToggleVoiceLowChanged);
            
            _randomButton.onClick.AddListener(RandomizeLook);
            _copyToClipboardButton.onClick.AddListener(CopyToClipboard);

            // Both keys get the debugprofile argument as a suffix, so each such profile keeps its
            // own name and look. AcceptClicked writes the same keys.
            string profileName = HelperFunctions.GetArg("debugprofile");
            _playerName = PlayerPrefs.GetString("Name" + profileName, null);
            _nameInputField.text = _playerName;
            
            _playerLookDefinition = PlayerPrefs.GetString("LookDefinition" + profileName, null);

            // A missing or empty saved look falls back to a random one, so the character is never
            // shown without a look.
            if (string.IsNullOrEmpty(_playerLookDefinition))
            {
                // if no look definition, randomize it
                RandomizeLook();
            }
            else
            {
                _character.SetLookDefinition(_playerLookDefinition);
            }
            
            // Going through Uninitialized first runs the exit of whatever sub-screen was left open
            // last time and hides all panels. The DataEntry entry then kills any slide-out tween
            // that exit just started before sliding the panel in.
            SwitchState(DesignerState.Uninitialized);
            SwitchState(DesignerState.DataEntry);
            
            _character.GetLookDefinition();
            
            _designerControls.Init(_character, _cameraRig);
            
            _inputHint.SetActive(false);
        }

        private void OnToggleVoiceHighChanged(bool arg0)
        {
            // Only a toggle being switched on changes the pitch. Off events are ignored, so the
            // pitch follows the last toggle turned on.
            if (arg0)
            {
                _character.SetVoicePitch(Character.VoicePitch.HIGH);
            }
        }
        
        private void OnToggleVoiceLowChanged(bool arg0)
        {
            if (arg0)
            {
                _character.SetVoicePitch(Character.VoicePitch.LOW);
            }
        }

        private void OnAcceptDesignButtonClicked()
        {
            SwitchState(DesignerState.DataEntry);
        }

        private void OnGenerateCodeButtonClicked()
        {
            SwitchState(DesignerState.CodeGeneration);
        }

        private void OnCloseLookDefinitionButtonClicked()
        {
            SwitchState(DesignerState.DataEntry);
        }

        private void OnDesignButtonClicked()
        {
            SwitchState(DesignerState.Design);
        }

        void CheckNameInput(string arg0)
        {
            _playerName = arg0;
            // Typing hides the hint that AcceptClicked shows for an empty name.
            _inputHint.SetActive(false);
        }

        /// <summary>
        /// Hide the character designer and all its UI elements
        /// </summary>
        void HideCharacterDesigner()
        {
            _delayedHintHidingTween.Kill();
            _inputHint.SetActive(false);

            _randomButton.onClick.RemoveListener(RandomizeLook);
            _copyToClipboardButton.onClick.RemoveListener(CopyToClipboard);

            _designButton.onClick.RemoveListener(OnDesignButtonClicked);
            _closeLookDefinitionButton.onClick.RemoveListener(OnCloseLookDefinitionButtonClicked);
            _acceptDesignButton.onClick.RemoveListener(OnAcceptDesignButtonClicked);
            _acceptButton.onClick.RemoveListener(AcceptClicked);
            _generateCodeButton.onClick.RemoveListener(OnGenerateCodeButtonClicked);
            _cancelButton.onClick.RemoveListener(CancelClicked);
            _nameInputField.onValueChanged.RemoveListener(CheckNameInput);
            _toggleVoice_High.onValueChanged.RemoveListener(OnToggleVoiceHighChanged);
            _toggleVoice_Low.onValueChanged.RemoveListener(OnToggleVoiceLowChanged);

            _designerControls.DeInit();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// saves given namne, profile and selected look definition to preferences and closes the character designer
        /// </summary>
        private void AcceptClicked()
        {
            // Saving needs a non-empty name unless the menu is the Fair type.
            if (_menuType == MenuType.Fair || !string.IsNullOrEmpty(_playerName))
            {
                string profileName = HelperFunctions.GetArg("debugprofile");
                PlayerPrefs.SetString("Name" + profileName, _nameInputField.text);

                PlayerPrefs.SetString("LookDefinition" + profileName, _character.GetCurrentLookString());

                PlayerPrefs.Save();

                // Leaving the state runs HideCharacterDesigner through the registered callback.
                MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.CharacterDesigner);
            }
            else
            {
                // The hint stays visible for 5 seconds after the latest failed accept. For
                // example, clicks 3 seconds apart hide it 5 seconds after the second click,
                // because the earlier timer is killed.
                _inputHint.SetActive(true);
                _delayedHintHidingTween.Kill();
                _delayedHintHidingTween = DOVirtual.DelayedCall(5, () => _inputHint.SetActive(false));
            }
        }

        /// <summary>
        /// close the character designer
        /// </summary>
        private void CancelClicked()
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.CharacterDesigner);
        }

        /// <summary>
        /// switch the state of the character designer and
        /// transition the UI accordingly
        /// </summary>
        /// <param name="newState"></param>
        private void SwitchState(DesignerState newState)
        {
            // This first switch is the exit side, keyed on the state being left. Uninitialized has
            // no exit work.
            switch (_currentState)
            {
                case DesignerState.DataEntry:

                    _delayedHintHidingTween.Kill();
                    _inputHint.SetActive(false);
                    
                    _dataEntryPanel.transform.DOKill();
                    _dataEntryPanel.transform.localPosition = Vector3.zero;
                    // The panel snaps back to x 0 and then slides right by its own width over one
                    // second, so a panel 800 wide ends at x 800 and is then deactivated.
                    _dataEntryPanel.transform.DOLocalMoveX(_dataEntryPanel.GetComponent<RectTransform>().rect.width, 1, true)
                        .OnComplete(() => { _dataEntryPanel.SetActive(false); });

                    // Stops clicks on the buttons while they slide out. The DataEntry entry turns
                    // raycasts back on.
                    _dataEntryButtonsPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    _dataEntryButtonsPanel.transform.DOKill();
                    _dataEntryButtonsPanel.transform.localPosition = Vector3.zero;
                    _dataEntryButtonsPanel.transform.DOLocalMoveX(
                        -_dataEntryButtonsPanel.GetComponent<RectTransform>().rect.width, 1);
                    break;

                case DesignerState.Design:
                    _designPanel.transform.DOKill();
                    _designPanel.transform.localPosition = Vector3.zero;
                    _designPanel.transform.DOLocalMoveX(_designPanel.GetComponent<RectTransform>().rect.width, 1, true)
                        .OnComplete(() => { _designPanel.gameObject.SetActive(false); });
                    // Closes the designer controls as the design panel leaves. The Design entry
                    // opens them again.
                    _designerControls.Close();
                    break;

                case DesignerState.CodeGeneration:
                    // The look-code panel has no tween and closes at once.
                    _lookDefinitionPanel.SetActive(false);
                    break;
            }

            switch (newState)
            {
                // Resets without animation. The camera position matches the DataEntry dolly
                // target, so the dolly that follows on show does not move the camera.
                case DesignerState.Uninitialized:
                    _dataEntryPanel.SetActive(false);
                    _designPanel.gameObject.SetActive(false);
                    _lookDefinitionPanel.SetActive(false);
                    _cameraRig.transform.localPosition = new Vector3(0.4f, 1f, 0f);
                    break;
                
                case DesignerState.DataEntry:
                    _dataEntryPanel.SetActive(true);

                    _dataEntryPanel.transform.DOKill();
                    // Entry mirrors exit: the panel starts one width to the right and slides to x
                    // 0 in one second, while the buttons panel comes from one width to the left.
                    _dataEntryPanel.transform.localPosition = new Vector3(
                        _dataEntryPanel.GetComponent<RectTransform>().rect.width, 0, 0);
                    _dataEntryPanel.transform.DOLocalMoveX(0, 1, true);

                    _dataEntryButtonsPanel.transform.DOKill();
                    _dataEntryButtonsPanel.transform.localPosition = new Vector3(
                        -_dataEntryButtonsPanel.GetComponent<RectTransform>().rect.width, 0, 0);
                    _dataEntryButtonsPanel.transform.DOLocalMoveX(0, 1, true);
                    _dataEntryButtonsPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;

                    // Returns the camera to the data-entry view, for example after Design.
                    _cameraRig.DollyTo(new Vector3(0.4f, 1, 0), 1);
                    break;
                
                case DesignerState.Design:
                    _designPanel.gameObject.SetActive(true);

                    _designPanel.transform.DOKill();
                    _designPanel.transform.localPosition = new Vector3(
                        _designPanel.GetComponent<RectTransform>().rect.width, 0, 0);
                    _designPanel.transform.DOLocalMoveX(0, 1, true);

                    _designerControls.Open();
                    break;
                
                case DesignerState.CodeGeneration:
                    _lookDefinitionPanel.SetActive(true);
                    // Shows the current look string and selects the field so it can be copied by
                    // hand, while the label reset clears any earlier copied message.
                    _lookDefinitionInputField.text = _character.GetCurrentLookString();
                    _lookDefinitionInputField.Select();
                    _copyToClipboardLabel.text = CODELABEL;
                    break;
            }

            _currentState = newState;
        }

        /// <summary>
        /// copies the current look definition string to system clipboard
        /// </summary>
        private void CopyToClipboard()
        {
            // Copies the live look string, not the saved one, so unsaved design changes are
            // included.
            GUIUtility.systemCopyBuffer = _character.GetCurrentLookString();
            _copyToClipboardLabel.text = CODECOPIEDLABEL;
        }

        /// <summary>
        /// Generates a random character look
        /// </summary>
        public void RandomizeLook()
        {
            // Passes null to GenerateRandomLook. The same call also runs from
            // ShowCharacterDesigner when no look was saved.
            _character.GenerateRandomLook(null);
        }
    }
}
