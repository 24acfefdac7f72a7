/*
 * This is an in-game tweak and watch overlay. The constructor subscribes OnKeyDown to the window's
 * key presses, so mapped keys adjust gravity, walk speed and jump impulse in Constants while the
 * game runs. Draw lists each watched name with its current value. F1 toggles the overlay. Drawing
 * also requires Constants.DEBUG, but key tweaks check only the toggle. Destroy must be called to
 * detach the key handler from the window.
 */
using SFML.Graphics;
using SFML.Window;

using System.Collections.Generic;

using YourBeatingHeart.Main.States;

namespace YourBeatingHeart.Main.Managers
{
    public class LiveTweakingManager
    {

        private delegate void AttributeChanger();

        public delegate object VariableGetter();

        private Dictionary<Keyboard.Key, AttributeChanger> AttributeMapping;

        private Dictionary<string, VariableGetter> VariableWatches;

        private const Keyboard.Key ENABLE_KEY = Keyboard.Key.F1;
        private bool isEnabled = true;

        private GameState state;

        private Text txt;

        public LiveTweakingManager(GameState _state)
        {
            state = _state;
            state.Window.KeyPressed += OnKeyDown;

            txt = new Text("", Constants.DEFAULT_FONT);
            // Each pair of keys nudges one constant up or down. Num4 and R change gravity by 10,
            // Num5 and T change walk speed by 5, and Num6 and Z change jump impulse by 5.
            AttributeMapping = new Dictionary<Keyboard.Key, AttributeChanger>()
            {
                { Keyboard.Key.Num4, () => Constants.GRAVITY += 10 },
                { Keyboard.Key.R, () => Constants.GRAVITY -= 10 },
                { Keyboard.Key.Num5, () => Constants.PLAYER_WALK_SPEED += 5 },
                { Keyboard.Key.T, () => Constants.PLAYER_WALK_SPEED -= 5 },
                { Keyboard.Key.Num6, () => Constants.PLAYER_JUMP_IMPULSE += 5 },
                { Keyboard.Key.Z, () => Constants.PLAYER_JUMP_IMPULSE -= 5 },
            };

            VariableWatches = new Dictionary<string, VariableGetter>()
            {
                { "Gravity", () => Constants.GRAVITY },
                { "Walk Speed", () => Constants.PLAYER_WALK_SPEED },
                { "Jump Impulse", () => Constants.PLAYER_JUMP_IMPULSE },
            };
        }

        public void AddWatch(string _name, VariableGetter _getter)
        {
            // Indexer assignment replaces an existing watch of the same name instead of throwing.
            VariableWatches[_name] = _getter;
        }

        public void RemoveWatch(string _name)
        {
            VariableWatches.Remove(_name);
        }

        public void Draw(RenderTarget _renderTarget)
        {
            if (!Constants.DEBUG)
                return;
            if (!isEnabled)
                return;
            // The text starts at y 20 and moves down 30 before each draw, so the first watch
            // appears at y 50 and the second at y 80.
            txt.Position = new Vector2f(20, 20);
            foreach (var kv in VariableWatches)
            {
                // The getter runs on every draw, so the displayed value is always current.
                txt.DisplayedString = kv.Key + ": " + kv.Value().ToString();
                txt.Position += new Vector2f(0, 30);
                _renderTarget.Draw(txt);
            }
        }

        public void Destroy()
        {
            // Unsubscribing stops the window from calling into this instance after it is
            // discarded.
            state.Window.KeyPressed -= OnKeyDown;
            state = null;
        }

        public void OnKeyDown(object _sender, KeyEventArgs _args)
        {
            // The toggle is checked before the enabled test, so F1 still works while disabled. F1
            // has no entry in the mapping, so it changes nothing else.
            if (_args.Code == ENABLE_KEY)
                isEnabled = !isEnabled;
            if (!isEnabled)
                return;

            if (!AttributeMapping.ContainsKey(_args.Code))
                return;

            AttributeMapping[_args.Code]();
        }
    }
}
