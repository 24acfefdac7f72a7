/*
 * Runs one round of play. The constructor loads the level, SetUp creates players, music, HUD,
 * level entities, the heart eater and remains, and TearDown releases the music, events and level.
 * Each Update advances entities and the shake, swaps music near the end and offsets the view. Once
 * TimeRemaining hits zero, a lone survivor wins and an empty field is a tie that restarts later.
 * Otherwise a killing phase removes the lowest scorers who lack the gods' favour. Items added
 * through AddEntity are mirrored in ItemList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;
using YourBeatingHeart.Main.Effects;
using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Helper;
using YourBeatingHeart.Main.Managers;
using YourBeatingHeart.Main.Sound;
using YourBeatingHeart.Main.States.Play.Collision;
using YourBeatingHeart.Main.States.Play.Entities;
using YourBeatingHeart.Main.States.Play.Levels;
using Keyboard = SFML.Window.Keyboard;

namespace YourBeatingHeart.Main.States.Play
{
  public class PlayState : GameState
  {
    /// <summary>
    /// Layer numbers handed to entity constructors, running from the sky at 0 to topmost text at
    /// 10.
    /// </summary>
    public class Layers
    {
      public const int Sky = 0;
      public const int Moon = 1;
      public const int LevelForeground = 2;
      public const int TempleBlood = 3;
      public const int HeartEater = 4;
      public const int Players = 5;
      public const int Items = 6;
      public const int Overlay = 9;
      public const int TopmostText = 10;
    }

    public Level Level;


    protected EntityList<Entity> EntityList { get; set; }
    public EntityList<Item> ItemList { get; set; }

    public List<Player> Players { get; protected set; }
    public LiveTweakingManager TweakingManager { get; protected set; }
    public Stopwatch Timer { get; protected set; }
    public CollisionManager CollisionManager { get; protected set; }
    public ScreenShake ScreenShake { get; protected set; }
    public float[] HeartBeatEffectValues { get; protected set; }

    private List<Music> music = new List<Music>();
    /// <summary>
    /// Index into music: 0 is the fast song and 1 the slow one, in the order SetUp adds them, so
    /// rounds start on the slow song.
    /// </summary>
    private int activeMusicIndex = 1;
    public Font Font { get; private set; }

    private PointDisplayEntity pointDisplay;
    public HeartEater HeartEater;
    public int totalScore;
    public Player wonPlayer;
    /// <summary>
    /// Set once a round ends with no players, so PlayerWon ignores later calls.
    /// </summary>
    private bool noWinner;
    /// <summary>
    /// Starts at zero, so the first kills happen on the first Update after time runs out.
    /// </summary>
    public float killingPhaseCountdown;

    private int spawnPlayerCount;

    /// <summary>
    /// Timer reading in milliseconds at which Update restarts the round; long.MaxValue means no
    /// restart is scheduled.
    /// </summary>
    public long RestartTime;
    private bool restartDelayed;

    public PlayState(Game game, int spawnPlayerCount)
      : base(game)
    {
      this.Font = this.Game.LoadFont("feast_of_flesh.ttf");
      this.EntityList = new EntityList<Entity>();
      this.Players = new List<Player>();
      this.ItemList = new EntityList<Item>();
      this.CollisionManager = new CollisionManager();
      this.Level = new Level(this.Game);

      this.Level.Load("Level");

      this.ScreenShake = new ScreenShake();

      this.wonPlayer = null;
      this.noWinner = false;

      this.spawnPlayerCount = spawnPlayerCount;

      this.killingPhaseCountdown = 0.0f;
    }

    public void AddEntity(Entity entity)
    {
      this.EntityList.Add(entity);
      
      // Items go into both lists, so removal must go through RemoveEntity to keep the two lists in
      // step.
      if (entity is Item)
      {
        this.ItemList.Add((Item)entity);
      }
    }

    public void RemoveEntity(Entity entity)
    {
      this.EntityList.Remove(entity);

      if (entity is Item)
      {
        this.ItemList.Remove((Item)entity);
      }
    }

    public override void SetUp()
    {
      this.TweakingManager = new LiveTweakingManager(this);

      this.HeartBeatEffectValues = CurveEditorHelper.ReadCurveFile(Path.Combine(Constants.FOLDER_DATA, "heart_beat.cbv"));

      this.music.Add(new Music(Path.Combine(Constants.FOLDER_SOUNDS, "Song_Fast.wav")));
      this.music.Add(new Music(Path.Combine(Constants.FOLDER_SOUNDS, "Song_Slow.wav")));
      // Only the slow song is set to loop; the fast one stops at its end, which UpdateMusic checks
      // for.
      this.music[this.activeMusicIndex].Play();
      this.music[this.activeMusicIndex].Loop = true;

      Vector2f playerSize = new Vector2f(64, 112);
      
      // Add player with controller
      while (this.Players.Count<this.spawnPlayerCount && new SlimDX.XInput.Controller(ControllerVibration.IdToUserIndex((uint)this.Players.Count)).IsConnected)
      {
        // Spawn x spaces players evenly. With spawnPlayerCount 3, index 0 stands at 1/4 of
        // TARGET_WIDTH and index 2 at 3/4.
        Player player = new Player(this, Constants.PLAYER_NAMES[this.Players.Count], new Vector2f(((float)(this.Players.Count + 1) / (this.spawnPlayerCount + 1)) * Constants.TARGET_WIDTH, Constants.PLAYER_START_HEIGHT),
          playerSize,
          Keyboard.Key.F2,
          Keyboard.Key.F2,
          Keyboard.Key.F2,
          Keyboard.Key.F2,
          Keyboard.Key.F2,
          Keyboard.Key.F2,
          (uint)this.Players.Count);
        this.AddEntity(player);
        this.Players.Add(player);
      }

      // At most two keyboard players follow: arrows with O and P, then WASD with Tab and Q. With 4
      // requested and one controller, the round starts with 3 players.
      if (this.Players.Count<this.spawnPlayerCount)
      {
        Player player = new Player(this, Constants.PLAYER_NAMES[this.Players.Count], new Vector2f(((float)(this.Players.Count + 1) / (this.spawnPlayerCount + 1)) * Constants.TARGET_WIDTH, Constants.PLAYER_START_HEIGHT),
          playerSize,
          Keyboard.Key.Up,
          Keyboard.Key.Down,
          Keyboard.Key.Left,
          Keyboard.Key.Right,
          Keyboard.Key.O,
          Keyboard.Key.P,
          (uint)this.Players.Count);
        this.AddEntity(player);
        this.Players.Add(player);

      }

      if (this.Players.Count<this.spawnPlayerCount)
      {
        Player player = new Player(this, Constants.PLAYER_NAMES[this.Players.Count], new Vector2f(((float)(this.Players.Count + 1) / (this.spawnPlayerCount + 1)) * Constants.TARGET_WIDTH, Constants.PLAYER_START_HEIGHT),
          playerSize,
          Keyboard.Key.W,
          Keyboard.Key.S,
          Keyboard.Key.A,
          Keyboard.Key.D,
          Keyboard.Key.Tab,
          Keyboard.Key.Q,
          (uint)this.Players.Count);
        this.AddEntity(player);
        this.Players.Add(player);
      }

      this.pointDisplay = new PointDisplayEntity(this);
      this.AddEntity(this.pointDisplay);
      this.totalScore = 0;

      this.Window.JoystickButtonPressed += this.WindowOnJoystickButtonPressed;
      this.Window.KeyPressed += this.WindowOnKeyPressed;

      // This stopwatch is the round clock that TimeRemaining and RestartTime are measured against.
      this.Timer = new Stopwatch();
      this.Timer.Restart();
      this.RestartTime = long.MaxValue;

      this.AddEntity(new TimerTextEntity(this, new Vector2f(960f, 10), PlayState.Layers.TopmostText));
      this.AddEntity(new MoonEntity(this));
      this.Level.Show(this);

      this.HeartEater = new HeartEater(this, new Vector2f(830f, 110f));
      this.AddEntity(this.HeartEater);

      for (var i = 0; i < Constants.REMAINS_COUNT; i++)
      {
        this.SpawnRemains();
      }

      // Picks one of two opening announcements; any other result from Random plays none.
      int announcer = this.Game.Random(2);
      if(announcer == 0)
      {
        SoundManager.Instance.PlaySound(SoundEvent.AnnouncerStart1);
      }
      else if(announcer == 1)
      {
        SoundManager.Instance.PlaySound(SoundEvent.AnnouncerStart2);
      }
    }

    public void SpawnRemains()
    {
      float spawnMargin = 50f;

      float minCoordX = spawnMargin;
      // With a margin of 50 the x range is 50 to TARGET_WIDTH-100, for example 50 to 1820 for a
      // width of 1920, so the right margin is twice the left.
      float maxCoordX = Constants.TARGET_WIDTH - spawnMargin * 2;
      float minCoordY = 0;
      float maxCoordY = 1020f;

      RemainType type = RemainType.Arm;

      // Values above 0.5 give a skull, and the rest give an arm.
      float randomRemainType = this.Game.Random(0f, 1f);
      if(randomRemainType > 0.5f)
      {
        type = RemainType.Skull;
      }

      float randomCoordX = this.Game.Random(minCoordX, maxCoordX);
      float randomCoordY = this.Game.Random(minCoordY, maxCoordY);

      Remains remains = new Remains(this, new Vector2f(randomCoordX, randomCoordY), "items.xml", type, 40f, 40f);

      this.AddEntity(remains);
    }

    public override void TearDown()
    {
      this.music[this.activeMusicIndex].Stop();
      foreach (Music song in this.music)
      {
        song.Dispose();
      }

      this.TweakingManager.Destroy();
      this.TweakingManager = null;

      this.Window.KeyPressed -= this.WindowOnKeyPressed;
      this.Window.JoystickButtonPressed -= this.WindowOnJoystickButtonPressed;

      this.Level.Hide(this);
    }

    public override void Update(float elapsedTime)
    {
      // Restart hands the game a new state, but the rest of this Update still runs on this state
      // for the current frame.
      if (this.RestartTime < this.Timer.ElapsedMilliseconds)
      {
        this.Restart();
      }
      
      this.EntityList.Update(elapsedTime);
      this.ScreenShake.Update(elapsedTime);
      
      this.UpdateMusic();

      // Shake the screen!
      View view = this.Window.GetView();
      // The view centre is (960, 540) shifted by the shake offset, so a zero offset leaves the
      // view at that point.
      view.Center = this.ScreenShake.CurrentOffset - (new Vector2f(-960f, -540f));
      this.Window.SetView(view);

      // Runs every frame after time is up; the guards in PlayerWon make it return early once the
      // outcome is decided.
      if (this.TimeRemaining <= 0)
      {
        if(this.Players.Count > 0)
        {
          Player winningPlayer = this.GetWinningPlayer();
          if (winningPlayer != null)
          {
            this.PlayerWon(winningPlayer);
          }
          else
          {
            this.KillingPhaseUpdate(elapsedTime);
          }
        }
        else
        {
          this.PlayerWon(null);
        }
      }
    }

    private void UpdateMusic()
    {
      // TimeRemaining is in milliseconds, so the fast song takes over for the last 25 seconds.
      if (this.TimeRemaining < 25000 && this.TimeRemaining > 0 && this.activeMusicIndex == 1)
      {
        this.activeMusicIndex = 0;
        this.music[1].Stop();

        this.music[0].Play();
      }


      // When the fast song ends, the slow one resumes. If that happens inside the last 25 seconds,
      // the next call starts the fast song again from its beginning.
      if (this.activeMusicIndex == 0 && this.music[0].Status == SoundStatus.Stopped)
      {
        this.music[1].Play();
        this.activeMusicIndex = 1;
      }
    }

    private void KillingPhaseUpdate(float elapsedTime)
    {
      this.killingPhaseCountdown -= elapsedTime;

      if (this.killingPhaseCountdown <= 0.0f)
      {
        // The countdown is reloaded before killing, so kills repeat every
        // KILLING_PHASE_BETWEEN_DELAY while Update keeps calling this.
        this.killingPhaseCountdown = Constants.KILLING_PHASE_BETWEEN_DELAY;
        this.ExecuteKills();
      }
    }

    private void ExecuteKills()
    {
      // This is reached only with at least two players, so Min has values. Every player tied on
      // the lowest score is removed unless favoured.
      int scoreMin = this.Players.Min(player => player.Score);

      // Iterates a copy because matching players are removed from Players inside the loop.
      foreach (Player player in new List<Player>(this.Players))
      {
        if (player.Score == scoreMin && !player.GodsFavor)
        {
          this.Players.Remove(player);
          this.AddEntity(new SacrificeLightningEntity(this, player.Position + new Vector2f(0, 37f)));
          player.KilledByGod();
        }
      }
    }

    public void PlayerScored(Player player, int scoreAdded)
    {
      player.Score += scoreAdded;

      this.totalScore += scoreAdded;

      this.HeartEater.Play();

      SoundManager.Instance.PlaySound(SoundEvent.TempleBlood);

      this.UpdateGodsFavor();
    }

    private void UpdateGodsFavor()
    {
      // Every player tied on the top score gets the favour and everyone else loses it; for
      // example, scores 3, 5, 5 favour the last two.
      int maxScore = this.Players.Max(player => player.Score);

      foreach (Player player in this.Players)
      {
        player.GodsFavor = (player.Score == maxScore);
      }
    }

    private Player GetWinningPlayer()
    {
      // A winner exists only when exactly one player is left; zero players is handled separately
      // in Update.
      return (this.Players.Count == 1) ? this.Players[0] : null;
    }

    private void WindowOnKeyPressed(object sender, KeyEventArgs args)
    {
      if (args.Code == Keyboard.Key.Escape)
      {
        this.BackToSplashScreen();
      }
    }

    private void WindowOnJoystickButtonPressed(object sender, JoystickButtonEventArgs args)
    {
    }

    private void Restart()
    {
      // A fresh PlayState with the same player count, which reloads the level and rebuilds
      // everything.
      this.Game.SwitchToGameState(new PlayState(this.Game, this.spawnPlayerCount));
    }

    private void BackToSplashScreen()
    {
      this.Game.SwitchToGameState(new SplashScreenState(this.Game));
    }

    public void RestartDelayed(long delay)
    {
      // Only the first call schedules a restart. For example, at 60000 ms with delay 3000,
      // RestartTime becomes 63000 and Update restarts once the timer passes it.
      if (!this.restartDelayed)
      {
        this.restartDelayed = true;
        this.RestartTime = this.Timer.ElapsedMilliseconds + delay;
      }
    }

    public long TimeRemaining
    {
      // Turns negative after ROUND_LENGTH milliseconds because the stopwatch keeps running.
      get { return Constants.ROUND_LENGTH - this.Timer.ElapsedMilliseconds; }
    }

    private void PlayerWon(Player player)
    {
      // noWinner and wonPlayer decide the outcome once, and later calls return here.
      if (this.noWinner)
      {
        return;
      }

      if (this.wonPlayer != null)
      {
        return;
      }

      this.wonPlayer = player;

      if (this.wonPlayer == null)
      {
        this.noWinner = true;
        Sprite tieSprite =  new Sprite(Game.LoadTexture("no_winner.png"));
        // Centring the origin on the texture makes the sprite appear centred on (960, 540).
        tieSprite.Origin = new Vector2f((float)tieSprite.Texture.Size.X/2, (float)tieSprite.Texture.Size.Y / 2);
        tieSprite.Position = new Vector2f(960f, 540f);
        AddEntity(new DrawableEntity(tieSprite, PlayState.Layers.TopmostText));
        RestartDelayed(Constants.RESTART_DELAY_AFTER_NO_WINNER);
      }
      else
      {
        wonPlayer.PromotedByGod();
        // The winner is promoted, allowed to sacrifice themselves and shown the prompt image; only
        // the tie branch above schedules a restart.
        wonPlayer.CanSacrificeSelf = true;

        SoundManager.Instance.PlaySound(SoundEvent.Winner);

        Sprite sacrificeSprite = new Sprite(Game.LoadTexture("sacrifice_yourself.png"));
        sacrificeSprite.Origin = new Vector2f((float)sacrificeSprite.Texture.Size.X / 2, (float)sacrificeSprite.Texture.Size.Y / 2);
        sacrificeSprite.Position = new Vector2f(960f, 540f);
        AddEntity(new DrawableEntity(sacrificeSprite, PlayState.Layers.TopmostText));
      }
    }

    public override void Draw()
    {
      this.Window.Clear(new Color(0, 0, 0));

      this.EntityList.Draw(this.Window);

      // TweakingManager is null after TearDown, and Draw then skips it.
      if (this.TweakingManager != null)
      {
        this.TweakingManager.Draw(this.Window);
      }
    }

    public Vector2f GetSpawnPosition(Player player)
    {
      // Adding half the collision width to the border keeps x that far from each side; y is fixed.
      float margin = Constants.RESPAWN_BORDER + player.CollisionRect.Width / 2;
      float x = this.Game.Random(margin, Constants.TARGET_WIDTH - margin);
      float y = Constants.RESPAWN_HEIGHT;

      return new Vector2f(x, y);
    }
  }
}
