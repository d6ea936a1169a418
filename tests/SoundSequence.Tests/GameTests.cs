/*
 * Drives the game through the two virtual pads and reads its private state after each step, each
 * test with a fresh RunningGame. Traced from the asserts: player 1 adds first; each turn repeats
 * the whole sequence, reaching that player's End state, and then adds one press. Y, b, a and x add
 * Up, Right, Down and Left, with the cues cat, cow, frog and parrot. A wrong press puts that
 * player in its Loss state.
 */
using System.Linq;
using GamePads;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

public class GameTests
{
    [Fact]
    public void StartLoadsContentPlaysTheSongAndLetsPlayerOneAdd()
    {
        using var game = new RunningGame();
        // Each animal sprite must hold a texture by the time the first Update has run.
        Assert.All(((System.Array)game.Field("animals")).Cast<object>(), sprite => Assert.NotNull(sprite.GetType().GetField("SpriteTexture").GetValue(sprite)));
        Assert.NotNull(game.Field("font"));
        Assert.NotNull(game.Field("font2"));
        Assert.NotNull(game.Field("sounds"));
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
        Assert.Same(game.Field("soundtrack"), MediaPlayer.Queue.ActiveSong);
        Assert.Equal(new Point(800, 600), game.Game.Window.ClientBounds.Size);
        Assert.Equal(450f, game.Field("ScreenYmax"));
        // Player1End with an empty sequence is the start, so player 1's next press adds the first
        // entry.
        Assert.Equal("Player1End", game.State);
        Assert.Empty(game.Sequence);
    }

    [Fact]
    public void AddingAppendsTheAnimalFlashesItBluePlaysItAndHandsOver()
    {
        using var game = new RunningGame();
        // The button is held rather than tapped, so the color is read right after the state
        // changes and before the release.
        game.PressUntilTheStateChanges("1 x");
        Assert.Equal(Color.Blue, game.ColorOf(3));
        game.Release("1 x");
        Assert.Equal("Player2Turn", game.State);
        Assert.Equal(new[] { "Left" }, game.Sequence);
        Assert.Equal(new[] { "parrot" }, game.Cues);

        // Player 2 repeats Left, then adds Down with a, which plays frog.
        game.Play("2 x", "2 a");
        Assert.Equal("Player1Turn", game.State);
        Assert.Equal(new[] { "Left", "Down" }, game.Sequence);
        Assert.Equal("frog", game.Cues.Last());
    }

    [Fact]
    public void RepeatingFlashesGreenAndTheLastCorrectPressLetsThatPlayerAdd()
    {
        using var game = new RunningGame();
        // Trace: 1 y adds Up (cat), 2 y repeats it (cat), and 2 b adds Right (cow), leaving [Up,
        // Right] for player 1.
        game.Play("1 y", "2 y", "2 b");
        Assert.Equal("Player1Turn", game.State);
        // This repeats only the first of two entries, so the turn stays with player 1.
        game.Play("1 y");
        Assert.Equal("Player1Turn", game.State);
        game.PressUntilTheStateChanges("1 b");
        Assert.Equal(Color.Green, game.ColorOf(1));
        game.Release("1 b");
        Assert.Equal("Player1End", game.State);
        Assert.Equal(new[] { "cat", "cat", "cow", "cat", "cow" }, game.Cues);
        Assert.Equal(new[] { "Up", "Right" }, game.Sequence);
    }

    [Fact]
    public void AWrongPressFlashesRedClearsTheSequenceAndTheOtherPlayerWins()
    {
        using var game = new RunningGame();
        game.Play("1 y", "2 y", "2 b");
        game.PressUntilTheStateChanges("1 a");
        Assert.Equal(Color.Red, game.ColorOf(2));
        // Animal 0, the one for the expected Up, stays white, so only the wrong press flashes.
        Assert.Equal(Color.White, game.ColorOf(0));
        game.Release("1 a");
        Assert.Equal("Player1Loss", game.State);
        Assert.Empty(game.Sequence);
        // Losing resets numhits and indexer as well as the sequence.
        Assert.Equal(0, game.Field("numhits"));
        Assert.Equal(0, game.Field("indexer"));

        // Start on pad 2 begins a new match; then 1 y adds Up and 2 x is wrong, so this time
        // player 2 loses.
        game.Play("2 start", "1 y", "2 x");
        Assert.Equal("Player2Loss", game.State);
    }

    [Fact]
    public void StartOnEitherPadBeginsANewMatchOnlyAfterAMistake()
    {
        using var game = new RunningGame();
        // Start during Player2Turn changes nothing, from either pad.
        game.Play("1 y", "1 start", "2 start");
        Assert.Equal("Player2Turn", game.State);
        // 2 a is wrong against [Up]; after player 2's loss, start on pad 1 returns the game to
        // Player1End.
        game.Play("2 a", "1 start");
        Assert.Equal("Player1End", game.State);
        game.Play("1 x", "2 b", "2 start");
        Assert.Equal("Player1End", game.State);
        Assert.Empty(game.Sequence);
    }

    [Fact]
    public void BackOnPadOneQuits()
    {
        // There is no using here: the game quits on its own, and the test waits for Ended instead.
        var game = new RunningGame();
        game.Play("2 back");
        Assert.False(game.Ended.IsCompleted);
        game.Play("1 back");
        RunningGame.WaitFor(() => game.Ended.IsCompleted);
    }

    [Fact]
    public void AddToSequenceAppendsOneOfTheFourPresses()
    {
        using var game = new RunningGame();
        // The Distinct check needs every one of the four to come up among these 100 calls.
        for (int i = 0; i < 100; i++)
            game.Game.AddToSequence();
        Assert.Equal(100, game.Sequence.Length);
        Assert.Equal(new[] { "Down", "Left", "Right", "Up" }, game.Sequence.Distinct().OrderBy(p => p));
    }

    [Fact]
    public void OnlyThePlayerWhoseTurnItIsCounts()
    {
        using var game = new RunningGame();
        // A pad 2 press during player 1's state is ignored, as is 1 b below during Player2Turn,
        // which leaves indexer at 0.
        game.Play("2 y");
        Assert.Equal("Player1End", game.State);
        Assert.Empty(game.Sequence);
        game.Play("1 y", "1 b");
        Assert.Equal("Player2Turn", game.State);
        Assert.Equal(0, game.Field("indexer"));
    }

    [Fact]
    public void HoldingAButtonCountsOnce()
    {
        using var game = new RunningGame();
        game.Play("1 y");
        game.PressUntilTheStateChanges("2 y");
        // The button stays down for many frames after the first count; counting it again would add
        // a second Up.
        System.Threading.Thread.Sleep(500);
        game.Release("2 y");
        Assert.Equal("Player2End", game.State);
        Assert.Equal(new[] { "Up" }, game.Sequence);
    }

    [Fact]
    public void ButtonsPressedTogetherCountOnlyTheFirstOfYBAX()
    {
        using var game = new RunningGame();
        // Y goes first: should a frame fall between two presses, Y alone still counts.
        foreach (string button in new[] { "y", "b", "a", "x" })
            VirtualGamePads.Press(1, button);
        RunningGame.WaitFor(() => game.State != "Player1End");
        foreach (string button in new[] { "y", "b", "a", "x" })
            game.Release("1 " + button);
        Assert.Equal("Player2Turn", game.State);
        Assert.Equal(new[] { "Up" }, game.Sequence);
        // B was pressed second, and animal 1 must not have flashed.
        Assert.Equal(Color.White, game.ColorOf(1));
    }
}
