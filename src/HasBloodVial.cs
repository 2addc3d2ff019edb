/*
 * Aircraft conditional task that declares no members, so all its behavior comes from its base
 * class.
 */
using GameFramework;
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class HasBloodVial : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    
}
