/*
 * Initializes the assigned booth spawner once, when the scene starts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TEST_FairBooth : MonoBehaviour
{
    [SerializeField] FairBoothSpawner _boothSpawner = default;


    void Start()
    {
        _boothSpawner.Initialize();
    }


}
