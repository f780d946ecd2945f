using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CALMENO
{
    // this is a convenience script that will play a sound every time the toggle is pressed
    [RequireComponent(typeof(Toggle))]
    public class SimpleAudioToggle : MonoBehaviour, IPointerClickHandler
    {
        //audioclips
        [SerializeField]
        SimpleAudioClip ClipOnToggleOn;
        [SerializeField]
        SimpleAudioClip ClipOnToggleOff;

        //cached ref
        Toggle _toggle;

        /// <summary>
        /// RequireComponent keeps a Toggle on this object, so this lookup finds one.
        /// </summary>
        private void Awake()
        {
            //grab toggle
            _toggle = GetComponent<Toggle>();
        }

        #region IPointerClickHandler

        /// <summary>
        /// Only pointer clicks reach here. Setting isOn from code or through keyboard submit plays
        /// no sound.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            //do a toggle check before playing any audio
            if (_toggle.isOn)
            {
                SimpleAudioManager.PlayAudioclipOneshot(ClipOnToggleOn);
            }
            else
            {
                SimpleAudioManager.PlayAudioclipOneshot(ClipOnToggleOff);
            }
        }

        #endregion
    }
}
