/*
 * Plays the assigned SimpleAudioClip through SimpleAudioManager whenever the Button on the same
 * GameObject is clicked; RequireComponent makes sure that Button exists when Awake registers the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALMENO
{
    [RequireComponent(typeof(Button))]
    public class SimpleAudioButton : MonoBehaviour
    {
        [SerializeField] private SimpleAudioClip ClipOnClick;

        Button _button;

        void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            SimpleAudioManager.PlayAudioclipOneshot(ClipOnClick);
        }
    }
}
