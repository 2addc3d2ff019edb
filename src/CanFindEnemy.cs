/*
 * Succeeds as soon as any character of another faction, other than itself, lies within CheckRadius
 * and is alive, and fails otherwise. Distance uses the same scaling as the other range checks:
 * radius squared times 1,000,000.
 */
using UnityEngine;
using System.Collections.Generic;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class CanFindEnemy : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedInt CheckRadius;

    public override TaskStatus OnUpdate()
    {
        //获取范围内角色
        List<Character> allCharacter = CharacterManager.Instance.FindCharacters((Character c) =>
        {
            return c.CharacterData.faction != character.CharacterData.faction;
        });
        for (int i = 0; i < allCharacter.Count; i++)
        {
            if (allCharacter[i] != character && IntVector2.SqrScaleDistance(allCharacter[i].CharacterData.position
                , character.CharacterData.position) <= CheckRadius.Value * CheckRadius.Value * 1000L * 1000L)
            {
                switch (allCharacter[i].CharacterData.type)
                {
                    // Aircraft are tested with IsAlive here, where target selection and escape use
                    // IsShow; other character types are ignored.
                    case "Aircraft":
                        if (((LANVAZA.Aircraft)allCharacter[i]).IsAlive)
                            return TaskStatus.Success;
                        break;
                    case "Monster":
                        if (((LANVAZA.Monster)allCharacter[i]).IsAlive)
                            return TaskStatus.Success;
                        break;
                    default: break;
                }
            }
        }
       

        return TaskStatus.Failure;
    }
}
