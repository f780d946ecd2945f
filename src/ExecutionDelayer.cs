using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action a frame or some seconds later, from the one ExecutionDelayer in the scene.
/// </summary>
public class ExecutionDelayer : GenericSingletonBehaviour<ExecutionDelayer>
{
    public static void ExecuteNextFrame(Action action)
    {
        EnsureInstance();
        _instance.StartCoroutine(Delayed(null, action));
    }

    public static void ExecuteInSeconds(float seconds, Action action)
    {
        EnsureInstance();
        _instance.StartCoroutine(Delayed(new WaitForSeconds(seconds), action));
    }

    private static IEnumerator Delayed(YieldInstruction wait, Action action)
    {
        yield return wait;
        action();
    }
}
