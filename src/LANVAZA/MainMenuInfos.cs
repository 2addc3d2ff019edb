/*
 * Plain data holders for main-menu data: two empty classes, a rank row, and the player's own row,
 * which adds a rank.
 */
namespace LANVAZA
{
    public class TaskInfo
    {
    }

    public class ActivityProfile
    {
    }

    public class rankInfo
    {
        public int score;
        public string nickname;
        public int max_score;
        public int max_rank;
    }

    public class myRankInfo
    {
        public int rank;
        public int score;
        public string nickname;
        public int max_score;
        public int max_rank;
    }
}
