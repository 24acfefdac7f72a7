/*
 * Loads a sprite-sheet animation from an XML texture atlas and plays it through an SFML Sprite.
 * The constructor reads the atlas line by line, takes the image path from the TextureAtlas line,
 * parses each later line with FrameInfo.FromXMLLine, groups frames by name and wraps each sorted
 * group in an Animation. ActiveAnimation picks one entry of animations; the playback methods
 * forward to that entry and copy its frame rectangle and offset into Sprite, while Draw places
 * Sprite at Position plus that offset.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;
using System.Text.RegularExpressions;

namespace YourBeatingHeart.Main.Graphics
{
    public class AnimatedSprite : Drawable
    {
        public Sprite Sprite { get; private set; }

        public string ActiveAnimation { get; private set; }
        public Vector2f Scale
        {
            get { return Sprite.Scale; }
            set { Sprite.Scale = value;  }
        }
        public Color Color
        {
            get { return Sprite.Color; }
            set { Sprite.Color = value; }
        }

        /// <summary>
        /// Keyed by frame name minus its last four characters; keys are never empty because an
        /// empty group name becomes "idle", so an ActiveAnimation of "" matches no entry.
        /// </summary>
        public Dictionary<string, Animation> animations;
        public Vector2f Origin;
        /// <summary>
        /// Base location; Play, Update and Draw add the active animation's CurrentOffset to it
        /// instead of moving Sprite directly.
        /// </summary>
        public Vector2f Position;


        public bool IsPlaying {
            get
            {
                return animations.ContainsKey(ActiveAnimation) && animations[ActiveAnimation].IsAnimating;
            }
        }

        public AnimatedSprite(string _xmlFile, Game _game) : this(_xmlFile, _game, Constants.ANIMATION_FPS)
        {
        }

        public AnimatedSprite(string _xmlFile, Game _game, int fps)
        {
            
            // The XML is read from under Constants.FOLDER_IMAGES, and every line before the one
            // starting with "<TextureAtlas" is skipped.
            string[] xmlLines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Constants.FOLDER_IMAGES, _xmlFile));
            int lineIndex = 0;
            while(!xmlLines[lineIndex].StartsWith("<TextureAtlas")) {
                lineIndex++;
            }
            Regex regex = new Regex("(?<=imagePath=\")(.*)(?=\" width)");
            string value = regex.Match(xmlLines[lineIndex]).ToString();
            // The image path is joined to the directory part of _xmlFile alone, without the
            // FOLDER_IMAGES prefix; "anims/hero.xml" with imagePath "hero.png" gives
            // "anims/hero.png".
            value = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_xmlFile), value);


            Sprite = new Sprite(_game.LoadTexture(value));
            Dictionary<string, List<FrameInfo>> frames = new Dictionary<string, List<FrameInfo>>();
            lineIndex++;

            // Every line until one exactly equal to "</TextureAtlas>" is parsed as a frame.
            while(xmlLines[lineIndex] != "</TextureAtlas>")
            {
                var frame = FrameInfo.FromXMLLine(xmlLines[lineIndex]);
                // Frames whose names differ only in the last four characters share one animation:
                // "walk0001" and "walk0002" both go under "walk", while a four-character name such
                // as "0001" falls under "idle".
                string n = frame.Name.Substring(0, frame.Name.Length - 4);
                if (string.IsNullOrEmpty(n))
                    n = "idle";
                if (!frames.ContainsKey(n))
                    frames[n] = new List<FrameInfo>();
                frames[n].Add(FrameInfo.FromXMLLine(xmlLines[lineIndex]));
                ++lineIndex;
            }

            animations = new Dictionary<string, Animation>();
            foreach(var kv in frames)
            {
                // Sorting by name puts "walk0002" after "walk0001", so playback order follows the
                // names rather than the order of lines in the file.
                kv.Value.Sort(new FrameInfo.NameComparer());
                animations[kv.Key] = new Animation(kv.Value, fps);
            }
            // No animation is active until Play is called.
            ActiveAnimation = "";
        }

        public void Pause()
        {
            if (animations.ContainsKey(ActiveAnimation))
                animations[ActiveAnimation].Pause();
        }

        public void SetFrame(int _index)
        {
            if (animations.ContainsKey(ActiveAnimation))
                animations[ActiveAnimation].SetFrame(_index);
        }

        public int GetFrame()
        {
            if (animations.ContainsKey(ActiveAnimation))
                return animations[ActiveAnimation].GetFrame();
            return 0;
        }

        public void Play(string _animName)
        {

            // Returning here on the current name means calling Play every frame does not restart
            // the animation.
            if (_animName == ActiveAnimation)
                return;

            if (animations.ContainsKey(ActiveAnimation))
                animations[ActiveAnimation].Reset();

            if (animations.ContainsKey(_animName))
            {
                ActiveAnimation = _animName;
                // Sprite takes the new animation's frame and offset at once, so the next draw does
                // not show the previous animation's rectangle.
                Sprite.Position = Position + animations[ActiveAnimation].CurrentOffset;
                Sprite.TextureRect = animations[ActiveAnimation].CurrentFrameRect;
                animations[ActiveAnimation].Play();
            }
        }

        public void Resume()
        {
            if (animations.ContainsKey(ActiveAnimation))
                animations[ActiveAnimation].Play();
        }

        public void Stop()
        {
            if (animations.ContainsKey(ActiveAnimation))
            {
                animations[ActiveAnimation].Reset();
                Sprite.TextureRect = animations[ActiveAnimation].CurrentFrameRect;
            }
            // Clearing the name turns every ContainsKey-guarded member into a no-op until the next
            // Play.
            ActiveAnimation = "";
        }
        
        
        public void Update(float _elapsedTime)
        {
            if (animations.ContainsKey(ActiveAnimation))
            {
                animations[ActiveAnimation].Update(_elapsedTime);
                Sprite.TextureRect = animations[ActiveAnimation].CurrentFrameRect;
                Sprite.Position = Position + animations[ActiveAnimation].CurrentOffset;
                Sprite.Origin = Origin;
            }
        }
        public struct FrameInfo
        {
            public string Name;
            public IntRect FrameRect;
            public Vector2f Offset;


            private static readonly Regex nameMatch = new Regex("(?<=n=\")(.*)(?=\" x)");
            private static readonly Regex xMatch = new Regex("(?<=x=\")(.*)(?=\" y)");
            private static readonly Regex yMatch = new Regex("(?<=y=\")(.*)(?=\" w)");
            private static readonly Regex widthMatch = new Regex("(?<=w=\")(.*)(?=\" h)");
            private static readonly Regex heightMatch = new Regex("(?<=h=\")(.*)(?=\" oX)");
            private static readonly Regex heightUntrimmedMatch = new Regex("(?<=h=\")(.*)(?=\"/>)");
            private static readonly Regex xOffsetMatch = new Regex("(?<=oX=\")(.*)(?=\" oY)");
            private static readonly Regex yOffsetMatch = new Regex("(?<=oY=\")(.*)(?=\" oW)");

            /// <summary>
            /// Each attribute is found by lookarounds on its neighbours, so the line must list n,
            /// x, y, w, h, then optionally oX, oY, oW in that order; x, y and w must parse or
            /// int.Parse throws.
            /// </summary>
            public static FrameInfo FromXMLLine(string _line)
            {


                FrameInfo fi = new FrameInfo();
                fi.Name = nameMatch.Match(_line).ToString();

                int x, y, width, height;
                int ox = 0, oy = 0;
                x = int.Parse(xMatch.Match(_line).ToString());
                y = int.Parse(yMatch.Match(_line).ToString());
                width = int.Parse(widthMatch.Match(_line).ToString());
                // When h is not followed by oX the match is empty and TryParse fails, so height is
                // read up to "/>" instead and both offsets stay 0.
                if (int.TryParse(heightMatch.Match(_line).ToString(), out height))
                {
                    int.TryParse(xOffsetMatch.Match(_line).ToString(), out ox);
                    int.TryParse(yOffsetMatch.Match(_line).ToString(), out oy);
                }
                else
                {
                    height = int.Parse(heightUntrimmedMatch.Match(_line).ToString());
                }


                fi.FrameRect = new IntRect(x, y, width, height);
                fi.Offset = new Vector2f(ox, oy);
         
                return fi;
            }

            public class NameComparer : Comparer<FrameInfo>
            {
                public override int Compare(FrameInfo x, FrameInfo y)
                {
                    return x.Name.CompareTo(y.Name);
                }
            }
        }

        public void Draw(RenderTarget target, RenderStates states)
        {
            // Position is recomputed on every draw, so a changed Position shows even without an
            // Update call.
            Sprite.Position = Position;
            if (animations.ContainsKey(ActiveAnimation))
                Sprite.Position += animations[ActiveAnimation].CurrentOffset;
            Sprite.Draw(target, states);
        }
    }
}
