/*
 * Holds the level's floor lines and the registered players, and answers movement and overlap
 * queries against them. Restrict trims a proposed movement: downward motion stops on the nearest
 * line that the bottom edge would cross while overlapping it horizontally. Sideways motion is
 * clamped to keep the rectangle within 0..TARGET_WIDTH. PlayerCollision finds a living player
 * touching a rectangle. Clear empties the lines only.
 */
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;
using YourBeatingHeart.Main.States.Play.Entities;

namespace YourBeatingHeart.Main.States.Play.Collision
{
  public class CollisionManager
  {
    private List<CollisionLine> lines;
    private List<Player> players;

    public CollisionManager()
    {
      this.lines = new List<CollisionLine>();
      this.players = new List<Player>();
    }

    public void Add(CollisionLine line)
    {
      this.lines.Add(line);
    }

    public void Add(Player player)
    {
      this.players.Add(player);
    }

    public void Remove(Player player)
    {
      this.players.Remove(player);
    }

    public void Clear()
    {
      this.lines.Clear();
    }

    public Vector2f Restrict(FloatRect r, Vector2f delta)
    {
      // The rectangle's bottom edge, written as a line so it can be compared with the floor lines.
      CollisionLine line = new CollisionLine(r.Top+r.Height, r.Left, r.Left+r.Width);

      // Check lines
      if (delta.Y > 0.0f)
      {
        // Only a downward move that starts on or above a line and would end below it is blocked;
        // upward moves pass through lines.
        foreach (CollisionLine significantLine in this.lines)
        {
          // Check if vertically blocked
          if (line.Y <= significantLine.Y && line.Y + delta.Y > significantLine.Y)
          {
            // Check if horizontally on the line
            if (significantLine.Left <= line.Right &&
                significantLine.Right >= line.Left)
            {
              // For example, a bottom edge at 500, a line at 510 and delta.Y 20 give 10. Later
              // lines are tested against the shortened delta, so the nearest crossed line wins.
              delta.Y = significantLine.Y - line.Y;
              continue;
            }
          }
        }
      }

      if (r.Left + delta.X < 0)
      {
        delta.X = r.Left*-1;
      }

      if (r.Left + r.Width + delta.X > Constants.TARGET_WIDTH)
      {
        delta.X = Constants.TARGET_WIDTH - r.Left -r.Width;
      }

      return delta;
    }

    public Player PlayerCollision(FloatRect r)
    {
      foreach (Player player in this.players)
      {
        if (player.Alive)
        {
          FloatRect playerRect = player.CollisionRect;
          if (playerRect.Intersects(r))
          {
            // Returns the first living match in insertion order, or null when there is none.
            return player;
          }

        }
      }
      return null;
    }

    public bool inTouchDownArea(Vector2f p)
    {
      return Constants.TOUCHDOWN_AREA.Contains(p.X, p.Y);
    }
  }
}
