using LANVAZA;
using System;
using BehaviorDesigner.Runtime;

/// <summary>
/// Shared tree variable holding any CharacterLANVAZA, so aircraft and monsters can share one target
/// slot.
/// </summary>
[Serializable]
public class SharedCharacterLANVAZA : SharedVariable<LANVAZA.CharacterLANVAZA>
{
    public static implicit operator SharedCharacterLANVAZA(LANVAZA.CharacterLANVAZA value) { return new SharedCharacterLANVAZA { mValue = value }; }
}
