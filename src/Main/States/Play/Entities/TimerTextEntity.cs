/*
 * Shows the round countdown. Each Update formats PlayState.TimeRemaining through
 * GeneralHelper.MillisecondsToString while it is positive and shows a fixed message otherwise,
 * then recentres the text on its position.
 */
using SFML.Graphics;
using SFML.Window;
using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Helper;

namespace YourBeatingHeart.Main.States.Play.Entities
{
  class TimerTextEntity : DrawableEntity
  {
    protected PlayState PlayState;
    protected Text Text;
    
    public TimerTextEntity(PlayState playState, Vector2f position, int layer) : 
      base(new Text(string.Empty, Constants.DEFAULT_FONT), layer)
    {
      this.Text = (Text) this.Drawable;
      this.Text.Position = position;

      this.PlayState = playState;
    }

    private Vector2f GetMoonPos(float _time)
    {
      return new Vector2f(960f, 300f);
    }

    public override void Update(float elapsedTime)
    {
      if (this.PlayState.TimeRemaining > 0)
      {
        this.Text.DisplayedString = GeneralHelper.MillisecondsToString(this.PlayState.TimeRemaining);
      }
      else
      {
        Text.DisplayedString = "Time's up!";
      }

      // Recomputed every frame because the string width changes, so the text stays horizontally
      // centred on the given position with its top edge at it.
      this.Text.Origin = new Vector2f(this.Text.GetLocalBounds().Width / 2.0f, 0.0f); // Set origin to the center of width, upmost part of height
    }
  }
}
