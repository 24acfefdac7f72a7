/*
 * Runs the game. An exception escaping Run is written with its stack trace to error.log in the
 * working directory, overwriting any earlier log, and the program then exits.
 */
using System;
using System.IO;
using YourBeatingHeart.Main;

namespace YourBeatingHeart
{
  class Program
  {
    static void Main(string[] args)
    {
      try
      {
        Game game = new Game();
        game.Run();
      }
      catch (Exception e)
      {
        StreamWriter file = new StreamWriter("error.log");
        file.WriteLine(e.ToString());
        file.WriteLine(e.StackTrace);
        file.Close();
      }
    }
  }
}
