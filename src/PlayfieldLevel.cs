/*
 * Serializable level data: board size, enemies placed at row and column cells with their prefab,
 * goals that count balls of one type to clear, and the range of balls per group. PlayfieldLevel is
 * a ScriptableObject with CreateAssetMenu, so levels are authored as assets in the editor.
 */
using UnityEngine;

// Definicin de un enemigo dentro del tablero
[System.Serializable]
public class PinchoEnemyOnField
{
    [SerializeField]
    public int Row;   // Fila del enemigo en el tablero
    [SerializeField]
    public int Col;   // Columna del enemigo en el tablero
    [SerializeField]
    public PinchoEnemy Enemy; // Referencia al prefab del enemigo
}

// Definicin de los objetivos en el nivel (ej: cuntas bolas de un color deben eliminarse)
[System.Serializable]
public class PlayfieldLevelGoal
{
    [SerializeField]
    public int Count; // Cantidad objetivo
    [SerializeField]
    public PinchoBallType Type; // Tipo de bola (color)
}

// Datos de un nivel en el juego
[CreateAssetMenu]
public class PlayfieldLevel : ScriptableObject
{
    public int Rows;  // Nmero de filas en el tablero
    public int Cols;  // Nmero de columnas en el tablero
    public PinchoEnemyOnField[] Enemies; // Lista de enemigos en el nivel
    public PlayfieldLevelGoal[] Goals;   // Lista de objetivos que deben cumplirse
    public int MinBalls = 2;  // Mnimo de bolas en juego
    public int MaxBalls = 2;  // Mximo de bolas en juego
    
}
