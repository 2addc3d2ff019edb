/*
 * Computes a direction for an aircraft to flee from nearby enemies and writes it to MoveDir.
 * Enemies are characters of another faction within CheckRadius, counting only shown aircraft and
 * alive monsters. With one enemy the direction points straight away from it. With two or more, the
 * offsets to the enemies are sorted by angle around the aircraft and neighbouring offsets are
 * paired into a ring; the pair that IntVecGroup ordering ranks last supplies the direction. With
 * no enemies the task fails and leaves MoveDir unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameFramework;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class CalEscapeDir : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedIntVector2 MoveDir;
    public SharedInt CheckRadius;

    public override TaskStatus OnUpdate()
    {
        //获取范围内角色
        List<Character> charcaters = new List<Character>();
        List<Character> allCharacter = CharacterManager.Instance.FindCharacters((Character c) => 
        {
            return c.CharacterData.faction != character.CharacterData.faction;
        });
        for (int i = 0; i < allCharacter.Count; i++)
        {
            if(allCharacter[i] != character && IntVector2.SqrScaleDistance(allCharacter[i].CharacterData.position
                , character.CharacterData.position) <= CheckRadius.Value * CheckRadius.Value * 1000L * 1000L)
            {
                switch (allCharacter[i].CharacterData.type)
                {
                    case "Aircraft":
                        if (((LANVAZA.Aircraft)allCharacter[i]).IsShow)
                            charcaters.Add(allCharacter[i]);
                        break;
                    case "Monster":
                        if (((LANVAZA.Monster)allCharacter[i]).IsAlive)
                            charcaters.Add(allCharacter[i]);
                        break;
                    default:break;
                }
            }
        }
        if(charcaters.Count == 1)
        {
            // Self minus enemy, so the vector points away from the single threat.
            this.MoveDir.Value = character.CharacterData.position - charcaters[0].CharacterData.position;
            return TaskStatus.Success;
        }
        else if(charcaters.Count >= 2)
        {
            List<IntVector2> checkVec = new List<IntVector2>();
            //计算与角色的向量
            foreach (var item in charcaters)
            {
                checkVec.Add(item.CharacterData.position - character.CharacterData.position);
            }
            //针对y轴进行排序
            checkVec.Sort((IntVector2 a, IntVector2 b) =>
            {
                int result = 0;
                // When the two offsets lie on opposite sides of the x axis, the lower one sorts
                // first: a.y = 3 and b.y = -2 give 1, so a goes after b.
                if (a.y * b.y < 0)
                {
                    return a.y > b.y ? 1 : -1;
                }
                else
                {
                    // Otherwise both share a half-plane. Each offset is paired with a reference
                    // axis vector, (-100, 0) for the upper half and (100, 0) for the lower, and a
                    // zero y takes the half of the other vector; IntVecGroup.CompareTo then orders
                    // the two pairs.
                    IntVector2 origin;
                    if(a.y == 0)
                    {
                        if (b.y >= 0)
                            origin = new IntVector2(-100, 0);
                        else
                            origin = new IntVector2(100, 0);
                    }
                    else if(b.y == 0)
                    {
                        if (a.y >= 0)
                            origin = new IntVector2(-100, 0);
                        else
                            origin = new IntVector2(100, 0);
                    }
                    else
                    {
                        if(a.y > 0)
                            origin = new IntVector2(-100, 0);
                        else
                            origin = new IntVector2(100, 0);
                    }
                    IntVecGroup g1, g2;
                    g1 = new IntVecGroup();
                    g1.a = origin;
                    g1.b = a;
                    g2 = new IntVecGroup();
                    g2.a = origin;
                    g2.b = b;

                    result = g1.CompareTo(g2);
                }
                
                return result;
            });

            List<IntVecGroup> group = new List<IntVecGroup>();

            // Pairs each offset with the next one and closes the ring by pairing the last with the
            // first, so three enemies yield (0,1), (1,2) and (2,0).
            for (int i = 0; i < checkVec.Count; i++)
            {
                if (i + 1 < checkVec.Count)
                {
                    IntVecGroup temp = new IntVecGroup();
                    temp.a = checkVec[i];
                    temp.b = checkVec[i + 1];
                    group.Add(temp);
                }
                if (i +1 == checkVec.Count && checkVec.Count > 1)
                {
                    IntVecGroup temp = new IntVecGroup();
                    temp.a = checkVec[i];
                    temp.b = checkVec[0];
                    group.Add(temp);
                }
            }

            if (group.Count > 0)
            {
                group.Sort((IntVecGroup a, IntVecGroup b) =>
                {
                    return a.CompareTo(b);
                });

                // The pair that sorts last is taken, and both of its vectors are Set(100) before
                // being summed into the move direction.
                IntVecGroup temp = group[group.Count - 1];
                temp.a.Set(100);
                temp.b.Set(100);
                this.MoveDir.Value = (temp.a + temp.b);

                // A positive cross product of the pair flips the summed direction to its opposite.
                if (IntVector2.Cross(temp.a, temp.b) > 0)
                {
                    this.MoveDir.Value = -this.MoveDir.Value;
                }
            }
            return TaskStatus.Success;

        }

        return TaskStatus.Failure;
    }
}
