/*
 * Produces a temporary camera offset. Shake stores a strength and a duration and restarts the
 * countdown. Each Update then moves CurrentOffset through four fixed keyframes scaled by strength
 * and back to zero, spending one fifth of the duration on each leg. Each leg eases in
 * quadratically, and when the countdown reaches zero the offset snaps to zero.
 */
using SFML.Window;

namespace YourBeatingHeart.Main.Effects
{
  public class ScreenShake
  {
    private float strength;
    private float shakeTimer;
    private float shakeTime;

    public Vector2f CurrentOffset { get; private set; }

    /// <summary>
    /// Keyframe offsets in pixels at strength 1; OFFSET_1 works out to (-10, -20).
    /// </summary>
    private readonly Vector2f OFFSET_1 = -new Vector2f(10, 20);
    private readonly Vector2f OFFSET_2 = new Vector2f(10, 20);
    private readonly Vector2f OFFSET_3 = new Vector2f(-5, 15);
    private readonly Vector2f OFFSET_4 = new Vector2f(-5, -10);

    public ScreenShake()
    {
      this.CurrentOffset = new Vector2f(0, 0);
    }

    public void Shake(float _strength, float _shakeTime)
    {
      this.strength = _strength;
      this.shakeTime = _shakeTime;
      // Calling Shake during a running shake restarts it from the first keyframe with the new
      // values.
      this.shakeTimer = _shakeTime;
    }

    public void Update(float _elapsedTime)
    {
      if (this.shakeTimer > 0)
      {
        this.shakeTimer -= _elapsedTime;

        // Calculate absolute offset values
        Vector2f absOffset1 = this.OFFSET_1 * this.strength;
        Vector2f absOffset2 = this.OFFSET_2 * this.strength;
        Vector2f absOffset3 = this.OFFSET_3 * this.strength;
        Vector2f absOffset4 = this.OFFSET_4 * this.strength;

        // Calculate current step (percentage)
        float step = 1 - (this.shakeTimer / this.shakeTime);

        // step runs from 0 to 1. For example, shakeTime 0.5 with 0.35 left gives step 0.3, which
        // falls in the second leg with blend factor (0.1/0.2)² = 0.25.
        if (step < 0.2f) // 0.0->0.2
        {
          this.CurrentOffset = absOffset1 * step / 0.2f * step / 0.2f;
        }
        else if (step < 0.4f) // 0.2->0.4
        {
          this.CurrentOffset = absOffset1 + (absOffset2 - absOffset1) * (step - 0.2f) / 0.2f * (step - 0.2f) / 0.2f;
        }
        else if (step < 0.6f) // 0.4->0.6
        {
          this.CurrentOffset = absOffset2 + (absOffset3 - absOffset2) * (step - 0.4f) / 0.2f * (step - 0.4f) / 0.2f;
        }
        else if (step < 0.8f) // 0.6->0.8
        {
          this.CurrentOffset = absOffset3 + (absOffset4 - absOffset3) * (step - 0.6f) / 0.2f * (step - 0.6f) / 0.2f;

        }
        else // 0.8->1.0
        {
          this.CurrentOffset = absOffset4 + (-absOffset4) * (step - 0.8f) / 0.2f * (step - 0.8f) / 0.2f;

        }

        if (this.shakeTimer <= 0)
        {
          this.shakeTimer = 0;
          this.CurrentOffset = new Vector2f(0, 0);
        }
      }
    }
  }
}
