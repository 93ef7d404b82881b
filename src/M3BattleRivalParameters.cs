/*
 * Holds a battle rival's energy, attack and fury tuning as an editor-created asset.
 */
using UnityEngine;

[CreateAssetMenu]
public class M3BattleRivalParameters : ScriptableObject
{
    public int MaxEnergy;
    public int Attack;
    public int MaxFury;
    public int FuryFillRate;
}
