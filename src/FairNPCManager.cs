/*
 * Spawns a set number of NPC characters at distinct wait positions and walks each of them to
 * another free position from time to time. Start builds a table of distances between wait
 * positions, places each NPC at a random free one and staggers its first move. Update moves each
 * NPC whose time has come, and GetRandomFreeWaitPosition picks the new spot, preferring near
 * positions that are at least a minimum distance away. All NPCs share one list of free positions,
 * so a position holds at most one NPC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;



public class FairNPCManager : MonoBehaviour
{
    [SerializeField] private int NumberOfNPCs = 10;
    [SerializeField] private Character NPCCharacterPrefab = default;
    [SerializeField] private FairNPCWaitPosition[] WaitPositions = default;
    [SerializeField] private float AverageWaitTime = 30;
    [SerializeField] private float WaitTimeVariation = 10;
    [SerializeField] private float MinDistanceToNextWaitPosition = 5;
    [SerializeField] private TextAsset[] _npcConfigJsons = default;

    List<NPCData> _currentNPCs = new List<NPCData>();
    /// <summary>
    /// Holds WaitPositions.Length minus NumberOfNPCs entries at all times, because every move adds
    /// one index and removes one. The check in Start keeps that count at one or more.
    /// </summary>
    List<int> _freeWaitPositions = new List<int>();

    /// <summary>
    /// A symmetric table: entry [i][j] is the distance between positions i and j, and the diagonal
    /// is zero.
    /// </summary>
    float[][] _waitPosDistances;

    private class NPCData
    {
        public Character Char;
        public float NextMoveTime;
        public int CurrentWaitPositionIndex;
    }

    int GetRandomFreeWaitPosition(int nearToWaitPosition, float minDistance)
    {
        // A value of -1 means there is no reference position, so any free index is chosen
        // uniformly.
        if (nearToWaitPosition == -1)
        {
            return _freeWaitPositions[UnityEngine.Random.Range(0, _freeWaitPositions.Count)];
        }
        else
        {
            // Sorts the shared free list in place, nearest to the reference position first.
            _freeWaitPositions.Sort(delegate (int i1, int i2)
            {
                return _waitPosDistances[nearToWaitPosition][i1].CompareTo(_waitPosDistances[nearToWaitPosition][i2]);
            });

            // Up to five of the nearest entries that are closer than minDistance are rotated to
            // the back. For example, free distances 2, 3, 6, 8, 10 with minDistance 5 become 6, 8,
            // 10, 2, 3, and the pick is then made from the first four. If more than five are too
            // close, the remaining close ones stay in front.
            for (int i = 0; i < 5; i++)
            {
                // Check distance to first free Waitposition
                if (_waitPosDistances[nearToWaitPosition][_freeWaitPositions[0]] >= minDistance)
                    break;

                // Move first element to end of list
                _freeWaitPositions.Add(_freeWaitPositions[0]);
                _freeWaitPositions.RemoveAt(0);
            }
            // The integer Random.Range excludes its maximum, so this picks one of the first four
            // entries, or fewer when fewer are free.
            return _freeWaitPositions[UnityEngine.Random.Range(0, Math.Min(_freeWaitPositions.Count, 4))];


        }
    }

    void Start()
    {
        // Requiring fewer NPCs than positions keeps at least one position free, so every later
        // pick has a candidate.
        if (NumberOfNPCs >= WaitPositions.Length)
        {
            throw (new System.Exception("FairNPCManager: Not enough WaitPositions for the amount of NPCs"));
        }

        _waitPosDistances = new float[WaitPositions.Length][];
        for (int i = 0; i < WaitPositions.Length; i++)
        {
            WaitPositions[i].IndexInNPCManager = i;
            _freeWaitPositions.Add(i);
            _waitPosDistances[i] = new float[WaitPositions.Length];
            for (int j = 0; j < WaitPositions.Length; j++)
            {
                _waitPosDistances[i][j] = Vector3.Distance(WaitPositions[i].transform.position, WaitPositions[j].transform.position);
            }
        }

        for (int i = 0; i < NumberOfNPCs; i++)
        {
            var newNPC = new NPCData();
            // With -1 as the reference, the distance argument is not used.
            newNPC.CurrentWaitPositionIndex = GetRandomFreeWaitPosition(-1, 999);
            _freeWaitPositions.Remove(newNPC.CurrentWaitPositionIndex);

            newNPC.Char = Instantiate(NPCCharacterPrefab, WaitPositions[newNPC.CurrentWaitPositionIndex].transform.position, Quaternion.identity, transform);
            // Config files are reused in turn: with 10 NPCs and 3 files, NPC 3 gets file 0 again.
            newNPC.Char.InitializeFromJsonData(_npcConfigJsons[i % _npcConfigJsons.Length].text, "free_npc");
            newNPC.Char.SetScaleY(1.2f);
            newNPC.Char.PhaseTo(WaitPositions[newNPC.CurrentWaitPositionIndex].transform.position, Character.CharacterState.Standing, WaitPositions[newNPC.CurrentWaitPositionIndex].FacingDirection);
            // A first wait between 0 and AverageWaitTime staggers the NPCs so they do not all move
            // at once.
            newNPC.NextMoveTime = Time.time + UnityEngine.Random.Range(0f, AverageWaitTime);

            _currentNPCs.Add(newNPC);
        }

    }


    void Update()
    {
        for (int i = 0; i < _currentNPCs.Count; i++)
        {
            if (_currentNPCs[i].NextMoveTime <= Time.time)
            {
                var oldWaitPosition = _currentNPCs[i].CurrentWaitPositionIndex;
                // The old position is added back only after the pick, so the NPC can never choose
                // the spot it is leaving.
                _currentNPCs[i].CurrentWaitPositionIndex = GetRandomFreeWaitPosition(oldWaitPosition, MinDistanceToNextWaitPosition);

                _freeWaitPositions.Add(oldWaitPosition);
                _freeWaitPositions.Remove(_currentNPCs[i].CurrentWaitPositionIndex);

                _currentNPCs[i].Char.MoveTo(WaitPositions[_currentNPCs[i].CurrentWaitPositionIndex].transform.position, Character.CharacterState.Standing, WaitPositions[_currentNPCs[i].CurrentWaitPositionIndex].FacingDirection, false);
                // The float Random.Range includes both ends, so with 30 and 10 the next wait is
                // between 20 and 40 seconds.
                _currentNPCs[i].NextMoveTime = Time.time + UnityEngine.Random.Range(AverageWaitTime - WaitTimeVariation, AverageWaitTime + WaitTimeVariation);
            }
        }
    }

}
