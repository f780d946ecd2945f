/*
 * Holds a single integer on a GameObject, settable in the Inspector.
 */
using UnityEngine;

public class AttributeHolderInt : MonoBehaviour {

	public int Value = 0;
}
