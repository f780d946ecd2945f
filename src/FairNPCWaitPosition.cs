/*
 * Marks a spot where NPCs stand, with a facing direction; the manager assigns its index.
 */
using UnityEngine;
using UnityEngine.Networking;



public class FairNPCWaitPosition : MonoBehaviour
{
    public Character.CharacterFacingDirection FacingDirection;
    public FairNPCWaitPosition TalkingPartnerPosition;
    [HideInInspector]
    public int IndexInNPCManager;

}
