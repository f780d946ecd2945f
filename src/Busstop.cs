/*
 * Whenever the inspector validates this component, its destination string is written into every
 * assigned TextMeshPro label; Start and Update do nothing.
 */
using TMPro;
using UnityEngine;

public class Busstop : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro[] _destinationTexts = null;
    [SerializeField]
    private string _destination = null;

    void Start() { }

    private void OnValidate()
    {
       if (this._destinationTexts != null)
        {
            for (int i = 0; i < this._destinationTexts.Length; i++)
            {
                this._destinationTexts[i].text = _destination;
            }
        }
    }

    void Update() { }
}
