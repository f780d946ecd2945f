/*
 * Drives a train model. Awake or SetDestination pushes a destination string to every display, the
 * left and right door sets swing open or shut through DOTween local rotations, and night mode
 * switches two object groups in opposition. Per-side open flags turn repeated open or close calls
 * into no-ops, so a tween only starts on a real change of state.
 */
using DG.Tweening;

using TMPro;

using UnityEngine;

public class CityTrain : MonoBehaviour
{
    /// <summary>
    /// One door hinge; Reversed picks which way around the local Z axis it swings open.
    /// </summary>
    [System.Serializable]
    public class TrainDoorTransform
    {
        public Transform DoorTransform;
        public bool Reversed;
    }

    [Header("Data")]
    [SerializeField]
    private string _destinationString = null;
    [SerializeField]
    private AnimationCurve _closeCurve = null;
    [SerializeField]
    private bool _nightMode = false;

    [Header("Scene References")]
    [SerializeField]
    private TextMeshPro[] _destinationDisplays = null;
    [SerializeField]
    private TrainDoorTransform[] _doorTransforms_Left = null;
    [SerializeField]
    private TrainDoorTransform[] _doorTransforms_Right = null;
    [SerializeField]
    private GameObject[] _TrainNightObjects = null;
    [SerializeField]
    private GameObject[] _TrainDayObjects = null;


    [Header("Internal")]
    private string _currentDestination;
    /// <summary>
    /// Each side is tracked separately, and only the Open and Close methods change these, right
    /// after starting the tweens.
    /// </summary>
    private bool _currentDoorOpen_Left = false;
    private bool _currentDoorOpen_Right = false;


    void Awake()
    {
        SetDestination(_destinationString);
    }

    public void OpenDoors_LeftSide()
    {
        if(_currentDoorOpen_Left == false)
        {
            AnimateDoors(_doorTransforms_Left, true);
            _currentDoorOpen_Left = true;
        }
    }

    public void OpenDoors_RightSide()
    {
        if(_currentDoorOpen_Right == false)
        {
            AnimateDoors(_doorTransforms_Right, true);
            _currentDoorOpen_Right = true;
        }
    }

    public void CloseDoors_LeftSide()
    {
        if(_currentDoorOpen_Left == true)
        {
            AnimateDoors(_doorTransforms_Left, false);
            _currentDoorOpen_Left = false;
        }
    }
    
    public void CloseDoors_RightSide()
    {
        if(_currentDoorOpen_Right == true)
        {
            AnimateDoors(_doorTransforms_Right, false);
            _currentDoorOpen_Right = false;
        }
    }

    /// <summary>
    /// Opening rotates each door to Z +90, or -90 when Reversed, over 1.2 s with a bouncing ease;
    /// closing returns every door to zero over the same time, using the inspector curve as its
    /// ease.
    /// </summary>
    private void AnimateDoors(TrainDoorTransform[] doors, bool open)
    {
        if (open)
        {
            for(int i = 0; i < doors.Length; i++)
            {
                doors[i].DoorTransform.DOLocalRotate(new Vector3(0, 0, (doors[i].Reversed) ? -90 : 90), 1.2f).SetEase(Ease.OutBounce);
            }
        }
        else
        {
            for(int i = 0; i < doors.Length; i++)
            {
                doors[i].DoorTransform.DOLocalRotate(new Vector3(0, 0, 0), 1.2f).SetEase(_closeCurve);
            }
        }

    }

    /// <summary>
    /// This also overwrites the serialized field, so later reads of _destinationString see the
    /// runtime value.
    /// </summary>
    public void SetDestination(string destination)
    {
        _currentDestination = destination;
        _destinationString = destination;

        for(int i = 0; i < _destinationDisplays.Length; i++)
        {
            _destinationDisplays[i].text = _destinationString;
        }
    }

    public void SetNightMode(bool nightmode)
    {
        // Returns early only when both arrays are null; true activates the night objects and
        // deactivates the day objects, false does the reverse.
        if(_TrainNightObjects == null && _TrainDayObjects == null)
        {
            return;
        }
        foreach (var item in _TrainNightObjects)
        {
            item.SetActive(nightmode);
        }
        foreach (var item in _TrainDayObjects)
        {
            item.SetActive(!nightmode);
        }
    }
}
