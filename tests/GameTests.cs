/*
 * Boots the title scene through Play.Boot, drives it with Play.Run commands and checks what the
 * game leaves: positions, what Player.Visible draws, the heart label, printed sounds and the
 * ending text. Do gives each batch a new console writer, so its result holds only that batch's
 * lines, and one test calls MainGame's Born directly to reach a full inventory quickly.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game is driven through play/'s own scenes and commands, as a player would; one class, so
// the tests share the engine stand-in one at a time.
public class GameTests
{
    /// <summary>
    /// Tests that later click Object9, Object11 or Object13 run these steps first; they start in
    /// room 1, so the first click goes back to room 0.
    /// </summary>
    static readonly string[] RevealRoom0Items = { "click BButton", "click Object2", "click Object3", "drag Object3 Object8" };

    /// <summary>
    /// The split leaves an empty last entry after the final newline, and the console stays
    /// redirected after the call.
    /// </summary>
    static string[] Do(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var command in commands) Play.Run(command);
        return output.ToString().Split(Environment.NewLine);
    }

    /// <summary>
    /// MainView and its StartButton only appear at 10 s, 500 frames, so a click before that would
    /// get no pointer events.
    /// </summary>
    static void NewGame()
    {
        Play.Boot();
        Do("wait 10", "click StartButton");
    }

    /// <summary>
    /// Back and forth between rooms 1 and 0, never past an end room, so each move costs a heart and
    /// ten moves use all of them.
    /// </summary>
    static string[] Moves(int count) => Enumerable.Range(0, count).Select(i => i % 2 == 0 ? "click BButton" : "click FButton").ToArray();
    static bool Shown(string name) => Player.Visible().Contains(Player.Find(name));
    static Vector3 Position(string name) => Player.Find(name).transform.position;
    static MainGame Game => Player.Find("GameManager").GetComponent<MainGame>();
    static string Hearts => Player.Find("HeartLabel").GetComponent<Text>().text;
    static string Ending => Shown("EndWord") ? Player.Find("EndWord").GetComponent<Text>().text : null;

    [Fact]
    public void TitleFadesToWhiteShowsMainViewAtTenSecondsThenStartLoadsGameScene()
    {
        Play.Boot();
        Do("wait 5");
        // 5 s is 250 frames, half of the fade from black to white, so red is 0.5.
        Assert.Equal(0.5f, Player.Find("BackGround").GetComponent<Image>().color.r);
        Do("wait 4.9");
        Assert.False(Player.Find("MainView").activeSelf);
        Do("wait 0.1");
        Assert.True(Player.Find("MainView").activeSelf);
        Assert.Equal(Color.white, Player.Find("BackGround").GetComponent<Image>().color);
        Do("click StartButton");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameStartsInRoomOneWithTenHeartsAndOnlyItsExposedObjectsShown()
    {
        NewGame();
        Assert.Equal(1, Game.GetCrtRoom());
        Assert.Equal("10", Hearts);
        Assert.Equal(new[] { 4, 6, 16, 22, 29, 30, 33, 36 }, Enumerable.Range(0, 38).Where(i => Shown("Object" + i)));
        Assert.DoesNotContain(Player.Visible(), o => o.name.StartsWith("Poster") || o.name.StartsWith("End") || o.name == "ExitButton");
    }

    [Fact]
    public void PickingUpMovesTheItemToTheFirstFreeSlotUntilAllFiveAreTaken()
    {
        NewGame();
        // The pick-up move takes a second: not yet in Grid0 at 0.5 s, there at 1 s.
        Do("click Object4", "click Object5", "wait 0.5");
        Assert.NotEqual(Position("Grid0"), Position("Object5"));
        Do("wait 0.5");
        Assert.Equal(Position("Grid0"), Position("Object5"));
        // Born on these four lets them be picked up at once; with Object5 they fill all five
        // slots.
        foreach (var id in new[] { 7, 17, 21, 23 }) Game.Born(id);
        Do("click Object7", "click Object17", "click Object21", "click Object23", "click FButton");
        var before = Position("Object15");
        Do("click Object15", "wait 1");
        Assert.Equal(before, Position("Object15"));
        Assert.False(Game.IsInInventory(15));
        Assert.True(Shown("Object15"));
    }

    [Fact]
    public void TouchingExposesItsEventsObjectsAndATouchWithNoEventPlaysClipFive()
    {
        NewGame();
        // Object4's touch has an event, since it shows Object5, so no Clip5; Object6's touch has
        // none.
        Assert.DoesNotContain("sound: Clip5", Do("click Object4"));
        Assert.True(Shown("Object5"));
        Assert.Contains("sound: Clip5", Do("click Object6"));
    }

    [Fact]
    public void UsingAnItemRunsItsEventAndAFailedDropSendsItBackToItsSlot()
    {
        NewGame();
        // Object5 is still lying in the room, not picked up, so dropping it on Object6 does
        // nothing yet.
        Do("click Object4", "drag Object5 Object6");
        Assert.False(Shown("Object7"));
        Assert.True(Shown("Object6"));
        Do("click Object5", "wait 1", "drag Object5 Object16");
        Assert.NotEqual(Position("Grid0"), Position("Object5"));
        Do("wait 1");
        Assert.Equal(Position("Grid0"), Position("Object5"));
        Do("drag Object5 Object6");
        Assert.True(Shown("Object7"));
        Assert.False(Shown("Object5"));
        Assert.False(Shown("Object6"));
    }

    [Fact]
    public void APosterItemOpensThePanelAndItsPosterAndThePanelClosesThem()
    {
        NewGame();
        Do(RevealRoom0Items);
        Do("click Object9");
        Assert.True(Shown("PosterHoldPanel"));
        Assert.True(Shown("Poster0"));
        Do("click PosterHoldPanel");
        Assert.False(Shown("PosterHoldPanel"));
        Assert.False(Shown("Poster0"));
    }

    [Fact]
    public void EachMoveCostsAHeartAndMovesPastTheEndRoomsAreFree()
    {
        NewGame();
        // Room 1 to 2 costs a heart and the second forward press, past the end, is free: 9. Back 2
        // to 1 and 1 to 0 cost, the third is free: 7.
        Do("click FButton", "click FButton");
        Assert.Equal((2, "9"), (Game.GetCrtRoom(), Hearts));
        Do("click BButton", "click BButton", "click BButton");
        Assert.Equal((0, "7"), (Game.GetCrtRoom(), Hearts));
    }

    [Fact]
    public void EndingsForNineHeartsGivenForNoHeartsLeftAndForAnItemBroughtToObjectZero()
    {
        NewGame();
        Do("click FButton");
        // Eight touches of Object0 in room 2 give no ending; the ninth does.
        Do(Enumerable.Repeat("click Object0", 8).ToArray());
        Assert.Null(Ending);
        Do("click Object0");
        Assert.Equal("[1/5]挽留", Ending);

        NewGame();
        Do(Moves(9));
        Assert.Null(Ending);
        Do("click FButton");
        Assert.Equal("[2/5]死亡", Ending);

        NewGame();
        // Gets Object7 in room 1 and Object13 in room 2, then drops Object13 on Object0.
        Do("click Object4", "click Object5", "drag Object5 Object6", "click Object7");
        Do(RevealRoom0Items);
        Do("click FButton", "click FButton", "drag Object7 Object11", "click Object13", "drag Object13 Object0");
        Assert.Equal("[3/5]爱", Ending);
    }

    [Fact]
    public void TheExitButtonPlaysClipZeroAndQuitsAndEscapeQuits()
    {
        NewGame();
        Do(Moves(10));
        Assert.Contains("sound: Clip0", Do("click ExitButton"));
        Assert.True(Player.Quit);
        NewGame();
        Do("key Escape");
        Assert.True(Player.Quit);
    }

    [Fact]
    public void AKilledItemFreesItsSlotAndTheNextPickTakesTheLeftmostFreeOne()
    {
        NewGame();
        // Object5 takes Grid0 and Object15 Grid1; using Object5 frees Grid0, so Object7 goes there
        // and not to Grid2.
        Do("click Object4", "click Object5", "click FButton", "click Object15", "click BButton", "drag Object5 Object6", "click Object7", "wait 1");
        Assert.Equal(Position("Grid0"), Position("Object7"));
        Assert.Equal(Position("Grid1"), Position("Object15"));
    }

    [Fact]
    public void NoHeartsLeftInRoomTwoEndsTheGameOnlyAtTheNextMove()
    {
        NewGame();
        // Three moves leave 7 hearts; seven touches of Object0 reach 0 with no ending until the
        // next move.
        Do("click FButton", "click BButton", "click FButton");
        Do(Enumerable.Repeat("click Object0", 7).ToArray());
        Assert.Equal("0", Hearts);
        Assert.Null(Ending);
        Do("click BButton");
        Assert.Equal("[2/5]死亡", Ending);
    }

    [Fact]
    public void TouchingObjectElevenPlaysClipTenAndNotClipFive()
    {
        NewGame();
        Do(RevealRoom0Items);
        Do("click FButton", "click FButton");
        var said = Do("click Object11");
        Assert.Contains("sound: Clip10", said);
        Assert.DoesNotContain("sound: Clip5", said);
    }
}
