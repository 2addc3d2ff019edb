/*
 * Tree variable holding an Aircraft; the implicit operator wraps a bare Aircraft into one.
 */
using UnityEngine;
using System;
using LANVAZA;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedAircraft : SharedVariable<LANVAZA.Aircraft>
{
    public static implicit operator SharedAircraft(LANVAZA.Aircraft value) { return new SharedAircraft { mValue = value }; }
}
