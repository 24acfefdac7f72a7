/*
 * Draws a level's blood texture as a band that grows with the total score. The texture is cut into
 * 15 horizontal strips of 5 px, each fainter than the one before, so the band ends in a faded
 * edge. Update turns the score into a pixel height, and Draw recomputes each strip's source
 * rectangle and position every frame. PlayState must be assigned before Update runs, because
 * Update reads its totalScore.
 */
namespace YourBeatingHeart.Main.States.Play.Levels
{
    using SFML.Graphics;
    using SFML.Window;
    using System;

    class TempleBlood : YourBeatingHeart.Main.Entities.Entity
    {
        private Texture texture;
        private const int numSprites = 15;
        private const int spriteHeight = 5;
        private Sprite[] sprites;
        private int width = 893;
        private int height = 626;
        int bloodHeight;
        public PlayState PlayState;

        public TempleBlood(Game game, SFML.Window.Vector2f position, string levelName) : base(game, position, 0)
        {
            texture = Game.LoadTexture(levelName + "_Blood.png");
            sprites = new Sprite[numSprites];

            for (int i = 0; i < numSprites; i++)
            {
                sprites[i] = new Sprite(texture);
                // Strip 0 gets alpha 255, and strip 14 gets 255 * 1/15, truncated to 17.
                float alpha = 255f * ((numSprites - i) / (float)numSprites);
                sprites[i].Color = new Color(255, 255, 255, (byte)alpha);
                sprites[i].Position = position;
            }
            Layer = PlayState.Layers.TempleBlood;
        }

        public override void Update(float elapsedTime)
        {
            bloodHeight = PlayState.totalScore * 50;
        }

        public override void Draw(RenderTarget renderTarget)
        {
            for (int i = 0; i < numSprites; i++)
            {
                // With totalScore 2, bloodHeight is 100, so strip 0 spans 25..30 and strip 14
                // spans 95..100. Both ends are then clamped to 0..626.
                int y0 = bloodHeight - (numSprites - i) * (spriteHeight);
                int y1 = y0 + spriteHeight;

                y0 = Math.Max(0, y0);
                y0 = Math.Min(height, y0);

                y1 = Math.Max(0, y1);
                y1 = Math.Min(height, y1);
                // Stretching strip 0 up to 0 makes the opaque strip cover everything above the
                // faded strips. In the example it covers 0..30.
                if(i == 0)
                {
                    y0 = 0;
                }

                sprites[i].Position = new Vector2f(Position.X, Position.Y + y0);
                // If both ends clamp to the same value, the rectangle has zero height and that
                // strip shows nothing.
                sprites[i].TextureRect = new IntRect(0, y0, width, (y1 - y0));
                renderTarget.Draw(sprites[i]);
            }
        }
    }
}
