/*
 * Steps through a fixed list of sprite-sheet frame rectangles and draw offsets at a set frame
 * rate; callers call Update each frame and then read CurrentFrameRect and CurrentOffset.
 */
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace YourBeatingHeart.Main.Graphics
{
    public class Animation
    {
        int currentFrame;
        List<IntRect> frameRects;
        List<Vector2f> offsets;
        int frameCount;
        float frameTime;
        float frameTimer;
        bool isAnimating;

        public IntRect CurrentFrameRect
        {
            get
            {
                return frameRects[currentFrame];
            }
        }

        public Vector2f CurrentOffset
        {
            get
            {
                return offsets[currentFrame];
            }
        }

        /// <summary>
        /// Copies each FrameInfo into two parallel lists indexed by currentFrame; fps 15 gives a
        /// frame time of about 0.0667 s, and playback starts running.
        /// </summary>
        public Animation(List<AnimatedSprite.FrameInfo> _frames, int fps)
        {
            currentFrame = 0;
            frameCount = _frames.Count;
            frameTime = 1.0f / fps;
            frameRects = new List<IntRect>();
            offsets = new List<Vector2f>();
            foreach(var f in _frames)
            {
                frameRects.Add(f.FrameRect);
                offsets.Add(f.Offset);
            }
            isAnimating = true;
        }

        public void Pause()
        {
            isAnimating = false;
        }

        public void Play()
        {
            isAnimating = true;
        }

        /// <summary>
        /// Out-of-range indices are ignored; a valid one also restarts the frame timer.
        /// </summary>
        public void SetFrame(int _index)
        {
            if (_index >= 0 && _index < frameCount)
            {
                currentFrame = _index;
                frameTimer = 0;
            }
        }

        public int GetFrame()
        {
            return currentFrame;
        }

        public void Reset()
        {
            currentFrame = 0;
            frameTimer = 0;
        }

        public bool IsAnimating
        {
            get
            {
                return isAnimating;
            }
        }

        public void Update(float _elapsedTime)
        {
            if (isAnimating)
            {
                frameTimer += _elapsedTime;
                // At most one frame advances per call and leftover time is discarded, so a 0.2 s
                // update at 15 fps still moves only one frame; the modulo wraps the last frame
                // back to 0.
                if (frameTimer >= frameTime)
                {
                    frameTimer = 0;
                    currentFrame = (currentFrame + 1) % frameCount;
                }
            }
        }
    }
}
