namespace VoiceChatRoom
{
    /// <summary>
    /// Invalid is 0, so a default or unset value never names a real room.
    /// </summary>
    public enum RoomType
    {
        Invalid	 	 = 0,

        MeetingRoomSmall = 1,
        MeetingRoomBig	 = 2,
        
        ForestSmall	 	 = 3,
        ForestBig		 = 4,			

        BeachSmall 		 = 5,
        BeachBig 		 = 6,

        CabinSmall		 = 7,
        CabinBig 		 = 8,

        /// <summary>
        /// A room without a scene of its own, where the members never move to the chair circle.
        /// </summary>
        Lite			 = 9
    }
}
