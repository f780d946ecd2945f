/*
 * Turns this object every frame, in the editor too, to face the assigned camera transform.
 */
using UnityEngine;


[ExecuteInEditMode]
public class Flatten : MonoBehaviour {

    public Transform _camera;

    void Start()
    {
    }

    void Update()
    {
        if (_camera == null)
        {
            return;
        }

        transform.LookAt(_camera);

    }
}
