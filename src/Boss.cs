/*
 * Holds the tuning of one boss as an editor asset: avatar, energy, attack timing and random
 * spread, attack power, chain size range and refill wait, movement patterns, and a list of attacks
 * that each pair a SessionBoss.AttackType with a probability and a magnitude. It only stores
 * values; nothing here checks that probabilities add up or that MinChainSize does not exceed
 * MaxChainSize.
 */
using UnityEngine;

// Este cdigo define un jefe que ataca en el juego Match3.
// Se pueden agregar tipos de ataque fcilmente.
// Para ello, simplemente expande la enumeracin SessionBoss.AttackType.
[CreateAssetMenu]
public class Boss : ScriptableObject
{
    // Definicin de un tipo de ataque con su probabilidad y magnitud
    [System.Serializable]
    public class AttackDefinition
    {
        public SessionBoss.AttackType type; // Tipo de ataque
        public float probability; // Probabilidad de que ocurra este ataque
        public int magnitude; // Intensidad del ataque
    }

    public SessionBoss.AvatarType Avatar; // Tipo de avatar del jefe
    public int MaxEnergy; // Energa mxima del jefe
    public int NextAttackDelay; // Retraso en turnos entre ataques
    public int NextAttackDelta; // Variacin aleatoria para el prximo ataque
    public int AttackPower; // Poder de ataque general
    public float ShooterAttackPower; // Efecto en las bolas del shooter cuando ataca
    public int MinChainSize; // Tamao mnimo de la cadena de ataque
    public int MaxChainSize; // Tamao mximo de la cadena de ataque
    public SessionBoss.ChainType ChainType; // Tipo de cadena de ataque
    public int ChainRefillWaitingTurns; // Tiempo de espera para recargar la cadena
    public AttackDefinition[] attackDefinition; // Lista de ataques disponibles para este jefe
    public SessionBoss.MovementType[] Movements; // Patrones de movimiento del jefe
}
