/*
 * Draws a three-axis cross at the object's position in the scene view, with each line reaching
 * _size from the centre: green vertical, red left-right, blue back-forward. It also draws an arrow
 * icon that shows which way the object is turned.
 */
using UnityEngine;

public class DrawGizmo_Position : MonoBehaviour
{
    public float _size = 1;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(this.gameObject.transform.position + Vector3.down * _size, this.gameObject.transform.position + Vector3.up * _size);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(this.gameObject.transform.position + Vector3.left * _size, this.gameObject.transform.position + Vector3.right * _size);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(this.gameObject.transform.position + Vector3.back * _size, this.gameObject.transform.position + Vector3.forward * _size);

        // localEulerAngles reports y in the range 0 to 360, so any turn about the vertical axis,
        // even 359 degrees, picks the left arrow. Only exactly 0 picks the right one.
        if (this.gameObject.transform.localEulerAngles.y > 0)
        {
            Gizmos.DrawIcon(this.gameObject.transform.position, "gizmo_arrow_left.png", true);
        }
        else
        {
            Gizmos.DrawIcon(this.gameObject.transform.position, "gizmo_arrow_right.png", true);
        }
    }
}
