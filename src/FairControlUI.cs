/*
 * Wires the options and map buttons at Start so that they switch the shared state machine to its
 * Options or Map state.
 */
using CALMENO;
using UnityEngine;
using UnityEngine.UI;

public class FairControlUI : MonoBehaviour
{
    [Header("Options")]

    [SerializeField]
    Button _optionsButton = null;

    [SerializeField]
    Button _mapButton = null;

    [Header("Emote Reactions")]

    [SerializeField]
    GameObject _emotionArea = null;

    [SerializeField]
    Button _emoteButton_Happy = null;

    [SerializeField]
    Button _emoteButton_Sad = null;

    void Start()
    {
        _optionsButton.onClick.AddListener(OpenOptions);
        _mapButton.onClick.AddListener(OpenMap);
    }

    void OpenOptions()
    {
        // Each type argument of a generic class has its own static members, so passing
        // VoiceChatStates here reaches the same machine that FairManager registers on.
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.SetState(VoiceChatRoom.VoiceChatStates.Options);
    }

    void OpenMap()
    {
        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.SetState(VoiceChatRoom.VoiceChatStates.Map);
    }
}
