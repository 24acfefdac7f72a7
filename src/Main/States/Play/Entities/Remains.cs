/*
 * A throwable remains item whose animation is picked by its RemainType, and which stuns a player
 * it hits while moving fast. The constructor looks up and plays the animation for the given type.
 * Throws are flattened before the base throw runs.
 */
namespace YourBeatingHeart.Main.States.Play.Entities
{
    using Entities;
    using Effects;
    using Helper;
    using SFML.Window;
    using System.Collections.Generic;

    public class Remains : AnimatedItem
    {
        /// <summary>
        /// Only Skull and Arm have entries, so any other RemainType makes the indexer in the
        /// constructor throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<RemainType, string> AnimNames = new Dictionary<RemainType, string>() { { RemainType.Skull, "skull" }, { RemainType.Arm, "ork_arm" } };
        public RemainType RemainType;

        public Remains(PlayState playState, Vector2f position, string animXML, RemainType _type, float width, float height) : base(playState, position, animXML, width, height, ItemType.Remains)
        {
            this.RemainType = _type;
            Sprite.Origin = new Vector2f(64, 125);
            Sprite.Play(AnimNames[_type]);
        }
        public override void OnPlayerCollision(Player player)
        {
            // Stuns only when the item has an owner and that owner isn't the player being hit;
            // Velocity.LengthSqrt() must be above 1000.
            if (Velocity.LengthSqrt() > 1000 && player != owner && owner != null)
            {
                player.Stun(Constants.STUN_DURATION);
                BounceH();
            }
        }
        public override void Throw(Vector2f dir)
        {
            // Quarters the vertical part of the throw direction, so (4, -8) becomes (4, -2).
            dir.Y *= 0.25f;
            base.Throw(dir);
        }
    }
}
