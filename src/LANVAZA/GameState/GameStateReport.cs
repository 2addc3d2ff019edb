/*
 * Shows the post-battle report: once both report prefabs are cached, it opens the team, chaos or
 * Tfare report according to the BattleMode saved in ReportStateData, and on exit destroys the
 * battle's root object and resets the report data.
 */
using UnityEngine;
using GameFramework;

namespace LANVAZA.GameState
{
    public class GameStateReport
    {
        public GameStateReport()
        {
        }

        public void Enter()
        {
            var uiNames = new string[] { "Assets/LANVAZA/UI/Report/Resources/Report/UI_ReportMeleeMode.prefab", "Assets/LANVAZA/UI/Report/Resources/Report/UI_ReportTeamMode.prefab" };

            UIManager.Instance.PushUIInfoCacheAsync(uiNames, (GameFramework.UIInfo[] uiInfos) =>
            {
                // Any other BattleMode opens no report screen.
                if (GameData.ReportStateData.BattleStateData.BattleMode == BattleMode.Team)
                {
                    UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Report/Resources/Report/UI_ReportTeamMode.prefab", false);
                }
                else if (GameData.ReportStateData.BattleStateData.BattleMode == BattleMode.Chaos)
                {
                    UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Report/Resources/Report/UI_ReportMeleeMode.prefab", false);
                }
                else if (GameData.ReportStateData.BattleStateData.BattleMode == BattleMode.Tfare)
                {
                    UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Report/Resources/Report/UI_ReportTfareMode.prefab", false);
                }
            });
        }

        public void Exit()
        {
            // The battle's root object is kept through the report and is destroyed only here, when
            // the report state is left.
            UnityEngine.Object.Destroy(GameData.ReportStateData.BattleStateData.BattleRoot);
            GameData.ReportStateData = new ReportStateData();
            UIManager.Instance.UICamera.clearFlags = CameraClearFlags.SolidColor;
        }
    }
}
