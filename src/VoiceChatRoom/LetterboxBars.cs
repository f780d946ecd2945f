/*
 * Sizes and toggles letterbox bar images to fit the screen's aspect ratio, recomputing only when
 * the screen size changes. The parent bars object is shown and hidden by Show and Hide, which are
 * registered in Start for the InsideRoom state.
 */
using UnityEngine;
using UnityEngine.UI;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{
    public class LetterboxBars : MonoBehaviour
    {
        private int lastScreenWidth;
        private int lastScreenHeight;

        [SerializeField]
        private GameObject _bars;
        [SerializeField]
        private Image[] _barImages;

        void Update()
        {
            // Both fields start at 0, so the first frame always recomputes.
            if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
            {
                lastScreenWidth = Screen.width;
                lastScreenHeight = Screen.height;

                float ratio = (float)lastScreenWidth / (float)lastScreenHeight;

                if (ratio < 1.7f)
                {
                    foreach( var bar in _barImages)
                    {
                        // Bar height is (16 / ratio - 9) * 60. At 4:3 the ratio is 1.333, 16 /
                        // 1.333 = 12, 12 - 9 = 3, giving 180.
                        bar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (16.0f / ratio - 9.0f) * 60f);
                        bar.gameObject.SetActive(true);
                    }
                }
                else
                {
                    foreach( var bar in _barImages)
                        bar.gameObject.SetActive(false);
                    // ratios of 1.7 and above have no letterboxes
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            Hide();
            AddStatesAction( 
                new VoiceChatStates[]{VoiceChatStates.InsideRoom}
                , null, null
                , Show    // all 
                , Hide   // none
                , this
                );
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        private void Hide()
        {
            _bars.SetActive(false);
        }

        private void Show()
        {
            _bars.SetActive(true);
        }
    }
}
