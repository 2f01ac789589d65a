using UnityEngine;

/// <summary>
/// The squad grid's controller, reached by the SelectedItem cells through Instance: the soldier the
/// player has chosen to place, the level's coins and places, and the flags that the cells set.
/// </summary>
public class EventController : MonoBehaviour
{
    public static EventController Instance;
    public enum State { Squad, Custom }
    public State Mode;
    public Info LevelInfo;
    public Sprite SelectableSprite;
    // Red cells show this picture, blue cells SelectableSprite.
    public Sprite SelectableSprite2;
    public int SelectableIndex;
    public int SelectablePrice;
    [HideInInspector] public int Coins;
    [HideInInspector] public int SpawnedAmount;
    [HideInInspector] public int CustomCoins;
    [HideInInspector] public int CustomSoldiers;
    [HideInInspector] public bool Check;
    [HideInInspector] public bool Team1Signal;
    [HideInInspector] public bool Team2Signal;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        Coins = LevelInfo.LevelCoins;
    }

    public bool CoinCheck()
    {
        return Coins >= SelectablePrice;
    }

    public bool SpawnedCheck()
    {
        return SpawnedAmount < LevelInfo.PlayerSpawnAmount;
    }

    public void DeductCoins()
    {
        Coins -= SelectablePrice;
        SpawnedAmount++;
    }

    // Refunds a removed soldier's price and frees its place.
    public void UpdateCoins(int price)
    {
        Coins += price;
        SpawnedAmount--;
    }

    public void UpdateCoinsAndSoldiersCustom(int price)
    {
        CustomCoins += price;
        CustomSoldiers++;
    }

    public void DeductCoinsAndSoldiersCustom(int price)
    {
        CustomCoins -= price;
        CustomSoldiers--;
    }
}
