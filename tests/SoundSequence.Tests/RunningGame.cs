using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GamePads;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Runs the game as Program.Main does, new SoundSequence() then Run(), and reads its private state.
/// All games run on one thread, since MonoGame takes the first thread that draws as the only one
/// allowed to. A game is left undisposed when it ends, and kept from the garbage collector: disposing
/// quits SDL, finalizing frees its window, and SDL or Mesa's GLX then crash at the next game.
/// </summary>
sealed class RunningGame : IDisposable
{
    static readonly BlockingCollection<Action> GameThread = new BlockingCollection<Action>();
    static readonly List<object> Ran = new List<object>();
    static bool padsAttached;

    public readonly global::SoundSequence.SoundSequence Game;
    public readonly Task Ended;

    static RunningGame()
    {
        new Thread(() => { foreach (Action run in GameThread.GetConsumingEnumerable()) run(); }) { IsBackground = true }.Start();
    }

    public RunningGame()
    {
        var created = new TaskCompletionSource<global::SoundSequence.SoundSequence>();
        var ended = new TaskCompletionSource();
        GameThread.Add(() =>
        {
            try { var game = new global::SoundSequence.SoundSequence(); Ran.Add(game); created.SetResult(game); game.Run(); ended.SetResult(); }
            catch (Exception e) { created.TrySetException(e); ended.TrySetException(e); }
        });
        Game = created.Task.Result;
        Ended = ended.Task;
        // Update sets PadPress to None on every frame, so this waits for LoadContent and a first Update.
        WaitFor(() => Field("PadPress").ToString() == "None");
        if (!padsAttached)
            VirtualGamePads.Attach();
        padsAttached = true;
        WaitFor(() => GamePad.GetState(PlayerIndex.Two).IsConnected);
    }

    public object Field(string name)
    {
        if (Ended.IsFaulted)
            throw Ended.Exception;
        return typeof(global::SoundSequence.SoundSequence)
            .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(Game);
    }

    public string State => Field("GameState").ToString();

    public string[] Sequence => ((ArrayList)Field("PadSequence")).Cast<object>().Select(p => p.ToString()).ToArray();

    public Color ColorOf(int animal)
    {
        object sprite = ((Array)Field("animals")).GetValue(animal);
        return (Color)sprite.GetType().GetField("DisplayColor").GetValue(sprite);
    }

    /// <summary>
    /// The cues played since the game loaded its sound bank, oldest first: the game never calls
    /// AudioEngine.Update, which would drop the finished ones.
    /// </summary>
    public string[] Cues
    {
        get
        {
            object audio = Field("audio");
            var cues = (IEnumerable)typeof(AudioEngine).GetField("ActiveCues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio);
            return cues.Cast<Cue>().Select(c => c.Name).ToArray();
        }
    }

    /// <summary>Taps each "pad button" in turn, as a player would.</summary>
    public void Play(params string[] taps)
    {
        foreach (string tap in taps)
            Assert.True(VirtualGamePads.Tap(Pad(tap), Button(tap)));
    }

    /// <summary>Presses "pad button" and holds it until the game leaves the state it is in.</summary>
    public void PressUntilTheStateChanges(string tap)
    {
        string before = State;
        Assert.True(VirtualGamePads.Press(Pad(tap), Button(tap)));
        WaitFor(() => State != before);
    }

    /// <summary>Lets go of "pad button" and waits as Tap does, so that the next press is a new one.</summary>
    public void Release(string tap)
    {
        VirtualGamePads.Release(Pad(tap), Button(tap));
        Thread.Sleep(VirtualGamePads.HoldMilliseconds);
    }

    static int Pad(string tap) { return int.Parse(tap.Split(' ')[0]); }

    static string Button(string tap) { return tap.Split(' ')[1]; }

    public static void WaitFor(Func<bool> condition)
    {
        var deadline = DateTime.Now.AddSeconds(20);
        while (!condition())
        {
            Assert.True(DateTime.Now < deadline, "timed out");
            Thread.Sleep(5);
        }
    }

    public void Dispose()
    {
        Game.Exit();
        Ended.Wait();
    }
}
