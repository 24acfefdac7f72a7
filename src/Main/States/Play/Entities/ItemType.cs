/*
 * Tags items as hearts or remains, and remains as skulls or arms.
 */
namespace YourBeatingHeart.Main.States.Play.Entities
{
  public enum ItemType
  {
    Heart=0,
    Remains=1
  }

  public enum RemainType
  {
    Skull,
    Arm
  }
}
