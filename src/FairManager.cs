/*
 * Sets up the fair scene. Start applies the saved audio and render-scale settings, registers the
 * state handlers and switches to the main menu through the execution delayer. EnterFair dresses
 * the player in the saved look and initializes every booth spawner. MovePlayer places the player
 * and the camera at the spawn point and then sends the player on to the start point.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;
using Newtonsoft.Json;
using CALMENO;

public class FairManager : MonoBehaviour
{
    [SerializeField] Character _playerCharacter = null;
    [SerializeField] GameObject _playerStartPoint = null;
    [SerializeField] GameObject _playerSpawnPoint = null;
    [SerializeField] GameObject _boothsRoot = null;
    [SerializeField] CameraRig _cameraRig = null;
    string _playerLookDefinition = null;

    [Header("Audio Mixer")]
    [SerializeField] AudioMixer _mixerMusic = null;
    [SerializeField] AudioMixer _mixerSound = null;

    void Start()
    {
        // get options settings
        _mixerMusic.SetFloat("Master", CarrotHelper.FloatToDb(PlayerPrefs.GetFloat("MusicVolume", 1f)));
        _mixerSound.SetFloat("Master", CarrotHelper.FloatToDb(PlayerPrefs.GetFloat("SoundVolume", 1f)));
        var urp = GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset;

        if (urp == null)
        {
            Debug.LogError("OptionsPanel: UniversalRenderPipelineAsset not found");
        }
        // A LowQuality value of 1 renders at half resolution; any other value renders at full
        // resolution.
        urp.renderScale = PlayerPrefs.GetInt("LowQuality", 0) == 1 ? 0.5f : 1f;

        // EnterFair and LeaveFair are tied to the InGame state, MovePlayer to the Help state, and
        // quitting and the return to the main menu to their states.
        // Registering with this as owner lets OnDestroy remove them all.
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.AddStatesAction(new[] { VoiceChatRoom.VoiceChatStates.InGame }, null, null, EnterFair, LeaveFair, this);
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.AddStatesAction(null, new[] { VoiceChatRoom.VoiceChatStates.Help }, null, MovePlayer, null, this);
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.AddStatesAction(new[] { VoiceChatRoom.VoiceChatStates.Quit }, null, null, Application.Quit, null, this);
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.AddStatesAction(new[] { VoiceChatRoom.VoiceChatStates.ResetToMainmenu }, null, null, ResetToMainmenu, null, this);

        ExecutionDelayer.ExecuteNextFrame(() =>
        {
            // go to main menu    
            CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.SetState(VoiceChatRoom.VoiceChatStates.Mainmenu);
        });
    }

    void OnDestroy()
    {
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
    }

    void LeaveFair()
    {
    }

    void ResetToMainmenu()
    {
        // Hands the machine an empty state set, then reloads the scene found first among the
        // loaded scenes.
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.ResetStatesTo(new VoiceChatRoom.VoiceChatStates[] { });
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetSceneAt(0).buildIndex);
    }

    void EnterFair()
    {
        Debug.Log("ENTERING FAIR...");
        // The key is "LookDefinition" followed by what GetArg returns for "debugprofile". Without
        // a saved entry, null is passed on as the look.
        _playerLookDefinition = PlayerPrefs.GetString("LookDefinition" + Basics.HelperFunctions.GetArg("debugprofile"), null);
        Debug.Log("Look found: " + !string.IsNullOrEmpty(_playerLookDefinition));
        _playerCharacter.SetLookDefinition(_playerLookDefinition);
        _playerCharacter.SetScaleY(1.2f);

        // Initialize booths
        foreach (Transform booth_set in _boothsRoot.transform.GetChild(0).transform)
        {
            foreach (Transform booth_model in booth_set.transform)
            {
                booth_model.GetComponent<FairBoothSpawner>().Initialize();
            }
        }

        _cameraRig.Initialize(true);
    }

    void MovePlayer()
    {
        // The player and the camera rig are first placed at the spawn point, then the player is
        // sent on to the start point with MoveTo.
        _playerCharacter.PhaseTo(_playerSpawnPoint.transform.position, Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange);
        _cameraRig.transform.position = _playerSpawnPoint.transform.position;

        _playerCharacter.MoveTo(_playerStartPoint.transform.position, Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange, false);


    }
}
