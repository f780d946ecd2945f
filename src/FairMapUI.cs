/*
 * Shows a clickable map of the fair, sends the player walking to named nav points, and moves a
 * marker to match the player's position. Start caches the scene's NavPoint components, hides the
 * map and hands ShowMap and HideMap to the voice-chat state machine for the Map state, with this
 * component as owner; OnDestroy removes them by that owner. ShowMap wires the buttons and finds
 * the tagged player, and HideMap unwires them. While the map is active, Update moves the marker. A
 * zone click looks up its nav point, walks the player there and unsets the Map state, as the close
 * button does.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CALMENO;
using VoiceChatRoom;


public class FairMapUI: MonoBehaviour
{
    [SerializeField] private Button _closeMapButton = default;
    [SerializeField] private Button _buttonZone01 = default;
    [SerializeField] private Button _buttonZone02 = default;
    [SerializeField] private Button _buttonZone03 = default;
    [SerializeField] private Button _buttonZone04 = default;
    [SerializeField] private Button _buttonZone05 = default;
    [SerializeField] private Button _buttonZone06 = default;
    [SerializeField] private Button _buttonFortuneWheel = default;
    [SerializeField] private Button _buttonKISSInfo = default;
    [SerializeField] private Button _buttonCinema = default;
    [SerializeField] private Button _buttonStage = default;
    [SerializeField] private Button _buttonMeeting = default;

    [SerializeField] private GameObject _playerMarker = default;
    private GameObject _player;
    /// <summary>
    /// Filled once in Start, so nav points created after that are never found by FindNavPoint.
    /// </summary>
    private NavPoint[] _navPoints;
    /// <summary>
    /// The z of -10 set here is never changed, because Update rewrites only x and y.
    /// </summary>
    private Vector3 markerPos = new Vector3(0, 0, -10);
        

    private void Start()
    {
        _navPoints = FindObjectsOfType<NavPoint>();
        // Starts hidden, which also deactivates this GameObject until the map is shown.
        HideMap();
        MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.Map }, null, null, ShowMap, HideMap, this);
    }
    private void OnDestroy()
    {
        MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
    }
        
    public void ShowMap()
    {
        _closeMapButton.onClick.AddListener(CloseMap);
        // Each lambda is a new delegate, so RemoveListener cannot detach it. HideMap clears these
        // with RemoveAllListeners, which stops a second ShowMap from stacking duplicate handlers.
        _buttonZone01.onClick.AddListener(() => GotoZone("zone1"));
        _buttonZone02.onClick.AddListener(() => GotoZone("zone2"));
        _buttonZone03.onClick.AddListener(() => GotoZone("zone3"));
        _buttonZone04.onClick.AddListener(() => GotoZone("zone4"));
        _buttonZone05.onClick.AddListener(() => GotoZone("zone5"));
        _buttonZone06.onClick.AddListener(() => GotoZone("zone6"));
        _buttonFortuneWheel.onClick.AddListener(() => GotoZone("fortune"));
        _buttonKISSInfo.onClick.AddListener(() => GotoZone("kiss"));
        _buttonCinema.onClick.AddListener(() => GotoZone("cinema"));
        _buttonStage.onClick.AddListener(() => GotoZone("stage"));
        _buttonMeeting.onClick.AddListener(() => GotoZone("meeting"));
        gameObject.SetActive(true);
        // The player is looked up by tag only once and kept for later openings.
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }
    }
    public void HideMap()
    {
       // A method-group delegate compares equal to the one added, so RemoveListener does detach
       // CloseMap here.
       _closeMapButton.onClick.RemoveListener(CloseMap);
       _buttonZone01.onClick.RemoveAllListeners();
       _buttonZone02.onClick.RemoveAllListeners();
       _buttonZone03.onClick.RemoveAllListeners();
       _buttonZone04.onClick.RemoveAllListeners();
       _buttonZone05.onClick.RemoveAllListeners();
       _buttonZone06.onClick.RemoveAllListeners();
       _buttonFortuneWheel.onClick.RemoveAllListeners();
       _buttonKISSInfo.onClick.RemoveAllListeners();
       _buttonCinema.onClick.RemoveAllListeners();
       _buttonStage.onClick.RemoveAllListeners();
       _buttonMeeting.onClick.RemoveAllListeners();
       gameObject.SetActive(false);
    }

    private void Update()
    {
        if (gameObject.activeSelf && _player != null)
        {
            // The player's local x drives the marker's x and its local z drives the marker's y.
            // Each is passed with a span of player coordinates and a span of map coordinates.
            markerPos.x = CarrotHelper.Remap(_player.transform.localPosition.x,-47.5f,49.5f,-790,730);
            markerPos.y = CarrotHelper.Remap(_player.transform.localPosition.z,-3f,71f,-470,430);
            _playerMarker.transform.localPosition = markerPos;
        }
    }

    private void GotoZone(string navPointID)
    {
        CharacterNavigation playerNavigation = _player.GetComponent<CharacterNavigation>();
        NavPoint navPoint = FindNavPoint(navPointID);
        // When no nav point matches, the map stays open and FindNavPoint has already logged the
        // error.
        if (navPoint != null)
        {
            playerNavigation.WalkToPosition(navPoint.transform.position);
            CloseMap();
        }

    }
    
    private void CloseMap()
    {
        MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Map);
    }

    private NavPoint FindNavPoint(string navPointID)
    {
        if (_navPoints == null || _navPoints.Length == 0)
        {
            Debug.LogError("No Navpoints Found");
            return null;
        }
        for (int i = 0; i < _navPoints.Length; i++)
        {
            // String equality is exact and case-sensitive. If two nav points share an ID, the
            // first one in the cached array wins.
            if (_navPoints[i].NavPointID == navPointID)
                return _navPoints[i];
        }
        Debug.LogError("Navpoint '" + navPointID + "' not found");
        return null;
    }
}
