/*
 * Shows the title image over a light grey background and moves to the splash screen on any key,
 * joystick button or mouse button press. The font and entity list are created at construction,
 * while the title sprite and the three window input handlers are added in SetUp. TearDown detaches
 * the handlers so the window stops calling into this state once another state is active.
 */
using SFML.Graphics;
using SFML.Window;

using YourBeatingHeart.Main.Entities;

namespace YourBeatingHeart.Main.States
{
    public class TitleScreenState : GameState
    {

        protected EntityList<Entity> EntityList { get; set; }
        public Font Font { get; private set; }

        public TitleScreenState(Game game)
            : base(game)
        {
            Font = this.Game.LoadFont("cambria.ttf");

            EntityList = new EntityList<Entity>();
        }

        #region Add and Remove Entities

        public void AddEntity(Entity entity)
        {
            EntityList.Add(entity);
            // The entity is notified only after it is in the list, and RemoveEntity follows the
            // same order when removing.
            entity.Added();
        }

        public void RemoveEntity(Entity entity)
        {
            EntityList.Remove(entity);
            entity.Removed();
        }

        #endregion

        #region GameState Implementation

        public override void SetUp()
        {
            Texture texTitle = this.Game.LoadTexture("title_screen.jpg");

            AddEntity(new DrawableEntity(new Sprite(texTitle), 0));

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
            this.EntityList.Update(elapsedTime);
        }

        public override void Draw()
        {
            Window.Clear(new Color(210, 210, 210));
            this.EntityList.Draw(Window);
        }

        #endregion

        #region Handler Methods

        void WindowOnKeyPressed(object sender, KeyEventArgs args)
        {
            ToSplashScreen();
        }

        void WindowOnJoystickButtonPressed(object sender, JoystickButtonEventArgs args)
        {
            ToSplashScreen();
        }

        void WindowOnMouseButtonPressed(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            ToSplashScreen();
        }

        #endregion

        /// <summary>
        /// All three input handlers lead here, so each press replaces this state with a new splash
        /// screen state.
        /// </summary>
        private void ToSplashScreen()
        {
            this.Game.SwitchToGameState(new SplashScreenState(this.Game));
        }
    }
}
