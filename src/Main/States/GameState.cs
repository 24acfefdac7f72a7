/*
 * Abstract base for game screens: it keeps the game and its render window from construction, and
 * subclasses supply set-up, tear-down, per-frame update and drawing.
 */
using SFML.Graphics;

namespace YourBeatingHeart.Main.States
{
    public abstract class GameState
    {
        public Game Game { get; private set; }
        public RenderWindow Window { get; private set; }

        protected GameState(Game game)
        {
            this.Game = game;
            this.Window = game.Window;
        }

        public abstract void SetUp();

        public abstract void TearDown();

        public abstract void Update(float elapsedTime);

        public abstract void Draw();
    }
}
