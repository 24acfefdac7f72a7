/*
 * Runs the whole game through Harness.Play in a real window, typing keys with xdotool and polling
 * the current state from the script's thread. The tests check that a key leads from the title
 * screen to the splash screen, that a player count is accepted or refused, that Escape ends a
 * round and releases its songs, and that a crash is logged to error.log.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using YourBeatingHeart.Main.States;
using YourBeatingHeart.Main.States.Play;

namespace YourBeatingHeart.Tests
{
    public class GameTests
    {
        [Fact]
        public void StartsOnTheTitleScreenAndAKeyOpensTheSplashScreen()
        {
            Harness.Play(state =>
            {
                Assert.IsType<TitleScreenState>(state());
                Harness.Xdotool("key a");
                Harness.WaitFor(() => state() is SplashScreenState);
            });
        }

        [Fact]
        public void AChoiceOfPlayersStartsARoundOnlyWhenThatManyAreAllowed()
        {
            Harness.Play(state =>
            {
                Harness.Xdotool("key a");
                Harness.WaitFor(() => state() is SplashScreenState);
                // No XInput pad counts as connected while XINPUT_PADS is unset, and the test
                // expects three players to be refused then, so the splash screen must still be
                // current a second later.
                Harness.Xdotool("key 3");
                Thread.Sleep(1000);
                Assert.IsType<SplashScreenState>(state());

                Harness.Xdotool("key 2");
                Harness.WaitFor(() => state() is PlayState);
                // The second of waiting lets the new round finish setting up before its players,
                // items and point displays are counted.
                Thread.Sleep(1000);
                var round = (PlayState)state();
                Assert.Equal(2, round.Players.Count);
                Assert.Equal(5u, round.ItemList.Count);
                // pointDisplays is private and read by reflection; the test expects one display
                // per player.
                Assert.Equal(2, ((IList)Harness.Private(Harness.Private(round, "pointDisplay"), "pointDisplays")).Count);
                Assert.NotNull(round.HeartEater);
            });
        }

        [Fact]
        public void EscapeLeavesARoundForTheSplashScreen()
        {
            Harness.Play(state =>
            {
                Harness.Xdotool("key a");
                Harness.WaitFor(() => state() is SplashScreenState);
                Harness.Xdotool("key 2");
                Harness.WaitFor(() => state() is PlayState);
                // Counted while the round runs, so the drop after Escape is measured against that
                // round's open files.
                int songs = OpenSongs();
                Harness.Xdotool("key Escape");
                Harness.WaitFor(() => state() is SplashScreenState);
                Assert.Equal(songs - 2, OpenSongs()); // the round's two songs are released
            });
        }

        private static int OpenSongs()
        {
            // Each entry in /proc/self/fd is a link to a file the process holds open; a non-link
            // gives a null target, treated as empty, and only targets containing "Song_" are
            // counted.
            return new DirectoryInfo("/proc/self/fd").GetFiles().Count(fd => (fd.LinkTarget ?? "").Contains("Song_"));
        }

        [Fact]
        public void ACrashIsWrittenToErrorLog()
        {
            // The game runs as its own process from an empty temporary folder, so it cannot find
            // its data there; the test expects the missing font to be named in error.log in that
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "blood-trial-no-data");
            Directory.CreateDirectory(folder);
            // An earlier run's log is removed first so it cannot make the test pass.
            File.Delete(Path.Combine(folder, "error.log"));
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "YourBeatingHeart.dll")) { WorkingDirectory = folder, RedirectStandardError = true };
            using (var game = Process.Start(start))
                Assert.True(game.WaitForExit(60000));

            Assert.Contains("feast_of_flesh.ttf", File.ReadAllText(Path.Combine(folder, "error.log")));
        }
    }
}
