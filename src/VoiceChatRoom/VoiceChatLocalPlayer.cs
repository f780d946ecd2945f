/*
 * Forwards the local character's mouse-driven movement to VoiceChatManager as move-to and
 * direction messages, and turns that movement on or off with the voice chat state. Awake hooks the
 * movement component's events and registers EnableMovement and DisableMovement with the state
 * machine under this object, which OnDestroy removes by owner. The three handlers share
 * _lastMovingDirection to skip repeated sends.
 */
using UnityEngine;

namespace VoiceChatRoom
{
    public class VoiceChatLocalPlayer : MonoBehaviour
    {
        private CharacterMouseMovement _mouseMovement;
        private Vector3 _lastMovingDirection;

        private void Awake()
        {
            _mouseMovement = GetComponent<CharacterMouseMovement>();
            _mouseMovement.MoveToTriggered += MoveToTriggered;
            _mouseMovement.StopMovementTriggered += StopMovementTriggered;
            _mouseMovement.MovingInDirection += MovingInDirection;

            // The result picks which of the two actions runs at once, so movement starts in the
            // matching state.
            if (CALMENO.MultiStateMachine<VoiceChatStates>.AddStatesAction(
                null,
                null,
                new[] { VoiceChatStates.PreMeeting, VoiceChatStates.MeetingOver },
                EnableMovement,
                DisableMovement, this))
            {
                EnableMovement();
            }
            else
            {
                DisableMovement();
            }            
        }

        private void OnDestroy()
        {
            CALMENO.MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        private void MovingInDirection(Vector3 direction)
        {
            // Small changes are dropped: (1,0,0) to (0.9,0,0.1) is about 0.14 apart, under 0.2, so
            // nothing is sent.
            if (Vector3.Distance(direction, _lastMovingDirection) < 0.2f)
            {
                return;
            }
            VoiceChatManager.SendMoveInDirectionMessage(direction);
            _lastMovingDirection = direction;
        }

        private void StopMovementTriggered()
        {
            // A stop is sent once, and repeated stops while already stopped are skipped.
            if (_lastMovingDirection == Vector3.zero)
            {
                return;
            }
            VoiceChatManager.SendMoveInDirectionMessage(Vector3.zero);
            _lastMovingDirection = Vector3.zero;
        }

        private void MoveToTriggered(Vector3 position)
        {
            VoiceChatManager.SendMoveToMessage(position);
            // A vertical direction, which no steering direction comes near, makes the next
            // direction change send even if it matches the one before the move-to, and lets a
            // stop through.
            _lastMovingDirection = Vector3.up;
        }

        private void DisableMovement()
        {
            _mouseMovement.CharacterMouseMovementEnabled = false;
        }

        private void EnableMovement()
        {
            _mouseMovement.CharacterMouseMovementEnabled = true;
        }


    }
}
