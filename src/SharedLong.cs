/*
 * Tree variable holding a long, with implicit wrapping of plain values.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedLong : SharedVariable<long>
{
    public static implicit operator SharedLong(long value) { return new SharedLong { mValue = value }; }
}
