/*
 * Represents one room member in the scene through a Character it spawns as a child object. It
 * forwards look, movement, comment, emotion and animation requests to that character, and turns
 * target transforms into a facing direction. Every frame it sets the character's mic display from
 * Vivox speech detection for the participant whose account name equals PlayfabID. SpawnCharacter
 * has to run before any other method, because every other method uses the spawned character.
 */
using System.Collections;
using UnityEngine;
using VivoxUnity;

namespace VoiceChatRoom
{
	public class VoiceChatRoomMember : MonoBehaviour
	{
		[SerializeField] private Character _characterPrefab;
		[SerializeField] private Character _characterPlayerPrefab;
		
		private Character _character;
		
		/// <summary>
		/// -1 marks a member without an assigned position.
		/// </summary>
		public int PositionIndex = -1;
		public string PlayfabID;

		/// <summary>
		/// Set to true on spawn; nothing in this class clears it.
		/// </summary>
		public bool HasJustEntered;

		#region Initializing
		
		public void SpawnCharacter(Transform spawnPos, bool isPlayer = false)
		{
			if (isPlayer)
			{
				// The player and non-player prefabs differ only in which one is used. Both are
				// parented to this object, so destroying the member also removes its character.
				_character = Instantiate(_characterPlayerPrefab, spawnPos.position, Quaternion.identity, transform);
			}
			else
			{
				_character = Instantiate(_characterPrefab, spawnPos.position, Quaternion.identity, transform);
			}
			
			_character.Stand();

			HasJustEntered = true;
		}
		
		public Transform GetCharacterTransform()
		{
			return _character.transform;
		}
		#endregion
		#region Look
		public void SetLook(string lookString)
		{
			_character.SetLookDefinition(lookString);
		}
		
		public void SetRandomLook(string seedString)
		{
			_character.GenerateRandomLook(seedString);
		} 
		#endregion
		
		#region Movement

		public void MoveTo(Transform transform, Character.CharacterState stateAfterMovement, bool tweenToFinalPosition)
		{
			// The target transform supplies both the position and, through its rotation, the
			// direction to face on arrival.
			var dir = FacingDirectionFromTransform(transform);
			_character.MoveTo(transform.position, stateAfterMovement, dir, tweenToFinalPosition);
		}
		
		public void MoveTo(Transform transform)
		{
			var dir = FacingDirectionFromTransform(transform);
			_character.MoveTo(transform.position, Character.CharacterState.Standing, dir, false);
		}

		public void StopMovement()
		{
			_character.StopMoving(Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange);
		}


		public void MoveTo(Vector3 position)
		{
			_character.MoveTo(position, Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange, false);
		}

		public void MoveDir(Vector3 direction)
		{
			// Input with a squared length of 0.001 or less (a length of about 0.03) is treated as
			// no input and stops the character.
			if (direction.sqrMagnitude > 0.001f)
			{
				_character.MoveInDirection(direction, Character.CharacterState.Standing,
					Character.CharacterFacingDirection.DontChange);
			}
			else
			{
				_character.StopMoving(Character.CharacterState.Standing,
					Character.CharacterFacingDirection.DontChange);
			}
		}

		public void PhaseTo(Transform transform)
		{
			var dir = FacingDirectionFromTransform(transform);
			_character.PhaseTo(transform.position, Character.CharacterState.Standing, dir);
		}
		
		public void PhaseTo(Transform transform, Character.CharacterState stateAfterMovement)
		{
			var dir = FacingDirectionFromTransform(transform);
			_character.PhaseTo(transform.position, stateAfterMovement, dir);
		}
		
		public void PhaseTo(Vector3 position)
		{
			_character.PhaseTo(position, Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange);
			
		}
		
		private static Character.CharacterFacingDirection FacingDirectionFromTransform(Transform transform)
		{
			// Any nonzero Y rotation counts as facing left. For example, 180 gives FaceLeft and 0
			// gives FaceRight; there is no other mapping.
			if (transform.eulerAngles.y != 0)
			{
				return Character.CharacterFacingDirection.FaceLeft;
			}
			return Character.CharacterFacingDirection.FaceRight;
		}
		#endregion


		public void MakeComment(string comment, float delay = 0f)
		{
			_character.MakeComment(comment, delay);
		}

		public void ShowEmotion(Character.EmotionState emotionState, float duration = 0f)
		{
			_character.ShowEmotion(emotionState, duration);
		}

		public void SetAnimationState(Character.CharacterState state, float duration = 0f)
		{
			_character.SetState(state, duration);
		}
		
		void Update()
		{
			float talkingLevel = 0f;
			
			var vivoxVoiceLogic = VivoxVoiceManager.Instance;
			
			// Without a transmitting session, the level stays 0 and the mic shows as off.
			if (vivoxVoiceLogic.TransmittingSession != null)
			{
				foreach (var participant in vivoxVoiceLogic.TransmittingSession.Participants)
				{
					if (participant.Account.Name == PlayfabID)
					{
						// Speech detection is binary, so the level is only ever 0 or 1. If several
						// participants match, the last one decides.
						talkingLevel = participant.SpeechDetected ? 1f : 0f;
					}
				}
					
			}
			
			
			_character.HasMic(talkingLevel > 0f);
		}
		
		public void WalkToAndDestroy(Vector3 position)
		{
			StartCoroutine(WalkToAndDestroyCoroutine(position));
		}

		IEnumerator WalkToAndDestroyCoroutine(Vector3 position)
		{
			_character.MoveTo(position, Character.CharacterState.Standing, Character.CharacterFacingDirection.DontChange, false);
			// Three frames pass before IsCurrentlyWalking is polled. The loop then waits until
			// walking ends and destroys the whole member object.
			yield return null;
			yield return null;
			yield return null;
			while (_character.IsCurrentlyWalking)
			{
				yield return null;
			}
			Destroy(gameObject);
		}
	}

}
