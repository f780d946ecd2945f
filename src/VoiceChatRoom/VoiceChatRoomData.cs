/*
 * Holds the shared state of one voice chat room in static fields: its settings, the room state,
 * the local player's ID, the ordered member list and a server clock offset. Other room code reads
 * and writes this state directly, and the helpers keep the member list to at most one entry per
 * ID. Clear resets the room between meetings. Server time is estimated from the stored offset plus
 * local unscaled time.
 */
using System.Collections.Generic;
using UnityEngine;


namespace VoiceChatRoom
{
	public struct RoomSettings
	{
		/// <summary>
		/// True only when Type equals one of the four big room variants; any other value, including
		/// the default 0, is treated as a normal room.
		/// </summary>
		public bool IsBigRoom => Type== (int)RoomType.MeetingRoomBig || Type == (int)RoomType.ForestBig || Type == (int)RoomType.CabinBig || Type == (int)RoomType.BeachBig;
		
		public int Type;
		
		/// <summary>
		/// Read elsewhere as minutes: the info display multiplies it by 60 to get the speaking time
		/// in seconds.
		/// </summary>
		public float ExchangeSpeakTime;
		public bool LighningRoundIsActive;
		public bool ExchangeRoundIsFreeflow;
		public bool FinishingRoundIsActive;

		public string ExchangeTheme;

		public bool NoComments;
		
		public string Rules;
		
		public string LightningRoundTheme;
		
		public string GroupName;
		public string ImageURL;
		
		public int TotalMeetingDuration;
	}
		
	public static class VoiceChatRoomData
	{

		public static string PlayfabSharedGroupID;
		public static uint OffsetToServerTime;

		public static RoomSettings Settings;

		public static RoomState CurrentRoomState = new RoomState() { Phase = RoomPhase.NotInitialized} ;

		public static string LocalPlayerPlayfabID;
		
		public static List<PlayerData> MemberList = new List<PlayerData>();

		public static void Clear()
		{
			PlayfabSharedGroupID = null;
			// Replaces the whole struct, so every setting returns to its default except the
			// meeting duration, which becomes 3600.
			Settings = new RoomSettings()
			{
				TotalMeetingDuration = 3600
			};
			
			LocalPlayerPlayfabID = null;
			
			MemberList = new List<PlayerData>();
			
			CurrentRoomState = new RoomState() { Phase = RoomPhase.NotInitialized} ;
		}

		public static uint GetCurrentServerTime()
		{
			// Fractional seconds are truncated; with an offset of 1000 and an unscaled time of
			// 12.7, the result is 1012.
			return OffsetToServerTime + (uint)Time.unscaledTime;
		}
		public static bool AmIFirstPlayer()
		{
			// An empty list answers false instead of indexing out of range.
			if (MemberList.Count == 0)
			{
				return false;
			}
			
			// List order matters here. SetMemberData replaces entries in place, so the first
			// member stays first until the list is rebuilt.
			return MemberList[0].PlayfabID == LocalPlayerPlayfabID;
		}
		
		public static PlayerData GetOrCreateMember(string playfabID)
		{
			// Linear search by ID. When no entry matches, a new one is appended, so repeated calls
			// with the same ID never create duplicates.
			foreach (var memberData in MemberList)
			{
				if (memberData.PlayfabID == playfabID)
				{
					return memberData;
				}
			}

			var newMemberData = new PlayerData()
			{
				PlayfabID = playfabID,
			};

			MemberList.Add(newMemberData);

			return newMemberData;
		}
		
		public static bool TryGetMember(string playfabID, out PlayerData playerData)
		{
			foreach (var memberData in MemberList)
			{
				if (memberData.PlayfabID == playfabID)
				{
					playerData = memberData;
					return true;
				}
			}

			// On a miss the out value is a default-constructed PlayerData, so callers that ignore
			// the return value still get an object with empty fields.
			playerData = new PlayerData();
			return false;
		}

		public static void SetMemberData(PlayerData playerData)
		{
			// Overwrites the first entry with a matching ID at its current position, which keeps
			// member order, and appends only when the ID is new.
			for (int i = 0; i < MemberList.Count; i++)
			{
				if (MemberList[i].PlayfabID == playerData.PlayfabID)
				{
					MemberList[i] = playerData;
					return;
				}		
			}
			
			MemberList.Add(playerData);
		}
		
		
	}

}
