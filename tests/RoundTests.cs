/*
 * Drives single rounds frame by frame through RoundTest: Start builds a PlayState, Step dispatches
 * window events and updates it at 60 frames a second, and keys typed with xdotool reach the
 * players through the window. Tests place players with Set and read private fields by reflection
 * to check walking and platforms, stuns from stomps and thrown remains, grabbing and executing,
 * scoring hearts at the temple top, the end-of-round lightning, restarts and tweak keys. Changes
 * to Constants.ROUND_LENGTH and XINPUT_PADS are undone by Dispose.
 */
using System;
using System.Linq;
using SFML.Window;
using Xunit;
using YourBeatingHeart.Main;
using YourBeatingHeart.Main.States.Play;
using YourBeatingHeart.Main.States.Play.Entities;

namespace YourBeatingHeart.Tests
{
    public class RoundTests : RoundTest
    {
        /// <summary>
        /// Read afresh on each use, so once a player leaves Round.Players these can name someone
        /// else; tests that outlive deaths keep their own references.
        /// </summary>
        private Player A { get { return Round.Players[0]; } }
        private Player B { get { return Round.Players[1]; } }

        private static bool Stunned(Player player)
        {
            return (bool)Harness.Private(player, "stunned");
        }

        /// <summary>A grabs B from his left and mashes attack: B dies and A holds his heart.</summary>
        private void Execute()
        {
            A.Set(B.Position.X - 60, B.Position.Y);
            // Each press is followed by one frame; the extra 0.05 s lets the kill and the heart
            // handover take effect.
            for (int i = 0; i < Constants.EXECUTE_BUTTON_PRESSES; i++)
                Press("o");
            Step(0.05f);
        }

        [Fact]
        public void PlayersWalkJumpOntoAPlatformAndStompThroughItOntoAnotherWhoIsStunned()
        {
            Start(2);
            Harness.Xdotool("keydown Right");
            Step(0.5f);
            Harness.Xdotool("keyup Right");
            // The range is written as 640 plus 150 to 200, a walk of 300 to 400 pixels a second if
            // A starts at x 640.
            Assert.InRange(A.Position.X, 640 + 150, 640 + 200);

            A.Set(960, 1024);
            Harness.Xdotool("keydown Up");
            Step(0.1f);
            Harness.Xdotool("keyup Up");
            Step(1f);
            Assert.Equal(933f, A.Position.Y); // released early: only up to the first platform

            // Holding Up for a full second from the ground reaches the higher platform at y 843,
            // and A must be standing there once the key is released.
            A.Set(960, 1024);
            Harness.Xdotool("keydown Up");
            Step(1f);
            Harness.Xdotool("keyup Up");
            Assert.Equal(843f, A.Position.Y);
            Assert.True(A.Standing);

            // B stands on the platform at y 933, right below A on the one at 843.
            B.Set(960, 933);
            Harness.Xdotool("keydown Down"); // drop through the platform and stomp
            Press("o");
            Harness.Xdotool("keyup Down");
            Step(0.2f);
            Assert.True(Stunned(B));
            // Measured 0.2 s after the stomp, the stun must still have between 5 and 6 seconds
            // left on the round timer.
            Assert.InRange((long)Harness.Private(B, "stunEndTime") - Round.Timer.ElapsedMilliseconds, 5000, 6000);
            Assert.False(Stunned(A));
        }

        [Fact]
        public void RemainsSpawnAsArmsAndAsSkulls()
        {
            Start(2);
            // Forty spawns give many chances for both kinds to appear; the query below flattens
            // every list in a copy of ItemList and expects exactly two distinct remain types.
            for (int i = 0; i < 40; i++)
                Round.SpawnRemains();

            var types = Round.ItemList.CreateCopy().Values.SelectMany(items => items).OfType<Remains>().Select(remains => remains.RemainType);
            Assert.Equal(2, types.Distinct().Count());
        }

        [Fact]
        public void AFastThrownRemainsStunsThePlayerItHitsWhoDropsWhatHeHolds()
        {
            Start(2);
            A.Set(100, 1024);
            Round.AddEntity(new Remains(Round, A.Position, "items.xml", RemainType.Skull, 40f, 40f));
            // B stands 430 pixels to A's right, each on a remains, so one press each picks them
            // up.
            B.Set(A.Position.X + 430, A.Position.Y);
            Round.AddEntity(new Remains(Round, B.Position, "items.xml", RemainType.Arm, 40f, 40f));
            Press("p");
            Press("q");
            Step(0.05f);
            Assert.True(A.HoldsItem);
            Assert.True(B.HoldsItem);

            // A's second press throws the skull; within 0.6 s it must cross the 430 pixels, stun B
            // and make him drop his arm.
            Press("p");
            Step(0.6f);
            Assert.False(A.HoldsItem);
            Assert.True(Stunned(B));
            Assert.False(B.HoldsItem);
        }

        [Fact]
        public void MashingAttackOnAGrabbedPlayerKillsHimAndGivesHisHeart()
        {
            Start(2);
            Execute();

            Assert.False(B.Alive);
            Assert.True(A.HasHeartInHand);
        }

        [Fact]
        public void APauseInTheMashingLetsTheGrabbedPlayerGo()
        {
            Start(2);
            A.Set(B.Position.X - 60, B.Position.Y);
            // Two presses are enough to grab B but, with fewer than the needed count, not to kill
            // him.
            Press("o");
            Press("o");
            Assert.True(A.IsLocking);
            Assert.Equal(1, B.IsLockedCount);

            // No press for longer than EXECUTE_TIMEOUT must end the grab on both sides, leaving B
            // alive.
            Step(Constants.EXECUTE_TIMEOUT + 0.05f);
            Assert.False(A.IsLocking);
            Assert.Equal(0, B.IsLockedCount);
            Assert.True(B.Alive);

            Press("o"); // grabbed again, B is struck by the gods' lightning
            Assert.Equal(1, B.IsLockedCount);
            // A kill from outside the grab must also clear the lock within one frame.
            B.KilledByGod();
            Step(Harness.Frame);
            Assert.False(A.IsLocking);
            Assert.Equal(0, B.IsLockedCount);
        }

        [Fact]
        public void AHeartCarriedIntoTheTempleTopScoresAndItsOwnerRespawns()
        {
            Start(2);
            Execute();
            // Putting A at the temple top scores at once, within a single frame.
            A.Set(960, 300);
            Step(Harness.Frame);

            Assert.Equal(1, A.Score);
            Assert.Equal(1, Round.totalScore);
            Assert.True(A.GodsFavor);
            Assert.False(B.GodsFavor);
            Assert.False(A.HasHeartInHand);
            var eater = (YourBeatingHeart.Main.Graphics.AnimatedSprite)Harness.Private(Round.HeartEater, "sprite");
            // Runs until the eater's sprite shows frame 2 and records shakeTimer then, so the next
            // frame can be compared against it.
            while (eater.GetFrame() != 2)
                Step(Harness.Frame);
            float shake = (float)Harness.Private(Round.ScreenShake, "shakeTimer");
            Step(Harness.Frame); // the crush shakes the screen once, not on every tick of its frame
            Assert.Equal(2, eater.GetFrame());
            // A lower timer means the shake only counted down and was not started again by the
            // same frame.
            Assert.True((float)Harness.Private(Round.ScreenShake, "shakeTimer") < shake);
            Step(3f);
            Assert.True(B.Alive);
        }

        [Fact]
        public void AHeartThrownIntoTheTempleTopScoresForTheThrower()
        {
            Start(2);
            Execute();
            // From here the throw must reach the temple top; 2.5 s are waited first so that the
            // thrown heart counts.
            A.Set(800, 390);
            Step(2.5f); // the execution's animation ends
            Press("p");
            Step(0.5f);

            Assert.Equal(1, A.Score);
            Assert.False(A.HasHeartInHand);
        }

        [Fact]
        public void AHeartThatStopsBeatingBringsItsOwnerBack()
        {
            Start(2);
            Execute();
            // Steps one second short of HEART_BEATING_DURATION, taken as seconds, so the heart is
            // still in hand.
            Step(Constants.HEART_BEATING_DURATION - 1);
            Assert.True(A.HasHeartInHand);
            Assert.False(B.Alive);

            // Once the heart has stopped, it must be gone, B back and no point scored.
            Step(3.5f);
            Assert.False(A.HasHeartInHand);
            Assert.True(B.Alive);
            Assert.Equal(0, A.Score);
        }

        [Fact]
        public void AtTheEndLightningKillsTheLowestScorersEveryTwoSecondsAndTheSurvivorSacrificesHimself()
        {
            // Makes the first XInput controller report connected, which lets a three-player round
            // start; Dispose clears it.
            Environment.SetEnvironmentVariable("XINPUT_PADS", "1");
            Start(3);
            Player pad = Round.Players[0], leader = Round.Players[1], second = Round.Players[2];
            Round.PlayerScored(leader, 2);
            Round.PlayerScored(second, 1);
            // With the round length at zero, the next frame ends the round; the pad player, at
            // zero points, is the lowest.
            Constants.ROUND_LENGTH = 0;

            Step(Harness.Frame);
            Assert.Equal(new[] { leader, second }, Round.Players);
            Assert.False(pad.Alive);
            // At 1.5 s the second-lowest is still alive; by 2.5 s he is struck and only the leader
            // is left.
            Step(1.5f);
            Assert.Equal(2, Round.Players.Count);
            Step(1f);
            Assert.Equal(new[] { leader }, Round.Players);
            Assert.True(leader.CanSacrificeSelf);

            leader.Set(960, 300);
            Press("o");
            Assert.False(leader.Alive);
            // The restart time must be within 200 ms of now plus the sacrifice delay.
            Assert.Equal(Round.Timer.ElapsedMilliseconds + Constants.RESTART_DELAY_AFTER_SACRIFICE, Round.RestartTime, 200f);
        }

        [Fact]
        public void WhenNobodyIsLeftThereIsNoWinnerAndTheRoundRestarts()
        {
            Start(2);
            Player a = A, b = B;
            Constants.ROUND_LENGTH = 0;
            // Both players tie at zero, so within 0.1 s the lightning leaves nobody standing.
            Step(0.1f);

            Assert.Empty(Round.Players);
            Assert.False(a.Alive || b.Alive);
            Assert.Equal(Round.Timer.ElapsedMilliseconds + Constants.RESTART_DELAY_AFTER_NO_WINNER, Round.RestartTime, 200f);
            // No next state is queued before RestartTime; setting it to zero makes the very next
            // frame queue a new PlayState.
            Assert.Null(Harness.Private(Game, "nextGameState"));
            Round.RestartTime = 0;
            Step(Harness.Frame);
            Assert.IsType<PlayState>(Harness.Private(Game, "nextGameState"));
        }

        [Fact]
        public void TweakKeysChangeTheirValueAndF1TogglesThem()
        {
            Start(2);
            float gravity = Constants.GRAVITY;
            try
            {
                // Key 4 raises GRAVITY by 10; after F1 the r key must change nothing, and after a
                // second F1 it brings GRAVITY back to its starting value.
                Press("4");
                Assert.Equal(gravity + 10, Constants.GRAVITY);
                Press("F1");
                Press("r");
                Assert.Equal(gravity + 10, Constants.GRAVITY);
                Press("F1");
                Press("r");
                Assert.Equal(gravity, Constants.GRAVITY);
            }
            finally
            {
                // Constants are static and shared by every test, so the original gravity is
                // restored even if an assertion fails.
                Constants.GRAVITY = gravity;
            }
        }
    }
}
