/*
 * Base for entities in the play state: it passes the state's game up to Entity and keeps the state
 * for subclasses.
 */
using YourBeatingHeart.Main.Entities;

using SFML.Window;

namespace YourBeatingHeart.Main.States.Play.Entities
{
	public abstract class PlayStateEntity : Entity
	{
		protected PlayState playState;

		public PlayStateEntity(PlayState playState, Vector2f position, float rotation = 0) : base(playState.Game, position, rotation)
		{
			this.playState = playState;
		}
	}
}
