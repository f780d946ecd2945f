/*
 * Marks a destination that the map's zone buttons look up by ID.
 */
using UnityEngine;



public class NavPoint : MonoBehaviour
{
    public string NavPointID;

}
