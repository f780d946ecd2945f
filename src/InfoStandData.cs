/*
 * Serializable pairing of a name string with a DynamicInformation_Holder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
struct InfoStandData
{
    public string Name;
    public DynamicInformation_Holder WorldObject;	
}
