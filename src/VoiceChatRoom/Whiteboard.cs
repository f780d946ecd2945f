/*
 * Shows a whiteboard headline chosen from the current VoiceChatStates and the room settings, and
 * moves the board instantly or with a DOTween tween. The headline stays hidden from Start until
 * UpdateHeadline is called, and OnDestroy removes state-machine actions owned by this object.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using Utilities.Localization;
using CALMENO;

namespace VoiceChatRoom
{
    public class Whiteboard : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _headline;

        void Start()
        {
            Clear();
        }

        private void OnDestroy()
        {
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        private void Clear()
        {
            _headline.gameObject.SetActive(false);
        }

        public void UpdateHeadline()
        {
            Debug.Log("UpdateHeadline");

            // States are checked in this order and the first matching pair wins, so if a lightning
            // state and an exchange state are both set, the lightning headline is shown; with none
            // set, the group name is used.
            if (MultiStateMachine<VoiceChatStates>.IsAnyStateSet(VoiceChatStates.PreLightning, VoiceChatStates.Lightning))
            {
                // The exact settings value "Kein Motto" means no theme, so the localized generic
                // lightning label replaces it.
                if (VoiceChatRoomData.Settings.LightningRoundTheme == "Kein Motto")
                {
                    SetHeadline(Localizer.Instance["UILabel_LightningRound"]);
                }
                else
                {
                    SetHeadline(VoiceChatRoomData.Settings.LightningRoundTheme);
                }
            }
            else if (MultiStateMachine<VoiceChatStates>.IsAnyStateSet(VoiceChatStates.PreExchange, VoiceChatStates.Exchange))
            {
                SetHeadline(VoiceChatRoomData.Settings.ExchangeTheme);
            }
            else if (MultiStateMachine<VoiceChatStates>.IsAnyStateSet(VoiceChatStates.PreFinishing, VoiceChatStates.Finishing))
            {
                SetHeadline(Localizer.Instance["UILabel_FinishingRound"]);
            }
            else if (MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.MeetingOver))
            {
                SetHeadline(Localizer.Instance["UILabel_GoodBye"]);
            }
            else
            {
                SetHeadline(VoiceChatRoomData.Settings.GroupName);
            }
        }

        private void SetHeadline(string headlineText)
        {
            Debug.Log("SetHeadline " + headlineText);
            _headline.gameObject.SetActive(true);
            _headline.text = headlineText;
        }

        public void MoveTo( Vector3 newPos )
        {
            // Killing tweens first stops a running DOMove from overriding the new position on
            // later frames.
            transform.DOKill();
            transform.localPosition = newPos;
        }

        public void MoveTo( Vector3 endpoint, float time)
        {
            transform.DOKill();
            transform.DOMove(endpoint, time);
        }
    }
}
