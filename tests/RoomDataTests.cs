/*
 * Exercises the static room data: member lookup by ID, list order and first player, the defaults
 * restored by Clear, big room types, server time from an offset, and KeyValueStore defaults.
 */
using CALMENO;
using VoiceChatRoom;
using Xunit;

namespace Tests
{
    public class RoomDataTests
    {
        [Fact]
        public void MembersAreKeptByIdInOrderAndTheFirstIsTheFirstPlayer()
        {
            Fresh.Start("chattool");
            Assert.False(VoiceChatRoomData.AmIFirstPlayer());

            VoiceChatRoomData.LocalPlayerPlayfabID = "me";
            // Asking for "other" twice leaves one entry, so the list holds two members.
            VoiceChatRoomData.GetOrCreateMember("other");
            VoiceChatRoomData.SetMemberData(new PlayerData { PlayfabID = "me", DisplayName = "Me" });
            VoiceChatRoomData.GetOrCreateMember("other");
            Assert.Equal(2, VoiceChatRoomData.MemberList.Count);
            // "other" was added first, so the local player is not the first player.
            Assert.False(VoiceChatRoomData.AmIFirstPlayer());

            // Setting data for a member that exists keeps its place at the head of the list.
            VoiceChatRoomData.SetMemberData(new PlayerData { PlayfabID = "other", DisplayName = "Other" });
            Assert.Equal("other", VoiceChatRoomData.MemberList[0].PlayfabID);
            Assert.True(VoiceChatRoomData.TryGetMember("me", out var me));
            Assert.Equal("Me", me.DisplayName);
            Assert.False(VoiceChatRoomData.TryGetMember("nobody", out _));

            VoiceChatRoomData.Clear();
            Assert.Empty(VoiceChatRoomData.MemberList);
            // Clear also restores the default settings and the uninitialised room phase.
            Assert.Equal(3600, VoiceChatRoomData.Settings.TotalMeetingDuration);
            Assert.Equal(RoomPhase.NotInitialized, VoiceChatRoomData.CurrentRoomState.Phase);
        }

        [Fact]
        public void BigRoomsAreTheEvenTypesAndServerTimeRunsWithTheClock()
        {
            Fresh.Start("chattool");
            Assert.True(new RoomSettings { Type = (int)RoomType.ForestBig }.IsBigRoom);
            Assert.False(new RoomSettings { Type = (int)RoomType.CabinSmall }.IsBigRoom);

            // Server time is the offset plus the elapsed seconds: 1000 plus a 2 second wait gives
            // 1002.
            VoiceChatRoomData.OffsetToServerTime = 1000;
            Fresh.Run("wait 2");
            Assert.Equal(1002u, VoiceChatRoomData.GetCurrentServerTime());
        }

        [Fact]
        public void KeyValueStoreReturnsTheDefaultOnlyForAbsentKeys()
        {
            Fresh.Start("chattool");
            Assert.Equal("fallback", KeyValueStore.GetValue("k", "fallback"));
            // A stored empty string counts as present, so the default is not returned.
            KeyValueStore.SetValue("k", "");
            Assert.True(KeyValueStore.HasKey("k"));
            Assert.Equal("", KeyValueStore.GetValue("k", "fallback"));
            KeyValueStore.SetValue("k", "v");
            Assert.Equal("v", KeyValueStore.GetValue("k"));
        }
    }
}
