/*
 * Counts down a player's heart from HEART_BEATING_DURATION by the elapsed time on each Update.
 * When the count drops below zero it is clamped to zero and the original player is respawned, and
 * the remaining fraction sets beat speed and strength.
 */
using YourBeatingHeart.Main.States.Play.Entities;

namespace YourBeatingHeart.Main.States.Play.Data
{
	public class PlayerHeart
	{
		public float DurationLeft { get; protected set; }

		public Player OriginalPlayer { get; protected set; }
		public bool Alive { get { return DurationLeft > 0f; } }
		public PlayerHeart(Player player)
		{
			DurationLeft = Constants.HEART_BEATING_DURATION;
			OriginalPlayer = player;
		}

		public void Update(float elapsedTime)
		{
			if(!Alive)
				return;
			DurationLeft -= elapsedTime;
			if(DurationLeft < 0)
			{
				DurationLeft = 0f;
				HeartStoppedBeating();
			}
		}

		void HeartStoppedBeating()
		{
			Destroy();
		}

		public void Destroy()
		{
            OriginalPlayer.Respawn(false);
		}

		public float CurrentHeartBeatSpeed
		{
			// Speed falls from 1.0 at full duration to 0.5 when the count is empty; with half the
			// duration left it is 0.5 + 0.5 * 0.5 = 0.75.
			get { return 0.5f + (DurationLeft / Constants.HEART_BEATING_DURATION) * 0.5f; }
		}

		public float CurrentHeartBeatStrength
		{
			get { return (DurationLeft / Constants.HEART_BEATING_DURATION); }
		}
		public float PercentLeft
		{
			get { return DurationLeft / Constants.HEART_BEATING_DURATION; }
		}

		public static float CalculateHeartBeatSpeed(float percentLeft)
		{
			return 0.5f + percentLeft * 0.5f;
		}

		public static float CalculateHeartBeatStrength(float percentLeft)
		{
			return percentLeft;
		}
	}
}
