/*
 * Moves the background moon in a straight line from (-200,540) toward (950,200) as the round's
 * remaining time counts down.
 */
using SFML.Graphics;
using SFML.Window;

using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Graphics;
using YourBeatingHeart.Main.Helper;
using YourBeatingHeart.Main.States.Play.Data;

namespace YourBeatingHeart.Main.States.Play.Entities
{
	class MoonEntity : Entity
	{

		protected static readonly Vector2f moonFrom = new Vector2f(-200f, 540f);
		protected static readonly Vector2f moonTo = new Vector2f(950f, 200f);
		protected static readonly Vector2f moonDelta = moonTo - moonFrom;

		protected Sprite moonSprite;

		protected PlayState PlayState;

		public MoonEntity(PlayState playState) : base(playState.Game, default(Vector2f), 0f)
		{
			moonSprite = new Sprite(playState.Game.LoadTexture("Moon.png"));
			// Centring the origin makes the path trace the moon's centre.
			moonSprite.Origin = new Vector2f(moonSprite.Texture.Size.X / 2, moonSprite.Texture.Size.Y / 2);
			this.PlayState = playState;
			this.Layer = PlayState.Layers.Moon;
		}


		public override void Update(float elapsedTime)
		{
			// This is the fraction of the round elapsed, clamped to 0 to 1. With ROUND_LENGTH 60
			// and 15 seconds remaining, the ratio is 0.25 and the percentage 0.75, which puts the
			// moon at (662.5, 285).
			float percentage = 1f - MathHelper.Clamp((float)this.PlayState.TimeRemaining / Constants.ROUND_LENGTH, 0f, 1f);

			moonSprite.Position = moonFrom + moonDelta * percentage;
		}

		public override void Draw(RenderTarget renderTarget)
		{
			renderTarget.Draw(moonSprite);
		}
	}
}
