/*
 * Loads one level and attaches it to a play state. Load reads collision lines from a text file and
 * the sky, foreground and temple blood visuals from files named after the level; it must run
 * before Show. Show adds the three entities and registers the lines with the play state's
 * CollisionManager. Hide removes the entities but leaves the lines registered.
 */
using System.Collections.Generic;
using System.IO;
using SFML.Graphics;
using SFML.Window;
using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.States.Play.Collision;
using YourBeatingHeart.Main.States.Play.Entities;

namespace YourBeatingHeart.Main.States.Play.Levels
{
  public class Level
  {
    private Game Game;

    private List<CollisionLine> CollisionLines;
    private DrawableEntity Sky;
    private DrawableEntity Foreground;
    private TempleBlood Blood;

    public Level(Game game)
    {
      this.Game = game;
      this.CollisionLines = new List<CollisionLine>();
    }

    public void Load(string name)
    {
      using (var r = new StreamReader(Path.Combine(Constants.FOLDER_LEVELS, name + ".txt")))
      while (r.Peek() != -1)
      {
        string line = r.ReadLine();
        // Only truly empty lines are skipped. Every other line must be three integers,
        // y,left,right; for example "800,0,1920" gives a line at y 800 spanning 0 to 1920.
        // Anything else makes int.Parse or the indexing throw.
        if (line == "") continue;
        string[] splittedLine = line.Split(',');
        int y = int.Parse(splittedLine[0]);
        int left = int.Parse(splittedLine[1]);
        int right = int.Parse(splittedLine[2]);
        CollisionLines.Add(new CollisionLine(y, left, right));
      }

      Sky = new DrawableEntity(new Sprite(this.Game.LoadTexture(name + "_Sky.png")), PlayState.Layers.Sky);
      Foreground = new DrawableEntity(new Sprite(this.Game.LoadTexture(name + "_Foreground.png")), PlayState.Layers.LevelForeground);
      
      Blood = new TempleBlood(this.Game, new Vector2f(510, 400), name);
    }

    public void Show(PlayState playState)
    {
      playState.AddEntity(Sky);
      playState.AddEntity(Foreground);
      
      // The blood entity receives its play state here, just before it is added.
      Blood.PlayState = playState;
      playState.AddEntity(Blood);

      foreach (CollisionLine collisionLine in CollisionLines)
      {
        playState.CollisionManager.Add(collisionLine);
      }
    }

    public void Hide(PlayState playState)
    {
      playState.RemoveEntity(Sky);
      playState.RemoveEntity(Foreground);
      playState.RemoveEntity(Blood);
    }


  }
}
