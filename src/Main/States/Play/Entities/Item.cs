/*
 * Throwable items fall under gravity, bounce off level geometry through the collision manager, and
 * report contact with a player. AnimatedItem keeps an animated sprite in step with the item's
 * position. Heart ties the item to a PlayerHeart: it scores for the owner and removes itself on
 * reaching a touchdown area, and it is also removed once its heart is no longer alive.
 */
using SFML.Graphics;
using SFML.Window;
using System;
using YourBeatingHeart.Main.Graphics;
using YourBeatingHeart.Main.Helper;
using YourBeatingHeart.Main.Sound;
using YourBeatingHeart.Main.States.Play.Data;

namespace YourBeatingHeart.Main.States.Play.Entities
{
    public abstract class Item : PlayStateEntity
    {
        public ItemType Type { get; private set; }
        public Player owner;
        protected Vector2f Velocity;
        protected Vector2f Direction;
        protected Drawable Drawable;
        private float width;
        private float height;
        /// <summary>
        /// The rect is anchored at the bottom centre. For position (100,200) with width 40 and
        /// height 40, it spans x 80 to 120 and y 160 to 200.
        /// </summary>
        public FloatRect CollisionRect { get { return new FloatRect(Position.X - width / 2, Position.Y - height, width, height); } }

        protected Item(PlayState playState, Vector2f position, Drawable drawable, float width, float height, ItemType type)
            : base(playState, position)
        {
            Velocity = new Vector2f(0, 0);
            Direction = new Vector2f(0, 0);
            Drawable = drawable;
            this.Type = type;
            this.width = width;
            this.height = height;
            this.Layer = PlayState.Layers.Items;
        }

        public override void Update(float elapsedTime)
        {
            // Gravity is added before the displacement is computed, so it already affects this
            // frame's movement.
            Velocity.Y += Constants.GRAVITY * elapsedTime;

            float dx = Velocity.X * elapsedTime;
            float dy = Velocity.Y * elapsedTime;

            float collisionWidth = this.CollisionRect.Width;
            float collisionHeight = this.CollisionRect.Height;

            // Restrict returns the movement actually allowed. A shortened component means the item
            // hit something on that axis.
            Vector2f restrictedMovement = playState.CollisionManager.Restrict(new FloatRect(this.Position.X - collisionWidth / 2, this.Position.Y - collisionHeight, collisionWidth, collisionHeight), new Vector2f(dx, dy));

            // Bouncing changes velocity before the move, so the new direction takes effect from
            // the next update.
            if(restrictedMovement.Y != dy)
            {
                BounceV();

            }
            if(restrictedMovement.X != dx)
                BounceH();
            this.Move(restrictedMovement.X, restrictedMovement.Y);


            // Player contact is tested against the rect after the move.
            var possibleTarget = playState.CollisionManager.PlayerCollision(this.CollisionRect);
            if(possibleTarget != null)
                OnPlayerCollision(possibleTarget);
        }

        public abstract void OnPlayerCollision(Player player);

        public override void Draw(RenderTarget renderTarget)
        {
            renderTarget.Draw(Drawable);
        }

        public virtual void Throw(Vector2f dir)
        {
            // Normalizing makes the throw speed THROW_IMPULSE regardless of dir's length.
            Velocity = (dir.GetNormalized() * Constants.THROW_IMPULSE);
        }

        public void BounceV()
        {
            // A slow vertical hit brings the item to rest and clears its owner. A faster hit
            // reflects Y scaled by ITEM_BUMPINESS and damps X by GROUND_FRICTION; with a bumpiness
            // of 0.5, a fall at 400 rebounds at -200.
            if(Math.Abs(Velocity.Y) < Constants.ITEM_BUMP_THRESHOLD)
            {
                Velocity.X = 0;
                Velocity.Y = 0;
                owner = null;
            }
            else
            {
                Velocity.Y = -Velocity.Y * Constants.ITEM_BUMPINESS;
                Velocity.X *= Constants.GROUND_FRICTION;
            }
        }

        public void BounceH()
        {
            Velocity.X = -Velocity.X;
        }
    }

    public abstract class AnimatedItem : Item
    {
        /// <summary>
        /// The cast relies on the constructor having supplied an AnimatedSprite as the drawable.
        /// </summary>
        protected AnimatedSprite Sprite { get { return (AnimatedSprite)Drawable; } set { this.Drawable = value; } }

        public AnimatedItem(PlayState playState, Vector2f position, string animXML, float width, float height, ItemType type)
            : base(playState, position, new AnimatedSprite(animXML, playState.Game), width, height, type)
        { }

        /// <summary>
        /// The sprite follows Set immediately, so a teleported item shows in its new place at once.
        /// </summary>
        public override bool Set(float x, float y)
        {
            bool ret = base.Set(x, y);
            Sprite.Position = Position;
            return ret;
        }

        public override void Update(float elapsedTime)
        {
            Sprite.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        public override void Draw(RenderTarget renderTarget)
        {
            // Base Update moves only the entity, so the sprite is re-synced here before drawing.
            Sprite.Position = this.Position;
            base.Draw(renderTarget);
        }
    }
    public class Heart : AnimatedItem
    {
        public PlayerHeart PlayerHeart { get { return playerHeart; } }

        PlayerHeart playerHeart;

        public Heart(PlayState playState, Vector2f position, PlayerHeart playerHeart)
            : base(playState, position, "heart_beating.xml", 40f, 40f, ItemType.Heart)
        {
            Console.Out.WriteLine("spawning heart at " + position.X + " / " + position.Y);
            this.playerHeart = playerHeart;

            Sprite.Origin = new Vector2f(64, 75);
            Sprite.Play("heart_beating");
        }

        /// <summary>
        /// Hearts do nothing on player contact.
        /// </summary>
        public override void OnPlayerCollision(Player player)
        {

        }

        public override void Update(float elapsedTime)
        {
            // On reaching the touchdown area, the heart scores for its owner, removes itself and
            // destroys its PlayerHeart. The return then skips the heart update and physics.
            if(playState.CollisionManager.inTouchDownArea(CollisionRect.GetCenter()))
            {
                playState.PlayerScored(owner, Constants.SCORE_PER_THROW);
                playState.RemoveEntity(this);
                playerHeart.Destroy();
                return;
            }
            playerHeart.Update(elapsedTime);

            // A dead heart removes the item, but base physics still runs for this frame.
            if(!playerHeart.Alive)
            {
                playState.RemoveEntity(this);
            }
            base.Update(elapsedTime);

        }
    }
}
