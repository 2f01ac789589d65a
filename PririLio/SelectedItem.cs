/*
 * A grid cell that fills or empties itself with a soldier choice when the pointer enters it. The
 * choice is taken from EventController's current selectable sprite, index and price. In Squad
 * mode, filling needs both CoinCheck and SpawnedCheck to pass and then deducts coins, while
 * emptying refunds the stored price. In Custom mode, the cell's RedGrid or BlueGrid tag picks the
 * sprite and which team signal is raised or recomputed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class SelectedItem : MonoBehaviour
{
    /// <summary>
    /// The value 1000 marks an empty cell.
    /// </summary>
    [HideInInspector] public int SelectedSoldierIndex;
    [HideInInspector] public int SelectedSoldierCurrentPrice;
    [SerializeField] Transform SpawnPosition;
    /// <summary>
    /// Filled from the serialized SpawnPosition in Start, so other scripts can read it.
    /// </summary>
    [HideInInspector] public Transform SpawningPosition;
    [HideInInspector] public bool Selected;
    EventTrigger Trigger;

    // Start is called before the first frame update
    void Start()
    {
        SpawningPosition = SpawnPosition;
        SelectedSoldierIndex = 1000;
        Trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry Entry = new EventTrigger.Entry();
        Entry.eventID = EventTriggerType.PointerEnter;
        // Hovering rather than clicking toggles the cell, so each pointer entry flips its state
        // once.
        Entry.callback.AddListener((eventData) => { SetSoldierItem(); });
        Trigger.triggers.Add(Entry);
    }
    public void SetSoldierItem()
    {
        if (EventController.Instance.Mode == EventController.State.Squad)
        {
            if (EventController.Instance.SelectableSprite != null)
            {
                // If the cell is empty and either check fails, nothing changes, because the
                // else-if below only handles a filled cell.
                if (!Selected && EventController.Instance.CoinCheck() && EventController.Instance.SpawnedCheck())
                {
                    Selected = true;
                    EventController.Instance.Check = true;
                    gameObject.GetComponent<Image>().sprite = EventController.Instance.SelectableSprite;
                    SelectedSoldierIndex = EventController.Instance.SelectableIndex;
                    // The price is stored now so that a later refund returns what was paid, even
                    // if the selectable price has changed since.
                    SelectedSoldierCurrentPrice = EventController.Instance.SelectablePrice;
                    EventController.Instance.DeductCoins();
                }
                else if (Selected)
                {
                    Selected = false;
                    EventController.Instance.Check = false;
                    gameObject.GetComponent<Image>().sprite = null;
                    SelectedSoldierIndex = 1000;
                    EventController.Instance.UpdateCoins(SelectedSoldierCurrentPrice);
                }
            }
        }
        else if (EventController.Instance.Mode == EventController.State.Custom)
        {
            if (EventController.Instance.SelectableSprite != null)
            {
                // Unlike Squad mode, Custom mode fills the cell without any coin or spawn checks.
                if (!Selected)
                {
                    Selected = true;
                    SelectedSoldierIndex = EventController.Instance.SelectableIndex;
                    SelectedSoldierCurrentPrice = EventController.Instance.SelectablePrice;
                    // A cell with neither tag still becomes Selected with an index, but it gets no
                    // sprite and no coin update.
                    if (gameObject.CompareTag("RedGrid"))
                    {
                        EventController.Instance.UpdateCoinsAndSoldiersCustom(SelectedSoldierCurrentPrice);
                        gameObject.GetComponent<Image>().sprite = EventController.Instance.SelectableSprite2;
                        // Signals are single flags: removing a red cell clears Team1Signal only
                        // when no other red cell stays filled.
                        EventController.Instance.Team1Signal = true;
                    }
                    else if (gameObject.CompareTag("BlueGrid"))
                    {
                        EventController.Instance.UpdateCoinsAndSoldiersCustom(SelectedSoldierCurrentPrice);
                        gameObject.GetComponent<Image>().sprite = EventController.Instance.SelectableSprite;
                        EventController.Instance.Team2Signal = true;
                    }
                }
                else if(Selected)
                {
                    Selected = false;
                    gameObject.GetComponent<Image>().sprite = null;
                    SelectedSoldierIndex = 1000;
                    if (gameObject.CompareTag("RedGrid"))
                    {
                        EventController.Instance.DeductCoinsAndSoldiersCustom(SelectedSoldierCurrentPrice);
                        // Selected is already false here, so only other red cells count. For
                        // example, with two red cells filled, emptying one leaves Team1Signal
                        // true. Every RedGrid-tagged object needs a SelectedItem component.
                        EventController.Instance.Team1Signal = System.Array.Exists(GameObject.FindGameObjectsWithTag("RedGrid"), Cell => Cell.GetComponent<SelectedItem>().Selected);
                    }
                    else if (gameObject.CompareTag("BlueGrid"))
                    {
                        EventController.Instance.DeductCoinsAndSoldiersCustom(SelectedSoldierCurrentPrice);
                        // The same recount is done for blue cells, setting Team2Signal.
                        EventController.Instance.Team2Signal = System.Array.Exists(GameObject.FindGameObjectsWithTag("BlueGrid"), Cell => Cell.GetComponent<SelectedItem>().Selected);
                    }
                }
            }
        }
    }
}
