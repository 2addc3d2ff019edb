namespace LANVAZA
{
    /// <summary>
    /// The player's profile: empty until the server's s2c_player_profile reply fills it
    /// (TcpReceiveMsgFactory).
    /// </summary>
    public class ProfileData
    {
        public static ProfileData Instance { get; } = new ProfileData();

        public ProfilePlayer ProfilePlayer = new ProfilePlayer();
        public ProfileAircraft[] ProfileAircrafts = new ProfileAircraft[0];

        /// <summary>
        /// Money type 1 is gold and 2 is diamond; the profile holds no other money.
        /// </summary>
        public int GetMoneyNumByType(int moneyType)
        {
            switch (moneyType)
            {
                case 1:
                    return ProfilePlayer.gold;
                case 2:
                    return ProfilePlayer.diamond;
                default:
                    return 0;
            }
        }
    }

    public class ProfilePlayer
    {
        public int cur_aircraft_id;
        public int gold;
        public int diamond;
    }

    public class ProfileAircraft
    {
        public int id;
    }
}
