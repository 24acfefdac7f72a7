// Stand-in for SlimDX.XInput, a Windows-only pad API that does not exist here: no XInput pad is
// ever connected, except the first N when the environment variable XINPUT_PADS says N (unset: 0),
// so that 3- and 4-player rounds can be started. Vibration goes nowhere.
using System;

namespace SlimDX.XInput
{
    public enum UserIndex { One, Two, Three, Four }

    public struct Vibration
    {
        public ushort LeftMotorSpeed;
        public ushort RightMotorSpeed;
    }

    public class Controller
    {
        private readonly UserIndex index;

        public Controller(UserIndex index)
        {
            this.index = index;
        }

        public bool IsConnected
        {
            get
            {
                int pads;
                int.TryParse(Environment.GetEnvironmentVariable("XINPUT_PADS"), out pads);
                return (int)index < pads;
            }
        }

        public void SetVibration(Vibration vibration)
        {
        }
    }
}
