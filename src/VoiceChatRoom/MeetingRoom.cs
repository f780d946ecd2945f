/*
 * Controls one meeting room: its visibility, its camera and whiteboard placement, and a painting
 * whose texture is downloaded from a URL. The room is hidden through Hide and reappears through
 * Show, both registered for the CharacterDesigner state. Show also re-shows the painting, but only
 * if a texture is loaded. Camera and whiteboard move together between a start position and a
 * chair-circle position, either animated or snapped. UpdatePainting cancels any running download
 * before starting a new one, and the two painting objects are shown only after a successful load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom{

    public class MeetingRoom : MonoBehaviour{
        [SerializeField]
        private CameraRig _cameraRig;

        [SerializeField]
        private Transform _spawnpoint;

        [SerializeField]
        private GameObject _painting;
        [SerializeField]
        private GameObject _painting_additional;
        [SerializeField]
        private RawImage _paintingImage;
        [SerializeField]
        private RawImage _paintingImage_additional;
        
        [SerializeField]
        private Transform _roomTransform;
        [SerializeField]
        private Whiteboard _whiteboard;

        public Transform[] ChairCircle_Positions;
        public Transform[] StandPositions;
        
        [SerializeField]
        private Vector3 _cameraStartPos;
        [SerializeField]
        private Vector3 _cameraEndPos;

        [SerializeField]
        private Vector3 _whiteboardStartPos;
        [SerializeField]
        private Vector3 _whiteboardEndPos;


        #region Preview Character
    #region For Preview Purposes Only
    [Header("For Preview Purposes Only")]
    public Character Preview_ChatToolCharacter;
    #endregion
    #endregion
        // Use this for initialization
        void Start(){
            // Clearing the texture first means Show, called next, keeps the painting hidden until
            // a download succeeds.
            _paintingImage.texture = null;
            
            Show();
            // show room only if designer is not active
            AddStatesAction(new VoiceChatStates[]{VoiceChatStates.CharacterDesigner}, null, null, Hide, Show, this );
        }

        public Transform GetSpawnpoint(){
            return _spawnpoint;
        }

        public void GotoStartPosition(float transitionTime)
        {
            // A transition time of zero or below snaps both camera and whiteboard into place
            // instead of animating them.
            if(transitionTime > 0)
            {
                _cameraRig.DollyTo(_cameraStartPos, transitionTime);
                MoveWhiteboard(_whiteboardStartPos, transitionTime);
            }
            else
            {
                _cameraRig.SetPosition(_cameraStartPos);
                MoveWhiteboard(_whiteboardStartPos);
            }
        }

        public void GotoChaircirclePosition(float transitionTime)
        {
            Debug.Log("Cam dolly to " + _cameraEndPos.ToString());
            if(transitionTime > 0)
            {
                _cameraRig.DollyTo(_cameraEndPos, transitionTime);
                MoveWhiteboard(_whiteboardEndPos, transitionTime);
            }
            else
            {
                _cameraRig.SetPosition(_cameraEndPos);
                MoveWhiteboard(_whiteboardEndPos);
            }

        }


        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

		
        public void Hide(){
            _roomTransform.gameObject.SetActive(false);
        }
		
		public void Show(){
            _roomTransform.gameObject.SetActive(true);
            // Only the main painting is toggled here; the additional one keeps whatever state
            // UpdatePainting or LoadTexture last gave it.
            _painting.SetActive(_paintingImage.texture != null);
        }
        /// <summary>
        /// Holds the running LoadTexture enumerator so a later UpdatePainting call can stop it.
        /// </summary>
        private IEnumerator _loadingCoroutine;

        public void UpdatePainting(string paintingURL)
        {
            Debug.Log("UpdatePainting " + paintingURL);
            // Stopping the earlier download keeps a slower, older request from overwriting the
            // texture of a newer URL.
            if (_loadingCoroutine != null)
                StopCoroutine(_loadingCoroutine);

            // A null or empty URL clears and hides both paintings without making any request.
            if (string.IsNullOrEmpty(paintingURL))
            {
                _paintingImage.texture = null;
                _painting.SetActive(false);
                _paintingImage_additional.texture = null;
                _painting_additional.SetActive(false);
                return;
            }

            _loadingCoroutine = LoadTexture(paintingURL);
            StartCoroutine(_loadingCoroutine);
        }

        private IEnumerator LoadTexture(string fileToLoad)
        {
            using UnityWebRequest wr = UnityWebRequestTexture.GetTexture(fileToLoad);
            // The using declaration disposes the request when the coroutine finishes; execution
            // resumes here once the request completes.
            yield return wr.SendWebRequest();

            // Check for errors
            if (wr.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(wr.error + " " + fileToLoad);
                _paintingImage.texture = null;
                _painting.SetActive(false);
                _paintingImage_additional.texture = null;
                _painting_additional.SetActive(false);
            }
            else
            {
                // Both RawImages share the one downloaded texture.
                var tex = ((DownloadHandlerTexture)wr.downloadHandler).texture;
                _paintingImage.texture = tex;
                _paintingImage_additional.texture = tex;
                _painting.SetActive(true);
                _painting_additional.SetActive(true);
            }
        }

        /// <summary>
        /// Both overloads forward to Whiteboard.MoveTo; the timed one is used for animated moves.
        /// </summary>
        public void MoveWhiteboard(Vector3 endpoint, float time)
        {
            _whiteboard.MoveTo(endpoint, time);
        }

        public void MoveWhiteboard(Vector3 endpoint)
        {
            _whiteboard.MoveTo(endpoint);
        }

        public void UpdateWhiteboard(){
            _whiteboard.UpdateHeadline();
        }
    }
}
