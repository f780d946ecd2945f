/*
 * Holds a slider reference assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountdownBar : MonoBehaviour
{
    [SerializeField]
    private Slider _slider;

    public void SetTimer()
    {
    }
}
