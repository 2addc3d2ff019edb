/*
 * Picks a fight target for an aircraft from characters of another faction within CheckRadius and
 * stores it in OutputTarget. Shown aircraft are candidates, while alive monsters serve only as a
 * fallback when no aircraft is in range. Among aircraft, the one with the lowest current HP wins.
 * The task succeeds when a target was stored, except that with three or more candidates a random
 * roll below EscapePercent fails it even though the target is already written.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class SelectFightTarget : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedCharacterLANVAZA OutputTarget;
    public SharedInt CheckRadius;
    public SharedInt EscapePercent;

    public override TaskStatus OnUpdate()
    {
        List< CharacterLANVAZA > targets = new List<CharacterLANVAZA>();
        List<CharacterLANVAZA> dangerTarget = new List<CharacterLANVAZA>();
        List<Character> allCharacter = CharacterManager.Instance.FindCharacters((Character c) =>
        {
            return c.CharacterData.faction != character.CharacterData.faction;
        });
        for (int i = 0; i < allCharacter.Count; i++)
        {
            // Positions are in thousandths, so the squared radius is scaled by 1,000,000: radius 8
            // compares against 64,000,000.
            if (allCharacter[i] != character && IntVector2.SqrScaleDistance(allCharacter[i].CharacterData.position
                , character.CharacterData.position) <= CheckRadius.Value * CheckRadius.Value * 1000L * 1000L)
            {
                switch (allCharacter[i].CharacterData.type)
                {
                    case "Aircraft":
                        if (((LANVAZA.Aircraft)allCharacter[i]).IsShow)
                            targets.Add(allCharacter[i] as CharacterLANVAZA);
                        break;
                    case "Monster":
                        if (((LANVAZA.Monster)allCharacter[i]).IsAlive)
                            dangerTarget.Add(allCharacter[i] as CharacterLANVAZA);
                        break;
                    default: break;
                }
            }
        }

        // With no aircraft in range, the target is the first alive monster found, or null, which
        // makes the task fail.
        if (targets.Count == 0)
        {
            if (dangerTarget.Count > 0)
                OutputTarget.Value = dangerTarget[0];
            else
                OutputTarget.Value = null;
        }
        else if (targets.Count == 1)
        {
            OutputTarget.Value = targets[0];
        }
        else if (targets.Count == 2)
        {
            List<int> allInfo = new List<int>();
            foreach (var item in targets)
            {
                switch (item.CharacterData.type)
                {
                    case "Aircraft":
                        allInfo.Add(((Aircraft)item).CharacterData.attribute.currHp);
                        break;
                    case "Monster":
                        allInfo.Add(((Monster)item).CharacterData.attribute.currHp);
                        break;
                    default:break;
                }
            }

            // With two candidates the lower current HP wins and ties go to the first: 500 against
            // 300 selects the second.
            OutputTarget.Value = allInfo[0] > allInfo[1] ? targets[1] : targets[0];
        }
        else if (targets.Count > 2)
        {
            // The scan starts at 10000, so if every candidate has 10000 or more HP the first
            // candidate, index 0, is kept.
            int minValue = 10000;
            int index = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                switch (targets[i].CharacterData.type)
                {
                    case "Aircraft":
                        if (minValue > ((Aircraft)targets[i]).CharacterData.attribute.currHp)
                        {
                            minValue = ((Aircraft)targets[i]).CharacterData.attribute.currHp;
                            index = i;
                        }
                        break;
                    case "Monster":
                        if (minValue > ((Monster)targets[i]).CharacterData.attribute.currHp)
                        {
                            minValue = ((Monster)targets[i]).CharacterData.attribute.currHp;
                            index = i;
                        }
                        break;
                    default: break;
                }

            }

            OutputTarget.Value = targets[index];
            // The roll comes after OutputTarget is set, so a failing result still leaves the
            // chosen target in the shared slot for other tasks.
            int randomPercent = CharacterManager.Instance.GetNextRandom(0, 100);
            if (randomPercent < this.EscapePercent.Value)
            {
                return TaskStatus.Failure;
            }
        }

        if (OutputTarget.Value != null)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
