// Replacement for SFML.Net (namespace SFML.Graphics), which no registry serves, over Debian's CSFML 2.5.
// Only what Blood Trial calls. Sprites, texts and views are plain C# objects that are handed to
// CSFML when they are drawn or set, so no native object is left behind per sprite.
using System;
using System.Runtime.InteropServices;
using SFML.Window;

namespace SFML.Graphics
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Red = new Color(255, 0, 0);
        public static readonly Color Green = new Color(0, 255, 0);
        public static readonly Color Blue = new Color(0, 0, 255);
        public static readonly Color Yellow = new Color(255, 255, 0);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FloatRect
    {
        public float Left;
        public float Top;
        public float Width;
        public float Height;

        public FloatRect(float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public bool Contains(float x, float y)
        {
            // A rectangle with negative Width or Height contains no point here, unlike SFML.Net,
            // which first orders each edge pair with Min and Max.
            return x >= Left && x < Left + Width && y >= Top && y < Top + Height;
        }

        public bool Intersects(FloatRect other)
        {
            // Negative sizes are not normalized here either, so a rectangle with negative Width or
            // Height never intersects, unlike SFML.Net. SFML.Net also has an overload that returns
            // the overlap; this stub has none.
            return Math.Max(Left, other.Left) < Math.Min(Left + Width, other.Left + other.Width)
                && Math.Max(Top, other.Top) < Math.Min(Top + Height, other.Top + other.Height);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public IntRect(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }

    /// <summary>Render states; Blood Trial only hands the default ones on.</summary>
    public struct RenderStates
    {
        /// <summary>
        /// This struct has no fields, and Sprite and Text ignore the states they get. SFML.Net
        /// applies the blend mode, transform, texture and shader carried in the states.
        /// </summary>
        public static readonly RenderStates Default = new RenderStates();
    }

    public interface Drawable
    {
        void Draw(RenderTarget target, RenderStates states);
    }

    public interface RenderTarget
    {
        void Draw(Drawable drawable);
        void Draw(Drawable drawable, RenderStates states);
    }

    public class Texture
    {
        [DllImport(Native.Graphics)] private static extern IntPtr sfTexture_createFromFile(string filename, IntPtr area);
        [DllImport(Native.Graphics)] private static extern Vector2u sfTexture_getSize(IntPtr texture);

        internal IntPtr CPointer { get; private set; }

        public Texture(string filename)
        {
            CPointer = sfTexture_createFromFile(filename, IntPtr.Zero);
            // Load failure throws a plain Exception here, where SFML.Net throws
            // LoadingFailedException. The native texture is also never destroyed, while SFML.Net
            // frees it on Dispose.
            if (CPointer == IntPtr.Zero)
                throw new Exception("Failed to load texture from file " + filename);
        }

        public Vector2u Size
        {
            get { return sfTexture_getSize(CPointer); }
        }
    }

    public class Font
    {
        [DllImport(Native.Graphics)] private static extern IntPtr sfFont_createFromFile(string filename);

        internal IntPtr CPointer { get; private set; }

        public Font(string filename)
        {
            CPointer = sfFont_createFromFile(filename);
            // As with Texture, this throws a plain Exception rather than LoadingFailedException,
            // and the native font is never released.
            if (CPointer == IntPtr.Zero)
                throw new Exception("Failed to load font from file " + filename);
        }
    }

    public class Sprite : Drawable
    {
        [DllImport(Native.Graphics)] private static extern IntPtr sfSprite_create();
        [DllImport(Native.Graphics)] private static extern void sfSprite_setTexture(IntPtr sprite, IntPtr texture, bool resetRect);
        [DllImport(Native.Graphics)] private static extern void sfSprite_setTextureRect(IntPtr sprite, IntRect rectangle);
        [DllImport(Native.Graphics)] private static extern void sfSprite_setPosition(IntPtr sprite, Vector2f position);
        [DllImport(Native.Graphics)] private static extern void sfSprite_setOrigin(IntPtr sprite, Vector2f origin);
        [DllImport(Native.Graphics)] private static extern void sfSprite_setScale(IntPtr sprite, Vector2f scale);
        [DllImport(Native.Graphics)] private static extern void sfSprite_setColor(IntPtr sprite, Color color);

        /// <summary>
        /// One native sprite is shared by every Sprite and refilled on each Draw, where SFML.Net
        /// gives each Sprite its own. A change to a property takes effect only at the next Draw.
        /// </summary>
        private static IntPtr native;

        public Texture Texture { get; set; }
        public IntRect TextureRect { get; set; }
        public Vector2f Position { get; set; }
        public Vector2f Origin { get; set; }
        public Vector2f Scale { get; set; }
        public Color Color { get; set; }

        public Sprite(Texture texture)
        {
            Texture = texture;
            Vector2u size = texture.Size;
            TextureRect = new IntRect(0, 0, (int)size.X, (int)size.Y);
            Scale = new Vector2f(1, 1);
            Color = Color.White;
        }

        /// <summary>
        /// The target is cast to RenderWindow, so any other RenderTarget throws
        /// InvalidCastException here, unlike SFML.Net, which also draws into a RenderTexture.
        /// </summary>
        public void Draw(RenderTarget target, RenderStates states)
        {
            if (native == IntPtr.Zero)
                native = sfSprite_create();
            sfSprite_setTexture(native, Texture.CPointer, false);
            sfSprite_setTextureRect(native, TextureRect);
            sfSprite_setPosition(native, Position);
            sfSprite_setOrigin(native, Origin);
            sfSprite_setScale(native, Scale);
            sfSprite_setColor(native, Color);
            ((RenderWindow)target).DrawSprite(native);
        }
    }

    public class Text : Drawable
    {
        [DllImport(Native.Graphics)] private static extern IntPtr sfText_create();
        [DllImport(Native.Graphics)] private static extern void sfText_setString(IntPtr text, string value);
        [DllImport(Native.Graphics)] private static extern void sfText_setFont(IntPtr text, IntPtr font);
        [DllImport(Native.Graphics)] private static extern void sfText_setPosition(IntPtr text, Vector2f position);
        [DllImport(Native.Graphics)] private static extern void sfText_setOrigin(IntPtr text, Vector2f origin);
        [DllImport(Native.Graphics)] private static extern FloatRect sfText_getLocalBounds(IntPtr text);

        /// <summary>
        /// As with Sprite, one native text is shared by all Text objects. GetLocalBounds refills it
        /// through Prepare before measuring, so the bounds belong to this instance.
        /// </summary>
        private static IntPtr native;

        public string DisplayedString { get; set; }
        public Font Font { get; set; }
        public Vector2f Position { get; set; }
        public Vector2f Origin { get; set; }

        public Text(string displayedString, Font font)
        {
            DisplayedString = displayedString;
            Font = font;
        }

        private IntPtr Prepare()
        {
            if (native == IntPtr.Zero)
                native = sfText_create();
            sfText_setFont(native, Font.CPointer);
            sfText_setString(native, DisplayedString);
            sfText_setPosition(native, Position);
            sfText_setOrigin(native, Origin);
            return native;
        }

        public FloatRect GetLocalBounds()
        {
            return sfText_getLocalBounds(Prepare());
        }

        public void Draw(RenderTarget target, RenderStates states)
        {
            ((RenderWindow)target).DrawText(Prepare());
        }
    }

    public class View
    {
        public Vector2f Center { get; set; }
        public Vector2f Size { get; set; }

        public View(FloatRect rectangle)
        {
            Center = new Vector2f(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);
            Size = new Vector2f(rectangle.Width, rectangle.Height);
        }
    }

    public class RenderWindow : RenderTarget
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Event
        {
            public int Type;
            public int CodeOrJoystickId;
            public int AxisOrButton;
            public float Position;
            public int Unused1;
            public int Unused2;
        }

        private const int EvtClosed = 0, EvtKeyPressed = 5, EvtKeyReleased = 6, EvtMouseButtonPressed = 9,
            EvtJoystickButtonPressed = 14, EvtJoystickButtonReleased = 15, EvtJoystickMoved = 16,
            EvtJoystickConnected = 17, EvtJoystickDisconnected = 18;

        [DllImport(Native.Graphics)] private static extern IntPtr sfRenderWindow_create(VideoMode mode, string title, Styles style, ref ContextSettings settings);
        [DllImport(Native.Graphics)] private static extern bool sfRenderWindow_isOpen(IntPtr window);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_close(IntPtr window);
        [DllImport(Native.Graphics)] private static extern bool sfRenderWindow_pollEvent(IntPtr window, out Event evt);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_clear(IntPtr window, Color color);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_display(IntPtr window);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_drawSprite(IntPtr window, IntPtr sprite, IntPtr states);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_drawText(IntPtr window, IntPtr text, IntPtr states);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_setView(IntPtr window, IntPtr view);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_setVerticalSyncEnabled(IntPtr window, bool enabled);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_setKeyRepeatEnabled(IntPtr window, bool enabled);
        [DllImport(Native.Graphics)] private static extern void sfRenderWindow_setMouseCursorVisible(IntPtr window, bool visible);
        [DllImport(Native.Graphics)] private static extern IntPtr sfView_create();
        [DllImport(Native.Graphics)] private static extern void sfView_setCenter(IntPtr view, Vector2f center);
        [DllImport(Native.Graphics)] private static extern void sfView_setSize(IntPtr view, Vector2f size);
        [DllImport(Native.Graphics)] private static extern void sfView_destroy(IntPtr view);

        private readonly IntPtr window;
        private View view;

        public event EventHandler Closed;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<KeyEventArgs> KeyReleased;
        public event EventHandler<MouseButtonEventArgs> MouseButtonPressed;
        public event EventHandler<JoystickButtonEventArgs> JoystickButtonPressed;
        public event EventHandler<JoystickButtonEventArgs> JoystickButtonReleased;
        public event EventHandler<JoystickMoveEventArgs> JoystickMoved;
        public event EventHandler<JoystickConnectEventArgs> JoystickConnected;
        public event EventHandler<JoystickConnectEventArgs> JoystickDisconnected;

        public RenderWindow(VideoMode mode, string title, Styles style, ContextSettings settings)
        {
            window = sfRenderWindow_create(mode, title, style, ref settings);
            if (window == IntPtr.Zero)
                throw new Exception("Failed to create the window");
            view = new View(new FloatRect(0, 0, mode.Width, mode.Height));
        }

        public bool IsOpen() { return sfRenderWindow_isOpen(window); }
        public void Close() { sfRenderWindow_close(window); }
        public void Clear() { Clear(Color.Black); }
        public void Clear(Color color) { sfRenderWindow_clear(window, color); }
        public void Display() { sfRenderWindow_display(window); }
        public void SetVerticalSyncEnabled(bool enabled) { sfRenderWindow_setVerticalSyncEnabled(window, enabled); }
        public void SetKeyRepeatEnabled(bool enabled) { sfRenderWindow_setKeyRepeatEnabled(window, enabled); }
        public void SetMouseCursorVisible(bool visible) { sfRenderWindow_setMouseCursorVisible(window, visible); }

        public void Draw(Drawable drawable) { drawable.Draw(this, RenderStates.Default); }
        public void Draw(Drawable drawable, RenderStates states) { drawable.Draw(this, states); }
        internal void DrawSprite(IntPtr sprite) { sfRenderWindow_drawSprite(window, sprite, IntPtr.Zero); }
        internal void DrawText(IntPtr text) { sfRenderWindow_drawText(window, text, IntPtr.Zero); }

        public View GetView() { return view; }

        public void SetView(View newView)
        {
            view = newView;
            IntPtr native = sfView_create();
            sfView_setCenter(native, newView.Center);
            sfView_setSize(native, newView.Size);
            sfRenderWindow_setView(window, native);
            sfView_destroy(native);
        }

        /// <summary>Polls every pending window event and raises the matching C# event.</summary>
        public void DispatchEvents()
        {
            Event e;
            while (sfRenderWindow_pollEvent(window, out e))
            {
                uint id = (uint)e.CodeOrJoystickId;
                // Only the nine event types listed above are raised. Resize, focus, text entry,
                // mouse movement and the rest are read and dropped, while SFML.Net raises a C#
                // event for each of them.
                switch (e.Type)
                {
                    case EvtClosed:
                        Closed?.Invoke(this, EventArgs.Empty);
                        break;
                    case EvtKeyPressed:
                        KeyPressed?.Invoke(this, new KeyEventArgs { Code = (Keyboard.Key)e.CodeOrJoystickId });
                        break;
                    case EvtKeyReleased:
                        KeyReleased?.Invoke(this, new KeyEventArgs { Code = (Keyboard.Key)e.CodeOrJoystickId });
                        break;
                    case EvtMouseButtonPressed:
                        // The arguments carry no button or coordinates, unlike SFML.Net, which
                        // fills Button, X and Y.
                        MouseButtonPressed?.Invoke(this, new MouseButtonEventArgs());
                        break;
                    case EvtJoystickButtonPressed:
                        JoystickButtonPressed?.Invoke(this, new JoystickButtonEventArgs { JoystickId = id, Button = (uint)e.AxisOrButton });
                        break;
                    case EvtJoystickButtonReleased:
                        JoystickButtonReleased?.Invoke(this, new JoystickButtonEventArgs { JoystickId = id, Button = (uint)e.AxisOrButton });
                        break;
                    case EvtJoystickMoved:
                        JoystickMoved?.Invoke(this, new JoystickMoveEventArgs { JoystickId = id, Axis = (Joystick.Axis)e.AxisOrButton, Position = e.Position });
                        break;
                    case EvtJoystickConnected:
                        JoystickConnected?.Invoke(this, new JoystickConnectEventArgs { JoystickId = id });
                        break;
                    case EvtJoystickDisconnected:
                        JoystickDisconnected?.Invoke(this, new JoystickConnectEventArgs { JoystickId = id });
                        break;
                }
            }
        }
    }
}
