/*
 * Serializable record of level coins, spawn counts and an enemy soldier object.
 */
using UnityEngine;

[System.Serializable]
public class Info
{
    public  int LevelCoins;
    public int PlayerSpawnAmount;
    public int SoldierAmountEnemy;
    public GameObject ESoldiers;
}
