/*
 * Declares a single parameterless action, TriggerAction, for implementers.
 */
using UnityEngine;
using UnityEngine.Events;

public interface ISimpleInteractableObject
{
    void TriggerAction();
}
