/*
 * Holds one horizontal segment at height Y that runs from Left to Right, kept as plain public
 * fields.
 */
namespace YourBeatingHeart.Main.States.Play.Collision
{
    public class CollisionLine
    {
        public float Y;
        public float Left, Right;

        public CollisionLine(float y, float left, float right)
        {
            Y = y;
            Left = left;
            Right = right;
        }
    }
}
