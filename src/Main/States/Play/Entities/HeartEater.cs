/*
 * This is the pyramid top. It sits paused until Play starts its animation. Entering frame 2 plays
 * the crush sound and shakes the screen. When the animation wraps back to frame 0, Draw pauses it,
 * plays a burp and arms a 1.5 second timer, and when that timer expires Update plays one of two
 * announcer lines.
 */
using SFML.Graphics;
using SFML.Window;


using YourBeatingHeart.Main.Graphics;
using YourBeatingHeart.Main.Sound;

namespace YourBeatingHeart.Main.States.Play.Entities
{
    public class HeartEater : PlayStateEntity
    {
        AnimatedSprite sprite;

        float announcerTimer;

        public HeartEater(PlayState playState, Vector2f position)
            : base(playState, position)
        {
            sprite = new AnimatedSprite("PyramidTop.xml", playState.Game);
            sprite.Position = position;
            sprite.Play("PyramidTop");
            sprite.Pause();
            this.Layer = PlayState.Layers.HeartEater;
        }

        public void Play()
        {
            // Starting from frame 1 keeps Draw's frame-0 check from pausing the animation straight
            // away.
            sprite.SetFrame(1);
            sprite.Resume();
        }

        public override void Update(float elapsedTime)
        {
            int previousFrame = sprite.GetFrame();
            this.sprite.Update(elapsedTime);
            // Comparing with the previous frame fires the crush once on entering frame 2, not on
            // every update spent there.
            if(sprite.GetFrame() == 2 && previousFrame != 2)
            {
                SoundManager.Instance.PlaySound(SoundEvent.TowerCrush);
                playState.ScreenShake.Shake(1.3f, 0.2f);
            }
            if(this.announcerTimer > 0f)
            {
                this.announcerTimer -= elapsedTime;
                if(this.announcerTimer <= 0f)
                {
                    // Setting the timer to zero stops the countdown, so the announcer speaks once
                    // per burp.
                    this.announcerTimer = 0f;
                    int random = Game.Random(2);
                    if(random == 0)
                    {
                        SoundManager.Instance.PlaySound(SoundEvent.AnnouncerBlood1);
                    }
                    else if(random == 1)
                    {
                        SoundManager.Instance.PlaySound(SoundEvent.AnnouncerBlood2);
                    }
                }
            }
        }

        public override void Draw(RenderTarget renderTarget)
        {
            // This wrap check runs in Draw, so it only fires on frames that are actually drawn.
            if(this.sprite.GetFrame() == 0 && this.sprite.IsPlaying)
            {
                this.sprite.Pause();

                SoundManager.Instance.PlaySound(SoundEvent.TowerBurp);
                this.announcerTimer = 1.5f;
            }
            renderTarget.Draw(this.sprite);
        }
    }
}
