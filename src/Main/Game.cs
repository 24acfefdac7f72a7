/*
 * Owns the SFML window and the main loop, and is the object that states and entities receive for
 * asset loading, random numbers and joystick status. The constructor picks the window size and
 * views, hooks window events, preloads sounds and installs the first state. Run then repeats a
 * fixed cycle until the window closes: swap in any pending state, dispatch events, update with the
 * measured frame time, clear, draw, display. SwitchToGameState only stores the request, and the
 * swap happens at the top of the next pass, where the old state is torn down before the new one is
 * set up. Textures and fonts are cached by relative path for the life of the Game.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using YourBeatingHeart.Main.States;
using YourBeatingHeart.Main.States.Play;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

using YourBeatingHeart.Main.Sound;

namespace YourBeatingHeart.Main
{
    public class Game
    {
        private GameState _currentGameState;
        private GameState nextGameState;

        private Dictionary<string, Texture> cacheTextures;
        private Dictionary<string, Font> cacheFonts;
        private View viewPixelPerfect;
        private View viewUpscaled;
        private View viewDownscaled;

        public Random random;

        public RenderWindow Window { get; protected set; }
        /// <summary>
        /// True only when the fullscreen setup built an upscaled view, which needs a desktop larger
        /// than 1920x1080 in both dimensions.
        /// </summary>
        public bool Upscalable
        {
            get { return this.viewUpscaled != null; }
        }

        private bool _upscaled;
        public bool Upscaled
        {
            get { return _upscaled && Upscalable; }
            // Without an upscaled view, the assigned value is ignored and the pixel-perfect view
            // is applied, or the downscaled one if no pixel-perfect view exists; a 1920x1080
            // desktop always gets the pixel-perfect view.
            set
            {
                if (!Upscalable)
                {
                    Window.SetView(viewPixelPerfect ?? viewDownscaled);
                    return;
                }

                _upscaled = value;
                Window.SetView(_upscaled ? viewUpscaled : viewPixelPerfect);
            }
        }

        public Game()
        {
            

            this.random = new Random();

            bool fullscreenDesired = true;
            bool upscaleDesired = true;
            bool downscaleDesired = false;
            if (Constants.DEBUG)
            {
                fullscreenDesired = Constants.DEBUG_FULLSCREEN;
            }

            ContextSettings settings = new ContextSettings();
            settings.AntialiasingLevel = 4;
            if (fullscreenDesired)
            {
                var windowFormat = Styles.Fullscreen;
                var videoMode = VideoMode.DesktopMode;
                uint windowWidth = videoMode.Width;
                uint windowHeight = videoMode.Height;

                if (Constants.DEBUG_FULLSCREEN_WINDOW)
                {
                    windowFormat = Styles.Default;
                }
                this.Window = new RenderWindow(new VideoMode(windowWidth, windowHeight), Constants.WINDOW_NAME, windowFormat, settings);

                float targetAspectRatio = (float)(Constants.TARGET_WIDTH) / Constants.TARGET_HEIGHT;
                float windowAspectRatio = (float)windowWidth / windowHeight;
                // A desktop at or below the target in either dimension gets no upscaling. It is
                // downscaled only when strictly smaller in width or height, so exactly 1920x1080
                // uses neither and keeps just the pixel-perfect view.
                if (windowWidth <= Constants.TARGET_WIDTH || windowHeight <= Constants.TARGET_HEIGHT)
                {
                    upscaleDesired = false;
                    downscaleDesired = windowWidth < Constants.TARGET_WIDTH || windowHeight < Constants.TARGET_HEIGHT;
                }
                if (upscaleDesired || downscaleDesired)
                {
                    float viewWidth = Constants.TARGET_WIDTH;
                    float viewHeight = Constants.TARGET_HEIGHT;
                    // The view grows along one axis to match the window's aspect ratio, so the
                    // whole 1920x1080 area stays visible: a 1280x1024 desktop (ratio 1.25) gets
                    // height 1920 / 1.25 = 1536 and a view at (0, -228, 1920, 1536).
                    if (windowAspectRatio > targetAspectRatio)
                    {
                        viewWidth = viewHeight * windowAspectRatio;
                    }
                    else
                    {
                        viewHeight = viewWidth / windowAspectRatio;
                    }
                    View view = new View(new FloatRect((int)((Constants.TARGET_WIDTH - viewWidth) / 2), (int)((Constants.TARGET_HEIGHT - viewHeight) / 2), viewWidth, viewHeight));
                    if (upscaleDesired)
                        this.viewUpscaled = view;
                    else
                        this.viewDownscaled = view;
                }
                if (!downscaleDesired)
                {
                    // Shows the target at one world unit per pixel, centred: a 2560x1440 desktop
                    // gets (-320, -180, 2560, 1440), with the extra space around the 1920x1080
                    // area.
                    this.viewPixelPerfect = new View(new FloatRect((int)(Constants.TARGET_WIDTH - windowWidth) / 2, ((int)(Constants.TARGET_HEIGHT - windowHeight) / 2), windowWidth, windowHeight));
                }

                this.Upscaled = true;
            }
            else
            {
                // Windowed mode opens at the target size with no custom view, so Upscalable stays
                // false.
                this.Window = new RenderWindow(new VideoMode(Constants.TARGET_WIDTH, Constants.TARGET_HEIGHT), Constants.WINDOW_NAME, Styles.Close, settings);
            }

            this.Window.Closed += OnClose;
            this.connectedJoystickIds = new List<uint>();
            this.Window.JoystickConnected += this.WindowOnJoystickConnected;
            this.Window.JoystickDisconnected += this.WindowOnJoystickDisconnected;

            this.Window.SetVerticalSyncEnabled(true); // does this even work lol
            this.Window.SetKeyRepeatEnabled(false); // wir wollen keine einzelnen KeyPressedEvents sondern dienen uns namens Polling im UpdateMethode
            this.Window.SetMouseCursorVisible(false);

            this.cacheTextures = new Dictionary<string, Texture>();
            this.cacheFonts = new Dictionary<string, Font>();

            SoundManager.Instance.PreloadSounds();

            // Assigning the property calls SetUp on the first state here in the constructor, after
            // sounds are preloaded and before Run starts.
            if (Constants.DEBUG)
            {
                this.CurrentGameState = new PlayState(this, 4);
            }
            else
            {       
                this.CurrentGameState = new TitleScreenState(this);
            }
        }

        /// <summary>
        /// Eigentliche Game Loop
        /// </summary>
        public void Run()
        {
            if (this.Window == null)
                return;
            // The Stopwatch is not running until its first Restart, so the first frame's elapsed
            // time is 0; each later value covers the whole previous pass, including drawing and
            // display.
            var timer = new Stopwatch();
            while (Window.IsOpen())
            {

                //check for next state
                if (nextGameState != null)
                {
                    // Swapping here, before events and Update, means a state that calls
                    // SwitchToGameState still finishes its current Update and Draw.
                    CurrentGameState = nextGameState;
                    nextGameState = null;
                }


                this.Window.DispatchEvents();

                float elapsedTime = (float)timer.Elapsed.TotalSeconds;
                timer.Restart();
                this.CurrentGameState.Update(elapsedTime);

                this.Window.Clear();

                this.CurrentGameState.Draw();
                this.Window.Display();
            }
        }

        public void SwitchToGameState(GameState gameState)
        {
            this.nextGameState = gameState;
        }

        private GameState CurrentGameState
        {
            get { return this._currentGameState; }
            set
            {
                // The old state's TearDown runs before the new state's SetUp; assigning null only
                // tears down.
                if (this._currentGameState != null)
                    this._currentGameState.TearDown();
                this._currentGameState = value;
                if (this._currentGameState != null)
                    this._currentGameState.SetUp();
            }
        }

        protected void OnClose(object sender, EventArgs e)
        {
            this.Window.Close();
        }

        #region Joystick
        /// <summary>
        /// Filled only from connect and disconnect events delivered by DispatchEvents; a repeated
        /// connect event adds the id twice, and a disconnect removes only one occurrence.
        /// </summary>
        private List<uint> connectedJoystickIds;
        private void WindowOnJoystickConnected(object sender, JoystickConnectEventArgs eventArgs)
        {
            connectedJoystickIds.Add(eventArgs.JoystickId);
        }
        private void WindowOnJoystickDisconnected(object sender, JoystickConnectEventArgs eventArgs)
        {
            connectedJoystickIds.Remove(eventArgs.JoystickId);
        }
        public bool IsJoystickConnected(uint id)
        {
            return connectedJoystickIds.Contains(id);
        }
        #endregion

        #region cached textures / images und fonts

        /// <summary>
        /// Keyed by the path relative to the images folder; if the Texture constructor throws,
        /// nothing is cached and the next call tries again.
        /// </summary>
        public Texture LoadTexture(string path)
        {
            if (this.cacheTextures.ContainsKey(path))
                return cacheTextures[path];
            var texture = new Texture(System.IO.Path.Combine(Constants.FOLDER_IMAGES, path));
            this.cacheTextures[path] = texture;
            return texture;
        }

        public Font LoadFont(string path)
        {
            if (this.cacheFonts.ContainsKey(path))
                return cacheFonts[path];
            var font = new Font(System.IO.Path.Combine(Constants.FOLDER_FONTS, path));
            this.cacheFonts[path] = font;
            return font;
        }
        #endregion

        #region random helper

        /// <summary>
        /// Scales NextDouble's [0, 1) onto the range, e.g. (2, 5) with 0.5 gives 3.5.
        /// </summary>
        public float Random(float minInclusive, float maxExclusive)
        {
            return minInclusive + (float)this.random.NextDouble() * (maxExclusive - minInclusive);
        }

        public int Random(int maxExclusive)
        {
            return this.random.Next(maxExclusive);
        }

        public int Random(int minInclusive, int maxExclusive)
        {
            return this.random.Next(minInclusive, maxExclusive);
        }
        #endregion
    }
}
