/*
 * Plays a lightning animation on the overlay layer with its bottom centre at the given point. The
 * entity removes itself from the play state on the first update after one second has passed.
 */
using SFML.Graphics;
using SFML.Window;

using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Graphics;

namespace YourBeatingHeart.Main.States.Play.Entities
{
    public class SacrificeLightningEntity : DrawableEntity
    {

        PlayState state;

        public AnimatedSprite sprite;

        public float timer;

        public SacrificeLightningEntity(PlayState _state, Vector2f _pos)
            : base(new AnimatedSprite("items.xml", _state.Game), PlayState.Layers.Overlay)
        {
            state = _state;
            sprite = (Drawable as AnimatedSprite);
            sprite.Play("lightning");
            // Shifting left by half the frame width and up by its full height places the frame's
            // bottom centre on _pos.
            sprite.Position = _pos - new Vector2f(sprite.Sprite.TextureRect.Width / 2, sprite.Sprite.TextureRect.Height);
            timer = 0f;
        }

        public override void Update(float elapsedTime)
        {
            sprite.Update(elapsedTime);
            timer += elapsedTime;
            // The strict comparison means removal happens on the first update past one second.
            if(timer > 1f)
                state.RemoveEntity(this);
        }

        public override void Draw(RenderTarget renderTarget)
        {
            renderTarget.Draw(sprite);
        }
    }
}
