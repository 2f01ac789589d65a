/*
 * Tests the squad grid's pointer handling and the scrolling water, building each scene in code
 * with SceneTest's helpers. Controller makes an EventController with a coin budget, a count of
 * places and a chosen soldier priced at 40. Cell makes an image cell, and Enter fires the
 * pointer-enter trigger the event system would. Each grid test runs one step, enters cells, then
 * checks their selection, their sprites and the controller's tallies.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The game scripts: the squad grid's cells with their EventController, and the water.</summary>
public class SquadGridTests : SceneTest
{
    /// <summary>
    /// Coins and places are the level's budget; price 40 with the default 100 coins allows two
    /// placements.
    /// </summary>
    static EventController Controller(EventController.State mode, int coins = 100, int places = 2)
    {
        EventController controller = Make("Squad Grid", Vector3.zero).AddComponent<EventController>();
        controller.Mode = mode;
        controller.LevelInfo = new Info { LevelCoins = coins, PlayerSpawnAmount = places };
        controller.SelectableSprite = new Sprite();
        controller.SelectableSprite2 = new Sprite();
        controller.SelectablePrice = 40;
        controller.SelectableIndex = 3;
        return controller;
    }

    static SelectedItem Cell(string tag = "Untagged")
    {
        GameObject cell = Make("Cell", Vector3.zero, tag);
        cell.AddComponent<Image>();
        return cell.AddComponent<SelectedItem>();
    }

    // As Unity's event system does when the pointer enters the cell.
    static void Enter(SelectedItem cell)
    {
        cell.GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData());
    }

    [Fact]
    public void Squad_cells_place_soldiers_while_coins_and_places_last_and_refund_what_was_paid()
    {
        EventController controller = Controller(EventController.State.Squad);
        SelectedItem[] cells = { Cell(), Cell(), Cell() };
        // One fixed step runs before any pointer enters a cell.
        Run(Step);

        foreach (SelectedItem cell in cells) Enter(cell);
        // With 100 coins and 2 places, the cells cost 40 each (100-40-40=20), and the third is
        // refused for lack of a place.
        Assert.Equal(new[] { true, true, false }, cells.Select(c => c.Selected));
        Assert.Equal(20, controller.Coins);
        Assert.Equal(3, cells[0].SelectedSoldierIndex);
        Assert.Same(controller.SelectableSprite, cells[0].GetComponent<Image>().sprite);

        // The refund should return the 40 that was paid, not this new price.
        controller.SelectablePrice = 10;
        Enter(cells[0]);
        Assert.False(cells[0].Selected);
        Assert.Null(cells[0].GetComponent<Image>().sprite);
        Assert.Equal(1000, cells[0].SelectedSoldierIndex);
        // 20 + 40 refunded = 60.
        Assert.Equal(60, controller.Coins);

        Enter(cells[2]);
        Assert.True(cells[2].Selected);
        // The freed place now costs the new price: 60 - 10 = 50.
        Assert.Equal(50, controller.Coins);
    }

    [Theory]
    [InlineData(100, 5)]
    [InlineData(1000, 2)]
    public void Squad_placing_is_refused_by_either_too_few_coins_or_no_free_place(int coins, int places)
    {
        // (100, 5) runs out of coins after two soldiers (20 < 40), while (1000, 2) runs out of
        // places; both spend 80.
        EventController controller = Controller(EventController.State.Squad, coins, places);
        SelectedItem[] cells = { Cell(), Cell(), Cell() };
        Run(Step);

        foreach (SelectedItem cell in cells) Enter(cell);
        Assert.False(cells[2].Selected);
        Assert.Equal(coins - 80, controller.Coins);
    }

    [Fact]
    public void Custom_cells_add_to_and_take_from_the_tally_and_set_and_clear_their_team_flag()
    {
        EventController controller = Controller(EventController.State.Custom);
        SelectedItem red = Cell("RedGrid"), otherRed = Cell("RedGrid"), blue = Cell("BlueGrid");
        Run(Step);

        Enter(red);
        Enter(otherRed);
        Enter(blue);
        // Three placements at 40 each give 120.
        Assert.Equal((120, 3), (controller.CustomCoins, controller.CustomSoldiers));
        Assert.True(controller.Team1Signal && controller.Team2Signal);
        Assert.Same(controller.SelectableSprite2, red.GetComponent<Image>().sprite);
        // Cells tagged RedGrid take the second sprite and BlueGrid cells take the first.
        Assert.Same(controller.SelectableSprite, blue.GetComponent<Image>().sprite);

        Enter(red);
        Assert.Equal((80, 2), (controller.CustomCoins, controller.CustomSoldiers));
        Assert.True(controller.Team1Signal);
        // Team1Signal stays set until the last red cell is cleared.
        Enter(otherRed);
        Assert.False(controller.Team1Signal);
        Assert.True(controller.Team2Signal);
    }

    [Fact]
    public void Without_a_chosen_soldier_entering_a_cell_changes_nothing()
    {
        EventController controller = Controller(EventController.State.Squad);
        // With no sprite chosen, no soldier counts as selected.
        controller.SelectableSprite = null;
        SelectedItem cell = Cell();
        Run(Step);

        Enter(cell);
        Assert.False(cell.Selected);
        Assert.Equal(100, controller.Coins);
    }

    [Fact]
    public void Water_texture_slides_with_time_times_speed()
    {
        GameObject water = Make("Water", Vector3.zero);
        water.AddComponent<Renderer>();
        water.AddComponent<TextureRepeat>().Speed = 0.5f;
        // 2 seconds is 100 fixed steps of 0.02.
        Run(2);

        Vector2 offset = water.GetComponent<Renderer>().material.mainTextureOffset;
        Assert.Equal(0, offset.x);
        Assert.Equal(Time.time * 0.5f, offset.y, 4);
    }
}
