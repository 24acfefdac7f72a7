/*
 * Shows each player's score as tally marks. PlayerPointDisplay keeps one paused strike sprite per
 * group of five, uses frames 0 to 4 for one to five marks, lays groups out in rows three wide, and
 * puts a name image to the left. PointDisplayEntity builds one display per player, taking the x
 * position from SCORE_X_POS by player count and index, and on each update feeds every player's
 * score to the display indexed by that player's Id.
 */
using SFML.Graphics;
using SFML.Window;

using System;
using System.Collections.Generic;
using System.Linq;

using YourBeatingHeart.Main.Entities;
using YourBeatingHeart.Main.Graphics;

namespace YourBeatingHeart.Main.States.Play.Entities
{
    public class PlayerPointDisplay : Drawable
    {

        private const int FIVE_WIDTH = 97;
        private const int FIVE_HEIGHT = 55;

        List<AnimatedSprite> pointSprites;
        Sprite nameSprite;

        Game game;
        string file;
        int currentPointCount;

        Vector2f offset;

        public PlayerPointDisplay(Game _game, string _file, Vector2f _offset, string _nameFile)
        {
            offset = _offset;
            game = _game;
            file = _file;
            pointSprites = new List<AnimatedSprite>();

            nameSprite = new Sprite(_game.LoadTexture(_nameFile));
            // The name sits left of the offset, by its texture width plus a 10 pixel gap.
            nameSprite.Position = _offset - new Vector2f(nameSprite.Texture.Size.X + 10, 0);
        }

        public void Update(int _currScore, float _elapsedTime)
        {
            foreach(AnimatedSprite sp in pointSprites)
                sp.Update(_elapsedTime);
            // Sprites are only adjusted when the score changes.
            if(currentPointCount != _currScore)
            {
                currentPointCount = _currScore;
                UpdateSprites();
            }
        }

        private void UpdateSprites()
        {
            // This is the 1-based group number. For score 7, (6/5)+1 gives 2, and the frame set
            // below is 6%5, which is 1, on the second group.
            int base5 = ((currentPointCount - 1) / 5) + 1;
            // At most one group is appended per change. When one is, the previous group is first
            // forced to frame 4, showing all five marks.
            if(base5 > pointSprites.Count)
            {
                if(base5 > 1) pointSprites[base5 - 2].SetFrame(4);

                pointSprites.Add(new AnimatedSprite(file, game));

                // Group n (0-based) goes to column n%3 and row n/3. Group 4 therefore lands at
                // offset plus (97,55), minus 7 on y.
                pointSprites[base5 - 1].Position = this.offset + new Vector2f(FIVE_WIDTH * ((base5 - 1) % 3), FIVE_HEIGHT * ((base5 - 1) / 3)) - new Vector2f(0, 7);
                pointSprites[base5 - 1].Play("strike_");

                // The sprite is paused so frames are chosen only by SetFrame.
                pointSprites[base5 - 1].Pause();
                
            }
            pointSprites[base5 - 1].SetFrame((currentPointCount - 1) % 5);
        }

        public void Draw(RenderTarget target, RenderStates states)
        {
            foreach(AnimatedSprite sp in pointSprites)
                target.Draw(sp, states);
            target.Draw(nameSprite);
        }
    }

    public class PointDisplayEntity : DrawableEntity
    {

        private PlayState playState;
        private List<PlayerPointDisplay> pointDisplays;

        public PointDisplayEntity(PlayState playState) : base(null, PlayState.Layers.TopmostText)
        {
            pointDisplays = new List<PlayerPointDisplay>();
            for(int i = 0; i < playState.Players.Count; i++)
            {
                pointDisplays.Add(
                    new PlayerPointDisplay(
                        playState.Game,
                        "Player_" + (i + 1) + "_strikes.xml",
                        new Vector2f(Constants.SCORE_X_POS[playState.Players.Count - 1, i], 20),
                        "player_" + (i + 1) + "_name.png"
                        )
                    );
            }
            this.playState = playState;
        }

        public override void Update(float elapsedTime)
        {
            foreach(Player player in playState.Players)
            {
                // The player's Id cast to int is used directly as the index into the display list
                // built in constructor order.
                pointDisplays[(int)player.Id].Update(player.Score, elapsedTime);
            }
        }

        public override void Draw(RenderTarget renderTarget)
        {
            foreach(PlayerPointDisplay spr in pointDisplays)
                renderTarget.Draw(spr);
        }
    }
}
