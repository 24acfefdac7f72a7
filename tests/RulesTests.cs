/*
 * Tests game helpers without a window: a Hashtable round trip through SerializationHelper,
 * CollisionManager clipping moves against a one-way platform and the screen edges, EntityList
 * holding back adds and removes made during ForEach until Update, and ControllerVibration stepping
 * through an animation curve.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SFML.Graphics;
using SFML.Window;
using Xunit;
using YourBeatingHeart.Main.Effects;
using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Helper;
using YourBeatingHeart.Main.States.Play.Collision;

namespace YourBeatingHeart.Tests
{
    public class RulesTests
    {
        [Fact]
        public void SerializationHelperWritesAnObjectAndReadsItBack()
        {
            string file = Path.GetTempFileName();
            var scores = new Hashtable { { "Genkis", 3 }, { "Mao", 1 } };

            Assert.True(SerializationHelper.SerializeObject(file, scores));
            var read = (Hashtable)SerializationHelper.DeserializeObject(file);

            Assert.Equal(3, read["Genkis"]);
            Assert.Equal(1, read["Mao"]);
        }

        [Fact]
        public void OneWayPlatformsStopAFallFromAboveOnlyAndTheScreenEdgesClamp()
        {
            var collision = new CollisionManager();
            // The cases below treat this as a platform at y 500 spanning x 100 to 300.
            collision.Add(new CollisionLine(500, 100, 300));
            var body = new FloatRect(150, 400, 50, 90); // feet at 490

            // Feet at 490 moving down 30 would reach 520, so the move is cut to 10 and the body
            // lands at 500.
            Assert.Equal(new Vector2f(0, 10), collision.Restrict(body, new Vector2f(0, 30)));
            // The next three moves pass: a body already below the line, one rising through it, and
            // one at x 400, outside its span.
            Assert.Equal(new Vector2f(0, 30), collision.Restrict(new FloatRect(150, 500, 50, 90), new Vector2f(0, 30)));
            Assert.Equal(new Vector2f(0, -30), collision.Restrict(new FloatRect(150, 450, 50, 90), new Vector2f(0, -30)));
            Assert.Equal(new Vector2f(0, 30), collision.Restrict(new FloatRect(400, 400, 50, 90), new Vector2f(0, 30)));
            // Moving left 40 from x 10 is cut to 10, stopping at x 0; on the right, an edge at
            // 1900 moving 40 is cut to 20, stopping at 1920.
            Assert.Equal(new Vector2f(-10, 0), collision.Restrict(new FloatRect(10, 0, 50, 90), new Vector2f(-40, 0)));
            Assert.Equal(new Vector2f(20, 0), collision.Restrict(new FloatRect(1850, 0, 50, 90), new Vector2f(40, 0)));
        }

        /// <summary>
        /// An Entity that only counts its Update calls, showing which entities a pass reached.
        /// </summary>
        private class Probe : Entity
        {
            public int Updates;
            public Probe() : base(null, new Vector2f()) { }
            public override void Update(float elapsedTime) { Updates++; }
            public override void Draw(RenderTarget renderTarget) { }
        }

        [Fact]
        public void EntityListDefersAddingAndRemovingWhileItIterates()
        {
            var list = new EntityList<Probe>();
            Probe first = new Probe(), second = new Probe(), added = new Probe();
            list.Add(first);
            list.Add(second);

            list.ForEach(entity =>
            {
                if (entity == first)
                {
                    list.Remove(second);
                    list.Remove(second); // a second removal removes nothing more
                    list.Add(added);
                }
                entity.Update(0);
            });
            // Changes made inside ForEach wait: second is still updated in this pass and only
            // marked for removal, and added is not reached.
            Assert.Equal(1, second.Updates);
            Assert.Equal(0, added.Updates);
            Assert.True(second.MarkedForRemoval);

            list.Update(0);
            // Update applies the waiting changes before updating, so first reaches 2, the removed
            // second stays at 1 and added gets its first update.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { first.Updates, second.Updates, added.Updates });
            Assert.False(second.IsAdded);
            Assert.Equal(2u, list.Count);
        }

        [Fact]
        public void TheHeartbeatVibrationStepsThroughItsCurveAndLoopsOnlyWhenItRepeats()
        {
            var values = new float[] { 0f, 0.5f, 1f, 0.5f };
            var vibration = new ControllerVibration(0);
            vibration.AddAnimation("heartbeat", new ControllerVibration.Animation(values, true, true, 50f));
            vibration.PlayAnimation("heartbeat", 1);
            vibration.CurrentMultiplier = 1;

            // The index advances 50 a second, so 0.05 s moves it from 0 to 2.5.
            vibration.Update(0.05f);
            Assert.Equal(2.5f, vibration.CurrentIndex, 3);
            // Another 0.05 s takes it to 5.0, which wraps past the four values to 1 because this
            // animation loops.
            vibration.Update(0.05f);
            Assert.Equal(1f, vibration.CurrentIndex, 3);
            vibration.StopAnimation();
            Assert.False(vibration.IsPlayingAnimation);

            vibration.AddAnimation("once", new ControllerVibration.Animation(values, false, true, 50f));
            vibration.PlayAnimation("once", 1);
            // Without looping, 0.1 s takes the index to 5, past the last of the four values, and
            // the animation stops.
            vibration.Update(0.1f);
            Assert.False(vibration.IsPlayingAnimation);
        }
    }
}
