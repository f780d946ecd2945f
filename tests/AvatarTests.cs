/*
 * Drives the tech scene through Fresh's click, wait and show commands, and checks the Character
 * components that the AddCharacter button creates. One test covers the scene's buttons for rooms,
 * camera rig, animation and UI. The others call a single character's methods directly and check
 * look codes and random-look ranges, walking and tweening, and timed states and emotions. Timed
 * checks wait on both sides of a duration, for example 0.9 s and 1.1 s around 1 s, to see the
 * state before and after it ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Character;

namespace Tests
{
    public class AvatarTests
    {
        /// <summary>
        /// FindObjectsOfType gives no set order, so the tests index into it only when a single
        /// character exists.
        /// </summary>
        static Character[] Characters() => Object.FindObjectsOfType<Character>();

        /// <summary>
        /// The mouth material's integer _Style stands for the face shown; the tests compare it with
        /// fixed numbers.
        /// </summary>
        static int MouthStyle(Character character) =>
            character.transform.Find("Model/Spine/HeadRoot/HeadScale/Mouth").GetComponent<Renderer>().material.GetInt("_Style");

        [Fact]
        public void TechSceneButtonsDriveRoomsCharactersAndUi()
        {
            Fresh.Start("tech");
            Fresh.Run("click AddCharacter", "click AddCharacter");
            Assert.Equal(2, Characters().Length);
            Assert.Contains("MeetingRoom_A: [room]", Fresh.Run("show"));

            Fresh.Run("click NextRoom");
            var shown = Fresh.Run("show");
            Assert.Contains("MeetingRoom_B: [room]", shown);
            Assert.DoesNotContain("MeetingRoom_A", shown);
            // Splitting on the tag gives one more piece than there are matches, so 2 means both
            // characters moved to room B.
            Assert.Equal(2, shown.Split("[character ").Length - 1);

            var rig = GameObject.Find("MeetingRoom_B/CameraRig").transform;
            Fresh.Run("click CameraChaircircle", "wait 6");
            // Six seconds is enough for the rig to reach the chair-circle position exactly.
            Assert.Equal(new Vector3(0, 3, -6), rig.localPosition);
            Fresh.Run("click CameraLobby", "wait 6");
            Assert.Equal(new Vector3(0, 1.5f, -10), rig.localPosition);

            // The 0.1 s wait is needed because Unity destroys objects only at the end of the
            // frame, so the removed character would still be found without it.
            Fresh.Run("click PlayAnimations", "click StopAnimations", "click RemoveCharacter", "wait 0.1");
            Assert.Single(Characters());

            Fresh.Run("click HideUI");
            Assert.DoesNotContain("AddCharacter", Fresh.Run("show"));
            Fresh.Run("click ShowUI", "click HideRoom");
            shown = Fresh.Run("show");
            Assert.Contains("AddCharacter", shown);
            Assert.DoesNotContain("[room]", shown);
        }

        [Fact]
        public void LookCodesRoundTripAndRandomLooksStayInTheirRanges()
        {
            Fresh.Start("tech");
            Fresh.Run("click AddCharacter");
            var character = Characters()[0];
            for (int i = 0; i < 50; i++)
            {
                var look = character.GenerateRandomLook("seed" + i);
                // Assert.InRange is inclusive at both ends, so HairStyle and GlassesStyle may
                // equal their AMOUNT constant while ShirtStyle starts at 1.
                Assert.InRange(look.BodySize, 40, 59);
                Assert.InRange(look.SkinTone, 0, CharacterLook.AMOUNT_OF_SKINTONES - 1);
                Assert.InRange(look.HairStyle, 0, CharacterLook.AMOUNT_OF_HAIRSTYLES);
                Assert.InRange(look.ShirtStyle, 1, CharacterLook.AMOUNT_OF_SHIRTSTYLES);
                Assert.InRange(look.ShoesTone, 0, CharacterLook.AMOUNT_OF_CLOTHESTONES - 1);
                Assert.InRange(look.GlassesStyle, 0, CharacterLook.AMOUNT_OF_GLASSESSTYLES);
                Assert.InRange(look.VoicePitch, 0, 1);
            }

            var code = character.GetCurrentLookString();
            // A look code is 18 comma-separated integers; setting one and reading it back must
            // give the same text.
            character.SetLookDefinition("1,2,3,4,5,6,7,8,9,10,11,12,13,2,3,1,50,20");
            Assert.Equal("1,2,3,4,5,6,7,8,9,10,11,12,13,2,3,1,50,20", character.GetCurrentLookString());
            character.SetLookDefinition(code);
            Assert.Equal(code, character.GetCurrentLookString());
            // The definition rebuilt from the code must compare equal to the character's current
            // one.
            Assert.Equal(character.GetLookDefinition(), CharacterLook.CharacterLookDefinition.DeserializeFromString(code));

            character.SetVoicePitch(VoicePitch.HIGH);
            Assert.Equal(1, character.GetLookDefinition().VoicePitch);
        }

        [Fact]
        public void WalkingReachesItsTargetAndTakesTheStateAfterIt()
        {
            Fresh.Start("tech");
            Fresh.Run("click AddCharacter");
            var character = Characters()[0];
            // PhaseTo places the character at the origin at once; MoveTo then walks 4 units left
            // and takes Sitting facing left on arrival.
            character.PhaseTo(Vector3.zero, CharacterState.Standing, CharacterFacingDirection.FaceRight);
            character.MoveTo(new Vector3(-4, 0, 0), CharacterState.Sitting, CharacterFacingDirection.FaceLeft, false);
            Fresh.Run("wait 0.5");
            Assert.True(character.IsCurrentlyWalking);
            Fresh.Run("wait 5");
            Assert.False(character.IsCurrentlyWalking);
            // Arrival is checked within 0.2 units, not exactly.
            Assert.True(Vector3.Distance(character.transform.position, new Vector3(-4, 0, 0)) < 0.2f);
            Assert.EndsWith("Sitting]", Fresh.Run("show Character(Clone)").Trim());

            // steering after a tween starts from where the tween ended
            character.GetComponent<CharacterNavigation>().TweenToPosition(new Vector3(-2, 0, 0), 4f);
            Fresh.Run("wait 1");
            character.MoveInDirection(Vector3.forward, CharacterState.Standing, CharacterFacingDirection.DontChange);
            Fresh.Run("wait 0.5");
            Assert.Equal(-2f, character.transform.position.x, 2);
            Assert.True(character.transform.position.z > 0.5f);
        }

        [Fact]
        public void StatesAndEmotionsLastTheirDuration()
        {
            Fresh.Start("tech");
            Fresh.Run("click AddCharacter");
            var character = Characters()[0];
            // A duration of 0 sets a state that stays; the 1 s Waving then runs on top and is
            // expected to fall back to Sitting.
            character.SetState(CharacterState.Sitting, 0f);
            character.SetState(CharacterState.Waving, 1f);
            Fresh.Run("wait 0.9");
            Assert.EndsWith("Waving]", Fresh.Run("show Character(Clone)").Trim());
            Fresh.Run("wait 0.2");
            Assert.EndsWith("Sitting]", Fresh.Run("show Character(Clone)").Trim());

            character.ShowEmotion(EmotionState.Angry, 1f);
            // Angry is expected to give mouth style 10, and style 1 once its second is over.
            Assert.Equal(10, MouthStyle(character));
            Fresh.Run("wait 1.1");
            Assert.Equal(1, MouthStyle(character));

            // A 0 duration is expected to keep Sad with no end, so style 4 is still shown after 2
            // s.
            character.ShowEmotion(EmotionState.Sad, 0f);
            Fresh.Run("wait 2");
            Assert.Equal(4, MouthStyle(character));
        }
    }
}
