/*
 * Wires UI buttons to room, camera, character and UI actions. It cycles through an array of
 * MeetingRoom objects using _currentRoomIndex, where -1 means no room is shown, and Awake shows
 * the first room once every listener is attached. Characters are spawned from a prefab at random
 * positions, kept in a list, and removed newest first. The animation buttons act on every listed
 * character.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom{
    public class TESTER_Tech : MonoBehaviour{
        public Character _characterPrefab;

        public Button _button_nextRoom;
        public Button _button_previousRoom;
        public Button _button_hideRoom;

        public Button _button_playAnimations;
        public Button _button_stopAnimations;


        public Button _button_cameraLobby;
        public Button _button_cameraChaircircle;

        public Button _button_addCharacter;
        public Button _button_removeCharacter;

        public Button _button_showUI;
        public Button _button_hideUI;


        [SerializeField]
        private GameObject _ui;
        
        [SerializeField]
        private MeetingRoom[] _rooms;

        /// <summary>
        /// When this is -1, the camera buttons do nothing and Next or Previous start again at room
        /// 0.
        /// </summary>
        private int _currentRoomIndex = -1;

        private List<Character> _characters = new List<Character>();

        void Awake()
        {
            _button_nextRoom.onClick.AddListener(NextRoom);
            _button_previousRoom.onClick.AddListener(PreviousRoom);
            _button_hideRoom.onClick.AddListener(HideRoom);

            _button_playAnimations.onClick.AddListener(PlayAnimations);
            _button_stopAnimations.onClick.AddListener(StopAnimations);

            _button_cameraLobby.onClick.AddListener(CameraToLobby  );
            _button_cameraChaircircle.onClick.AddListener(CameraToChaircircle   );

            _button_addCharacter.onClick.AddListener(AddCharacter );
            _button_removeCharacter.onClick.AddListener(RemoveCharacter  );

            _button_showUI.onClick.AddListener(ShowUI);
            _button_hideUI.onClick.AddListener(HideUI);
            // With the index at -1 this shows room 0, so _rooms needs at least one entry; the
            // other rooms are not hidden here.
            NextRoom();
        }

        private void ShowUI()
        {
            _ui.SetActive(true);
        }

        private void HideUI()
        {
            _ui.SetActive(false);
        }

        private void CameraToChaircircle()
        {
            if (_currentRoomIndex != -1)
            {
                // Uses a fixed transition time of 5, so the move is animated rather than snapped.
                _rooms[_currentRoomIndex].GotoChaircirclePosition(5);
            }
        }

        private void CameraToLobby()
        {
            if (_currentRoomIndex != -1)
            {
                _rooms[_currentRoomIndex].GotoStartPosition(5);
            }
        }

        private void AddCharacter()
        {
            // Random.Range with floats includes both ends, so x falls between -12 and 3 and z
            // between -2 and 5, with y at 0.
            Vector3 pos = new Vector3(Random.Range(-12f, 3f), 0f, Random.Range(-2f, 5f));
            Character newChar = Instantiate(_characterPrefab, pos, Quaternion.identity);
            newChar.GenerateRandomLook(null);
            _characters.Add(newChar);
        }

        private void RemoveCharacter()
        {
            if (_characters.Count > 0)
            {
                // Only the newest entry is considered; if it has already been destroyed, it stays
                // in the list and nothing is removed.
                Character character = _characters[_characters.Count - 1];
                if (character != null)
                {
                    _characters.Remove(character);
                    Destroy(character.gameObject);
                }
            }
        }

        private void StopAnimations()
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                _characters[i].StopAnimations();
            }
        }

        /// <summary>
        /// Play animations on all characters
        /// </summary>
        private void PlayAnimations()
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                // The integer Random.Range excludes its upper bound, so idx runs from 0 to one
                // less than the number of CharacterState values and is cast straight to the enum.
                int idx = Random.Range(0, System.Enum.GetValues(typeof(Character.CharacterState)).Length);
                _characters[i].SetState((Character.CharacterState)idx, 0f);
                _characters[i].ActivateBreathAndBlink(true);
            }
        }

        /// <summary>
        /// Hide the currently active room
        /// </summary>
        private void HideRoom()
        {
            if (_currentRoomIndex != -1)
            {
                _rooms[_currentRoomIndex].gameObject.SetActive(false);
                _currentRoomIndex = -1;
            }
        }

        /// <summary>
        /// Switch to the previous room
        /// </summary>
        private void PreviousRoom()
        {
            if (_currentRoomIndex != -1)
            {
                _rooms[_currentRoomIndex].gameObject.SetActive(false);
                _currentRoomIndex--;
                // Stepping below 0 wraps to the last room: with three rooms, Previous from room 0
                // goes to room 2.
                if (_currentRoomIndex < 0)
                {
                    _currentRoomIndex = _rooms.Length - 1;
                }
                _rooms[_currentRoomIndex].gameObject.SetActive(true);
            }
            else
            {
                // From no active room, Previous also starts at room 0 rather than at the last
                // room.
                _currentRoomIndex = 0;
                _rooms[_currentRoomIndex].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Switch to the next room
        /// </summary>
        private void NextRoom()
        {
            if (_currentRoomIndex != -1)
            {
                _rooms[_currentRoomIndex].gameObject.SetActive(false);
                _currentRoomIndex++;
                // Stepping past the end wraps to room 0: with three rooms, Next from room 2 goes
                // to room 0.
                if (_currentRoomIndex > _rooms.Length - 1)
                {
                    _currentRoomIndex = 0;
                }
                _rooms[_currentRoomIndex].gameObject.SetActive(true);
            }
            else
            {
                _currentRoomIndex = 0;
                _rooms[_currentRoomIndex].gameObject.SetActive(true);
            }
        }
    }
}
