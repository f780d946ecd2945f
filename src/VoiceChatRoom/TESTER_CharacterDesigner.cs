/*
 * Sets the CharacterDesigner state one frame after start, holding a serialized CharacterDesigner
 * reference that the shown code never reads.
 */
using UnityEngine;
using System.Collections;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom{

    public class TESTER_CharacterDesigner : MonoBehaviour{
        [SerializeField]
        private CharacterDesigner _characterDesigner;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(Delay());
        }

        private IEnumerator Delay()
        {
            // Waiting a frame lets the other components' Start methods run, and register their
            // state actions, before the state changes.
            yield return 0; 
            SetState(VoiceChatStates.CharacterDesigner);
        }
    }
}
