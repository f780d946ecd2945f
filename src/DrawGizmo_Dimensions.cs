/*
 * While the object is selected in the editor, draws the serialized bounds, offset by the object's
 * position, as a translucent filled box with a yellow outline.
 */
using UnityEngine;

public class DrawGizmo_Dimensions : MonoBehaviour
{
    public Bounds _bounds;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 1f, 0.5f, 0.5f);
        Gizmos.DrawCube(this.gameObject.transform.position + _bounds.center, _bounds.size);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(this.gameObject.transform.position + _bounds.center, _bounds.size);
    }
}
