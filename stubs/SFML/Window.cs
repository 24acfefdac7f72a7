// Replacement for SFML.Net (namespace SFML.Window), which no registry serves, over Debian's CSFML 2.5.
// Only what Blood Trial calls; key and axis values are CSFML's own (Keyboard.h, Joystick.h).
using System;
using System.Runtime.InteropServices;

namespace SFML.Window
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2f operator +(Vector2f a, Vector2f b) { return new Vector2f(a.X + b.X, a.Y + b.Y); }
        public static Vector2f operator -(Vector2f a, Vector2f b) { return new Vector2f(a.X - b.X, a.Y - b.Y); }
        public static Vector2f operator -(Vector2f a) { return new Vector2f(-a.X, -a.Y); }
        public static Vector2f operator *(Vector2f a, float f) { return new Vector2f(a.X * f, a.Y * f); }
        public static Vector2f operator /(Vector2f a, float f) { return new Vector2f(a.X / f, a.Y / f); }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2u
    {
        public uint X;
        public uint Y;
    }

    public static class Keyboard
    {
        public enum Key
        {
            A = 0, D = 3, O = 14, P = 15, Q = 16, R = 17, S = 18, T = 19, W = 22, Z = 25,
            Num2 = 28, Num3 = 29, Num4 = 30, Num5 = 31, Num6 = 32,
            Escape = 36, Tab = 60,
            Left = 71, Right = 72, Up = 73, Down = 74,
            Numpad2 = 77, Numpad3 = 78, Numpad4 = 79,
            F1 = 85, F2 = 86,
        }

        [DllImport(Native.Window)] private static extern bool sfKeyboard_isKeyPressed(Key key);

        public static bool IsKeyPressed(Key key)
        {
            return sfKeyboard_isKeyPressed(key);
        }
    }

    public static class Joystick
    {
        public enum Axis { X, Y, Z, R, U, V, PovX, PovY }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VideoMode
    {
        public uint Width;
        public uint Height;
        public uint BitsPerPixel;

        public VideoMode(uint width, uint height)
        {
            Width = width;
            Height = height;
            BitsPerPixel = 32;
        }

        [DllImport(Native.Window)] private static extern VideoMode sfVideoMode_getDesktopMode();
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);

        private static IntPtr display;

        public static VideoMode DesktopMode
        {
            get
            {
                // An X server resets when its last client leaves (Xvfb has no other), and SFML leaves
                // between this query and the window's creation: a connection kept open keeps it up.
                if (display == IntPtr.Zero)
                    display = XOpenDisplay(null);
                return sfVideoMode_getDesktopMode();
            }
        }
    }

    [Flags]
    public enum Styles : uint
    {
        Close = 1 << 2,
        Fullscreen = 1 << 3,
        Default = 1 << 0 | 1 << 1 | 1 << 2,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ContextSettings
    {
        public uint DepthBits;
        public uint StencilBits;
        public uint AntialiasingLevel;
        public uint MajorVersion;
        public uint MinorVersion;
        public uint AttributeFlags;
        public int SRgbCapable;
    }

    public class KeyEventArgs : EventArgs
    {
        /// <summary>
        /// Only the key code is carried. SFML.Net also sets Alt, Control, Shift and System from the
        /// event.
        /// </summary>
        public Keyboard.Key Code;
    }

    /// <summary>
    /// This class is empty, while SFML.Net's version exposes Button, X and Y, so a handler cannot
    /// tell which button was pressed or where.
    /// </summary>
    public class MouseButtonEventArgs : EventArgs
    {
    }

    public class JoystickButtonEventArgs : EventArgs
    {
        public uint JoystickId;
        public uint Button;
    }

    public class JoystickMoveEventArgs : EventArgs
    {
        public uint JoystickId;
        public Joystick.Axis Axis;
        public float Position;
    }

    public class JoystickConnectEventArgs : EventArgs
    {
        public uint JoystickId;
    }

    internal static class Native
    {
        public const string Window = "libcsfml-window.so.2.5";
        public const string Graphics = "libcsfml-graphics.so.2.5";
        public const string Audio = "libcsfml-audio.so.2.5";
    }
}
