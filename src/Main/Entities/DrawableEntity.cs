using SFML.Graphics;
using SFML.Window;

namespace YourBeatingHeart.Main.Entities
{
    /// <summary>
    /// Shapeless entity that can be added to an EntityList.
    /// </summary>
    public class DrawableEntity : Entity
    {
        /// <summary>
        /// The drawable object to be drawn.
        /// </summary>
        public Drawable Drawable { get; set; }
        /// <summary>
        /// Whether or not to draw the DrawableEntity.
        /// </summary>
        public bool Visible { get; set; }

        public DrawableEntity(Drawable drawable, int layer = 0) : base(null, new Vector2f(), 0)
        {
            this.Drawable = drawable;
            this.Layer = layer;
            this.Visible = true;
        }

        public override void Update(float elapsedTime) { }

        public override void Draw(RenderTarget renderTarget)
        {
            if (this.Drawable == null || !this.Visible)
                return;
            renderTarget.Draw(this.Drawable);
        }
    }
}
