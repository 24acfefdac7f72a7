/*
 * Drives the rumble motors of one XInput gamepad, either directly through SetVibration or by
 * playing named sequences of strength values. Animations are registered under a name with
 * AddAnimation and started with PlayAnimation. They advance only when Update is called each frame,
 * which picks the current value, scales it by CurrentMultiplier and sends it to both motors. The
 * playing animation is the only state the methods share, and clearing it goes through
 * StopAnimation, which also zeroes the motors.
 */
using SlimDX.XInput;
using System;
using System.Collections.Generic;

namespace YourBeatingHeart.Main.Effects
{
    public class ControllerVibration
    {
        private Controller controller;

        private Dictionary<string, Animation> animations;
        private string currentAnimationName;
        private Animation currentAnimation;

        /// <summary>
        /// Maps ids 0 to 3 onto XInput's four user slots; any other id throws, so constructing for
        /// id 4 fails.
        /// </summary>
        public static UserIndex IdToUserIndex(uint id)
        {
            switch (id)
            {
                case 0:
                    return UserIndex.One;
                case 1:
                    return UserIndex.Two;
                case 2:
                    return UserIndex.Three;
                case 3:
                    return UserIndex.Four;
                default:
                    throw new Exception("Unknown Gamepad Id: " + id);
            }
        }

        /// <summary>
        /// Scales every frame value in Update; the constructor does not assign it, so it starts at
        /// 0 and the output stays 0 until a caller sets it.
        /// </summary>
        public float CurrentMultiplier { get; set; }
        public float CurrentSpeed { get; set; }
        public float CurrentIndex { get; set; }

        public ControllerVibration(uint gamepadId)
        {
            controller = new Controller(IdToUserIndex(gamepadId));
            animations = new Dictionary<string, Animation>();

            StopAnimation();
        }

        public void AddAnimation(string name, Animation animation)
        {
            animations[name] = animation;
        }

        /// <summary>
        /// left and right are fractions of full strength, e.g. 0.5 gives a motor speed of 32767;
        /// any exception from the controller call is swallowed, so nothing escapes this method.
        /// </summary>
        public void SetVibration(float left, float right)
        {
            try
            {
                Vibration vibration = new Vibration();
                vibration.LeftMotorSpeed = (ushort)(ushort.MaxValue * left);
                vibration.RightMotorSpeed = (ushort)(ushort.MaxValue * right);
                controller.SetVibration(vibration);
            }
            catch { }
        }

        public void StopVibration()
        {
            SetVibration(0, 0);
            StopAnimation();
        }

        /// <summary>
        /// Returns early when idle; otherwise it clears the animation before calling StopVibration,
        /// which re-enters this method and returns at the first check, so the two calls do not
        /// loop.
        /// </summary>
        public void StopAnimation()
        {
            if (!IsPlayingAnimation)
                return;
            
            currentAnimationName = "";
            currentAnimation = null;
            CurrentIndex = 0;

            StopVibration();
        }

        /// <summary>
        /// A request for the animation already playing is ignored and does not restart it. While an
        /// important animation runs, every request is ignored, including the empty name that means
        /// stop, though StopAnimation and StopVibration still end it. An unregistered name throws
        /// from the dictionary lookup.
        /// </summary>
        public void PlayAnimation(string name, float speedMultiplier = 1)
        {
            if (name == currentAnimationName) // already playing animation
                return;
            if (IsPlayingAnimation && currentAnimation.Important) // dont break important animations
                return;
            if (name == "")  // "" means stop playing
            {
                StopAnimation();
                return;
            }
            
            currentAnimationName = name;
            currentAnimation = animations[currentAnimationName];
            this.CurrentSpeed = speedMultiplier;
            CurrentIndex = 0;
        }

        public void Update(float elapsedTime)
        {
            if (!IsPlayingAnimation)
                return;
            
            // The index advances CurrentSpeed * SpeedMultiplier frames per second: with speeds 1
            // and 10, 0.5 s moves it 5 frames; over 4 values a non-repeating animation then stops,
            // while a repeating one wraps 5 to 1 below.
            CurrentIndex += elapsedTime * CurrentSpeed * currentAnimation.SpeedMultiplier;
            if (!currentAnimation.Repeat && (int)CurrentIndex >= currentAnimation.Values.Length)
            {
                StopAnimation();
                return;
            }
            while ((int)CurrentIndex >= currentAnimation.Values.Length) // while because frames could be skipped/high speed
                CurrentIndex -= currentAnimation.Values.Length;

            float vibrationState = currentAnimation.Values[(int)CurrentIndex] * CurrentMultiplier;
            SetVibration(vibrationState, vibrationState);
        }

        public bool IsPlayingAnimation
        {
            get { return currentAnimation != null; }
        }

        public class Animation
        {
            public float[] Values;
            public bool Repeat;
            public float SpeedMultiplier;
            public bool Important;

            /// <param name="values">The values of the vibration strength per frame</param>
            /// <param name="repeat">Whether the animation should repeat when it reached it's end</param>
            /// <param name="important">Whether the animation has 'higher priority' than other animations</param>
            /// <param name="speedMultiplier">Multiplies the animations framerate by this</param>
            public Animation(float[] values, bool repeat, bool important, float speedMultiplier)
            {
                Values = values;
                Repeat = repeat;
                SpeedMultiplier = speedMultiplier;
                Important = important;
            }
        }
    }
}
