/*
 * Asset that stores a build number as text, "1" by default.
 */
using UnityEngine;

public class BuildScriptableObject : ScriptableObject
{
	public string BuildNumber = "1";
}
