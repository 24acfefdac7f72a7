using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Xunit;
using YourBeatingHeart.Main;
using YourBeatingHeart.Main.States;
using YourBeatingHeart.Main.States.Play;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YourBeatingHeart.Tests
{
    /// <summary>Runs the game's own classes in a real window under Xvfb; keys are typed with xdotool.</summary>
    public static class Harness
    {
        /// <summary>
        /// One update at 60 frames per second; Step advances the round in whole multiples of it.
        /// </summary>
        public const float Frame = 1f / 60f;

        public static Game NewGame()
        {
            // Relative paths the game opens then resolve against the test build output.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            return new Game();
        }

        /// <summary>Types with xdotool (for example "key o" or "keydown Right") and lets the window see it.</summary>
        public static void Xdotool(string args)
        {
            using (var process = Process.Start("xdotool", args))
                process.WaitForExit();
            // Gives the X server and the window time to deliver the event before the next frame
            // reads input.
            Thread.Sleep(60);
        }

        public static object Private(object target, string field)
        {
            // Finds only fields declared on the runtime type itself, not private fields of a base
            // class; an unknown name makes GetField return null and this call throw.
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Polls every 50 ms and fails the test after 15 seconds.
                Assert.True(watch.ElapsedMilliseconds < 15000, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Runs Game.Run on this thread, as Program does, while the script types keys on another thread and
        /// looks at the current state; then Escape is typed until the game has ended.
        /// </summary>
        public static void Play(Action<Func<GameState>> script)
        {
            Game game = NewGame();
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // The state is read through reflection on each call, so the script always sees
                    // the current one.
                    script(() => (GameState)Private(game, "_currentGameState"));
                }
                catch (Exception e)
                {
                    // Kept and rethrown after Join, so a failing script still lets the window be
                    // closed below.
                    failure = e;
                }
                // Each Escape waits at least 60 ms, so this gives up after about three seconds of
                // typing.
                for (int i = 0; i < 50 && game.Window.IsOpen(); i++)
                    Xdotool("key Escape");
                game.Window.Close();
            });
            thread.Start();
            // Blocks this thread until the game ends; the script runs meanwhile on the other
            // thread.
            game.Run();
            thread.Join();
            if (failure != null)
                throw failure;
        }
    }

    /// <summary>A round of the given size in a new game, updated frame by frame as Game.Run does.</summary>
    public abstract class RoundTest : IDisposable
    {
        protected Game Game;
        protected PlayState Round;

        protected void Start(int players)
        {
            Game = Harness.NewGame();
            Round = new PlayState(Game, players);
            Round.SetUp();
        }

        protected void Step(float seconds)
        {
            // Step(Frame) runs exactly one update; Step(0.5f) runs about 30, one more if the float
            // sum falls just short.
            for (float t = 0; t < seconds; t += Harness.Frame)
            {
                // Lets the window take in the keys typed by xdotool before the round reads input.
                Game.Window.DispatchEvents();
                Round.Update(Harness.Frame);
            }
        }

        protected void Press(string key)
        {
            Harness.Xdotool("key " + key);
            Step(Harness.Frame);
        }

        public void Dispose()
        {
            // The display is shared by every test, so a key still held here would carry into the
            // next one.
            Harness.Xdotool("keyup Up Down Left Right");
            Round.TearDown();
            Game.Window.Close();
            // Tests set this static to 0 to end a round early; put back three minutes (180000 ms).
            Constants.ROUND_LENGTH = 3 * 60 * 1000;
            Environment.SetEnvironmentVariable("XINPUT_PADS", null);
        }
    }
}
