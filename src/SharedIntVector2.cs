/*
 * Tree variable holding an IntVector2; assigning a bare IntVector2 wraps it implicitly.
 */
using System;
using GameFramework;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedIntVector2 : SharedVariable<IntVector2>
{
    public static implicit operator SharedIntVector2(IntVector2 value) { return new SharedIntVector2 { mValue = value }; }
}
