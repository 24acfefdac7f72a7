/*
 * Shows the tutorial screen and lets players choose a player count of 2 to 4 before play starts.
 * SetUp adds the background image and subscribes to window input events, and TearDown unsubscribes
 * the same handlers. Each Update counts the connected XInput controllers, which sets the highest
 * count that can be chosen. Draw shows only the options within that limit. A number key starts a
 * PlayState once, and after that only the loading image is drawn over the background.
 */
namespace YourBeatingHeart.Main.States
{
    using Effects;
    using Entities;
    using Play;
    using SFML.Window;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SFML.Graphics;
    using SlimDX.XInput;

    public class SplashScreenState : GameState
    {
        protected EntityList<Entity> EntityList { get; set; }
        public Font Font { get; private set; }
        /// <summary>
        /// Recounted from zero on every Update.
        /// </summary>
        int amountOfJoystickPlayers;

        Sprite chooseAmount;
        Sprite players2;
        Sprite players3;
        Sprite players4;
        Sprite loadingSprite;
        bool loading;
        /// <summary>
        /// Two players are always allowed, plus one per connected controller, capped at 4. For
        /// example, 0 controllers give 2, 1 gives 3, and 3 give 4.
        /// </summary>
        private int maxAmountOfPlayers
        {
            get { return Math.Min(4, amountOfJoystickPlayers + 2); }
        }

        public SplashScreenState(Game game) : base(game)
        {
            Font = Game.LoadFont("cambria.ttf");
            EntityList = new EntityList<Entity>();
            amountOfJoystickPlayers = 0;

            chooseAmount = new Sprite(Game.LoadTexture("set_number_of_players.png"));
            players2 = new Sprite(Game.LoadTexture("2_players.png"));
            players3 = new Sprite(Game.LoadTexture("3_players.png"));
            players4 = new Sprite(Game.LoadTexture("4_players.png"));
            loadingSprite = new Sprite(Game.LoadTexture("loading.png"));
            // The origin sits at the bottom centre, so the position set later puts the image
            // centred on x = 960 and resting on the bottom edge.
            loadingSprite.Origin = new Vector2f(loadingSprite.Texture.Size.X/2, loadingSprite.Texture.Size.Y);

            int spaceBetweenText = 15;
            // The prompt and the options form one row whose top sits a texture height plus 20 px
            // above the bottom.
            chooseAmount.Position = new Vector2f(500, Constants.TARGET_HEIGHT - chooseAmount.Texture.Size.Y - 20);
            // Each option is placed right of the one before it with a 15 px gap, plus 5 more after
            // the prompt. Slots use texture widths, so an option keeps its place whether or not it
            // is drawn.
            players2.Position = chooseAmount.Position + new Vector2f(chooseAmount.Texture.Size.X + spaceBetweenText + 5, 0);
            players3.Position = players2.Position + new Vector2f(players2.Texture.Size.X + spaceBetweenText, 0);
            players4.Position = players3.Position + new Vector2f(players3.Texture.Size.X + spaceBetweenText, 0);
            loadingSprite.Position = new Vector2f(960, Constants.TARGET_HEIGHT);
            loading = false;
        }

        public void AddEntity(Entity entity)
        {
            EntityList.Add(entity);
            entity.Added();
        }

        public void RemoveEntity(Entity entity)
        {
            EntityList.Remove(entity);
            entity.Removed();
        }

        public override void SetUp()
        {
            Texture splashTex = Game.LoadTexture("game_tutorial.jpg");
            AddEntity(new Entities.DrawableEntity(new Sprite(splashTex), 0));
            // These three subscriptions must be removed in TearDown, or the handlers keep firing
            // after the state is left.
            Window.JoystickButtonPressed += WindowOnJoystickButtonPressed;
            Window.KeyPressed += WindowOnKeyPressed;
            Window.MouseButtonPressed += WindowOnMouseButtonPressed;
        }

        public override void TearDown()
        {
            Window.JoystickButtonPressed -= WindowOnJoystickButtonPressed;
            Window.KeyPressed -= WindowOnKeyPressed;
            Window.MouseButtonPressed -= WindowOnMouseButtonPressed;
        }

        public override void Update(float elapsedTime)
        {
            EntityList.Update(elapsedTime);

            amountOfJoystickPlayers = 0;
            // The loop stops at the first index whose controller is not connected, so a connected
            // controller after a gap is not counted.
            for (uint i = 0; i < 4; i++)
            {
                UserIndex index = ControllerVibration.IdToUserIndex(i);
                Controller c = new Controller(index);
                if (!c.IsConnected)
                {
                    break;
                }
                amountOfJoystickPlayers++;
            }

        }

        public override void Draw()
        {
            Window.Clear(new SFML.Graphics.Color(210, 210, 210));
            EntityList.Draw(Window);

            // Once a game has started, the choices are hidden and only the loading image is drawn.
            if (loading)
            {
                Window.Draw(loadingSprite);
                return;
            }

            Window.Draw(chooseAmount);
            Window.Draw(players2);
            if(maxAmountOfPlayers >= 3)
            {
                Window.Draw(players3);
            }
            if (maxAmountOfPlayers >= 4)
            {
                Window.Draw(players4);
            }
        }

        private void WindowOnKeyPressed(object sender, KeyEventArgs args)
        {
            //KeyCodes we want
            if (args.Code == Keyboard.Key.Escape)
            {
                Window.Close();
                return;
            }

            int players = 0;
            switch (args.Code)
            {
                case Keyboard.Key.Numpad2:
                case Keyboard.Key.Num2:
                    players = 2;
                    break;
                case Keyboard.Key.Numpad3:
                case Keyboard.Key.Num3:
                    players = 3;
                    break;
                case Keyboard.Key.Numpad4:
                case Keyboard.Key.Num4:
                    players = 4;
                    break;
            }
            // Keys other than 2, 3 and 4 leave players at 0 and are ignored.
            if (players == 0)
            {
                return;
            }

            // A count above the current limit is ignored. With no controllers connected, only 2 is
            // accepted.
            if (players > maxAmountOfPlayers)
            {
                return;
            }

            StartGame(players);
        }

        private void WindowOnJoystickButtonPressed(object sender, JoystickButtonEventArgs args)
        {
        }

        private void WindowOnMouseButtonPressed(Object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
        }

        private void StartGame(int numberOfPlayers)
        {
            // Stops repeated key presses from creating more than one PlayState.
            if(loading)
            {
                return;
            }
            Game.SwitchToGameState(new PlayState(Game, numberOfPlayers));
            loading = true;
        }
    }
}
