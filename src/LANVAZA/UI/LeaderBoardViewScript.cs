/*
 * Shows the team leaderboard. Setup wires the close button, caches the text fields of 50 fixed
 * rows plus the player's own row, and then sends a rank request. RefreshCurView copies the rank
 * list and the player's own entry from GameData.MainMenuStateData into those cached fields and
 * makes the filled rows visible. PlayerRankInfo and MyPlayerRankInfo each hold the looked-up
 * components of one row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameFramework;

namespace LANVAZA.UI
{
    public class LeaderBoardViewScript
    {
        /// <summary>
        /// Content object of the scroll view. Its children named 1 to 50 are the leaderboard rows.
        /// </summary>
        Transform scrollView;

        List<PlayerRankInfo> playerRankInfos = new List<PlayerRankInfo>();
        MyPlayerRankInfo myRankInfo = new MyPlayerRankInfo();

        public void Start(CustomView view)
        {
            SetLocalComponentAndTransform(view);
        }

        public void SetLocalComponentAndTransform(CustomView view)
        {
            Button closeButton = view.transform.Find("Top/closeBtn").GetComponent<Button>();
            closeButton.onClick.AddListener(() =>
                {
                    Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/LeaderBoard/Resources/LeaderBoard/UI_LeaderBoard.prefab", true);
                    Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenu.prefab", false);
                });

            scrollView = view.transform.Find("Center/Scroll View/Viewport/Content");
            // Expects exactly 50 rows already in the prefab. Row i is the child named i+1, so
            // index 0 is child "1".
            for (int i = 0; i < 50; i++)
            {
                PlayerRankInfo player_rank_info = new PlayerRankInfo();
                Transform item = scrollView.Find((i + 1).ToString());
                player_rank_info.Item = item;
                player_rank_info.Score = item.Find("score").GetComponent<Text>();
                player_rank_info.Name = item.Find("name").GetComponent<Text>();
                player_rank_info.MaxScore = item.Find("max_score").GetComponent<Text>();
                player_rank_info.MaxRank = item.Find("max_rank").GetComponent<Text>();
                playerRankInfos.Add(player_rank_info);
            }

            Transform myTransformTmp = view.transform.Find("Bottom/my");
            myRankInfo.Item = myTransformTmp;
            myRankInfo.Score = myTransformTmp.Find("score").GetComponent<Text>();
            myRankInfo.Name = myTransformTmp.Find("name").GetComponent<Text>();
            myRankInfo.MaxScore = myTransformTmp.Find("max_score").GetComponent<Text>();
            myRankInfo.MaxRank = myTransformTmp.Find("max_rank").GetComponent<Text>();
            myRankInfo.rank_1 = myTransformTmp.Find("rank_1").GetComponent<Image>();
            myRankInfo.rank_2 = myTransformTmp.Find("rank_2").GetComponent<Image>();
            myRankInfo.rank_3 = myTransformTmp.Find("rank_3").GetComponent<Image>();
            myRankInfo.Rank = myTransformTmp.Find("rank_num").GetComponent<Text>();

            // Sent last, after every row field and the player's own row have been cached.
            TcpSendMsgFunc.SendRankSvcTeamRank();
        }

        public void RefreshCurView(CustomView view, IMessage message)
        {
            // Fills at most min(list length, 50) rows. For example, 12 entries fill rows 1 to 12
            // and leave the rest unchanged.
            rankInfo[] rankInfosTmp = GameData.MainMenuStateData.RankInfo;
            if (rankInfosTmp != null)
            {
                for (int i = 0; i < rankInfosTmp.Length && i < playerRankInfos.Count; i++)
                {
                    if (playerRankInfos[i] != null)
                    {
                        playerRankInfos[i].Score.text = rankInfosTmp[i].score.ToString();
                        playerRankInfos[i].Name.text = rankInfosTmp[i].nickname;
                        playerRankInfos[i].MaxScore.text = rankInfosTmp[i].max_score.ToString();
                        playerRankInfos[i].MaxRank.text = rankInfosTmp[i].max_rank.ToString();

                        playerRankInfos[i].Item.gameObject.SetActive(true);
                    }
                }
            }
                
            myRankInfo myRankTmp = GameData.MainMenuStateData.MyRankInfo;
            if (myRankTmp != null)
            {
                myRankInfo.rank_1.gameObject.SetActive(false);
                myRankInfo.rank_2.gameObject.SetActive(false);
                myRankInfo.rank_3.gameObject.SetActive(false);
                myRankInfo.Rank.gameObject.SetActive(false);

                // Ranks 1 to 3 each show one image; any other value, including 0, shows the number
                // text instead. All four are hidden first so only one stays visible.
                switch (myRankTmp.rank)
                {
                    case 1:
                        myRankInfo.rank_1.gameObject.SetActive(true);
                        break;
                    case 2:
                        myRankInfo.rank_2.gameObject.SetActive(true);
                        break;
                    case 3:
                        myRankInfo.rank_3.gameObject.SetActive(true);
                        break;
                    default:
                        myRankInfo.Rank.text = myRankTmp.rank.ToString();
                        myRankInfo.Rank.gameObject.SetActive(true);
                        break;
                }
                myRankInfo.Score.text = myRankTmp.score.ToString();
                myRankInfo.Name.text = myRankTmp.nickname;
                myRankInfo.MaxScore.text = myRankTmp.max_score.ToString();
                myRankInfo.MaxRank.text = myRankTmp.max_rank.ToString();

                myRankInfo.Item.gameObject.SetActive(true);

            }
        }
    }

    /// <summary>
    /// Cached components of one leaderboard row, filled in SetLocalComponentAndTransform.
    /// </summary>
    public class PlayerRankInfo
    {
        public Transform Item;
        public Text Score;
        public Text Name;
        public Text MaxScore;
        public Text MaxRank;
    }

    /// <summary>
    /// Holds the same fields as PlayerRankInfo, plus the three top-rank images and the numeric rank
    /// text for the player's own row.
    /// </summary>
    public class MyPlayerRankInfo
    {
        public Image rank_1;
        public Image rank_2;
        public Image rank_3;
        public Text Rank;
        public Transform Item;
        public Text Score;
        public Text Name;
        public Text MaxScore;
        public Text MaxRank;
    }
}
