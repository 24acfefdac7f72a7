/*
 * Drives one player character in the play state: it reads that player's keyboard keys or its own
 * joystick, moves the body under gravity against the collision manager, and picks body, arm and
 * head animations from its state. Window input handlers only set flags or change velocity, and
 * Update reads and clears those flags on the next frame. Executing another player runs through a
 * button-mashing cycle: an attack press locks the victim, later presses count up, and a finished
 * count kills the victim and hands this player the victim's heart. Carrying a living heart into
 * the touchdown area scores, and god commands kill, mark or respawn the player.
 */
using System;
using SFML.Graphics;
using SFML.Window;
using YourBeatingHeart.Main.Graphics;
using YourBeatingHeart.Main.Helper;
using YourBeatingHeart.Main.Effects;
using YourBeatingHeart.Main.Sound;
using YourBeatingHeart.Main.States.Play.Data;
using System.Collections.Generic;
using Sprite = SFML.Graphics.Sprite;

namespace YourBeatingHeart.Main.States.Play.Entities
{
	public class Player : PlayStateEntity
	{
		private const string FORCE_FEEDBACK_ANIMATION_HEART_BEAT = "heartbeat";
		/// <summary>
		/// Stick values are divided by 100 before this threshold is checked, so raw stick readings
		/// between -30 and 30 count as centred.
		/// </summary>
		private const double DEAD_ZONE = 0.3f;

		/// <summary>
		/// Used three ways: to filter joystick events, to pick the hat animation set and to index
		/// the body colour. Each player in the play state needs its own value.
		/// </summary>
		private readonly uint joystickId;
		/// <summary>
		/// Set when the player is added and kept current by the connect and disconnect events.
		/// Keyboard left and right are read only while it is false.
		/// </summary>
		public bool joystickConnected;
		private Joystick.Axis axisLeftRight1;	// analog stick l
		private Joystick.Axis axisUpDown1;		// analog stick l
	
		private Joystick.Axis axisLeftRight2;	// analog stick r
		private Joystick.Axis axisUpDown2;		// analog stick r
	
		private Joystick.Axis axisLeftRightPad;	// trigger l/r
		private Joystick.Axis axisUpDownPad;	// trigger u/b

		private Joystick.Axis axisTriggers;

		private uint buttonGreen;
		private uint buttonRed;
		private uint buttonBlue;
		private uint buttonYellow;
		private uint buttonLeftShoulder;
		private uint buttonRightShoulder;
		private uint buttonLeftStick;
		private uint buttonRightStick;

		/// <summary>
		/// Joystick button ids, set to the green, blue and yellow face buttons in the constructor.
		/// </summary>
		protected uint jumpButton;

		protected uint executeButton;

		protected uint throwButton;

		protected Keyboard.Key keyUp;
		protected Keyboard.Key keyDown;
		protected Keyboard.Key keyLeft;
		protected Keyboard.Key keyRight;
		protected Keyboard.Key keyAttack;
		protected Keyboard.Key keyThrow;

		/// <summary>
		/// Set by input handlers and cleared at the end of every Update, so each press counts for
		/// at most one frame.
		/// </summary>
		protected bool jumpButtonPressed;
		protected bool pickupButtonPressed;
		
		/// <summary>
		/// Set by the down key or by pushing the left stick down, and read by AttackPressed to turn
		/// an attack into a stomp.
		/// </summary>
		protected bool downPressed;

		/// <summary>
		/// Pixels per second, with positive Y pointing down. Update adds gravity to Y each frame
		/// and rebuilds X from the walk direction.
		/// </summary>
		protected Vector2f velocity;

		public Item HoldingItem;						// holding item of player
		public bool HoldsItem {
			get {
				return HoldingItem != null;
			}
		}

		public bool HasHeartInHand {
			get {
				return this.heartInHand != null;
			}
		}

		/// <summary>
		/// Returns null unless the held item is a Heart, so HasHeartInHand is false for arm and
		/// skull remains.
		/// </summary>
		private PlayerHeart heartInHand {
			get {
				if (HoldingItem != null && HoldingItem.Type == ItemType.Heart) {
					return ((Heart)HoldingItem).PlayerHeart;
				} else {
					return null;
				}
			}
		}

		public bool Standing { get; private set; }

		private bool stunned;
		/// <summary>
		/// Timer time in milliseconds at which the stun ends. Update clears the stun only once the
		/// play state timer has passed it.
		/// </summary>
		private long stunEndTime;

		/// <summary>
		/// Turned into the head animation prefix in PlayAnimation. For example, index 0 gives
		/// "01_idle".
		/// </summary>
		private int hatIndex;
		public string Name { get; protected set; }

		/// <summary>
		/// Walk input in the range -1 to 1, written by the joystick handler. Update works on a
		/// copy, so keyboard input never builds up in this field.
		/// </summary>
		private Vector2f direction;
		public Vector2f Direction	
		{
			get { return direction;	}
		}

		private float width;
		private float height;

		/// <summary>
		/// Assigned in the constructor but not read here.
		/// </summary>
		private Vector2f targetDirectionJoystick;

		/// <summary>
		/// The three mashing tables share one key. Enabled marks an active mashing run, progress
		/// counts presses and required holds the target.
		/// </summary>
		private Dictionary<Keyboard.Key, bool> keyMashingEnabled;
		private Dictionary<Keyboard.Key, int> keyMashingProgress;
		private Dictionary<Keyboard.Key, int> keyMashingRequired;

		/// <summary>
		/// Keys whose mashing has ended. They are reset after the mashing loop in Update so the
		/// tables are not changed while being enumerated.
		/// </summary>
		private List<Keyboard.Key> keyMashingCompleted;
		
		/// <summary>
		/// The player this one is executing. It is non-null only between StartExecute and
		/// completion, abort or timeout.
		/// </summary>
		private Player executedPlayer;

		/// <summary>
		/// Seconds since the last attack press while executing. Update adds to it for the timeout,
		/// and Draw uses it to show the pressed button hint for 0.1 seconds.
		/// </summary>
		private float timeSinceLastExecuteMash;


		/// <summary>
		/// Position is the bottom centre of the body. For example, position (100, 500) gives the
		/// rect (72.5, 425, 55, 75).
		/// </summary>
		public FloatRect CollisionRect {
			get { return new FloatRect (this.Position.X - this.width / 2f, this.Position.Y - this.height, this.width, this.height); }
		}

		protected AnimatedSprite bodySprite;
		protected AnimatedSprite headSprite;
		protected AnimatedSprite armSprite;
		protected Sprite pickupHintSprite;

		protected SFML.Graphics.Sprite buttonMashingSpriteUp;
		protected SFML.Graphics.Sprite buttonMashingSpriteDown;

		public bool Alive { get; protected set; }
		public bool MarkedByGodForDeath { get; protected set; }

		protected AnimatedSprite godsFavorSprite;
		public uint Id {
			get { return joystickId; }
		}

		public bool GodsFavor { get; set; }
		public int Score { get; set; }

		/// <summary>
		/// Counts executors currently holding this player. Each StartExecute adds one, and abort,
		/// timeout or the executor's death takes one away; Kill resets it to zero.
		/// </summary>
		public int IsLockedCount = 0; 						//blocks the input while being executed
		public bool IsLocking = false;						//blocks input while executing

		protected ControllerVibration ControllerVibration;

		private bool wasKilledByGod;
		public bool CanPickupItemGuiElement;
		/// <summary>
		/// Set from outside. When true and the player stands in the touchdown area, an attack
		/// sacrifices the player and Draw shows the up button hint.
		/// </summary>
		public bool CanSacrificeSelf;

		public Player(PlayState playState, string name, Vector2f position, Vector2f origin, Keyboard.Key keyUp, Keyboard.Key keyDown, Keyboard.Key keyLeft, Keyboard.Key keyRight, Keyboard.Key attack, Keyboard.Key keyThrow, uint joystickId) 
			: base(playState, position)
		{
			this.Name = name;

			this.joystickId = joystickId;
			// The hat set follows the joystick id, so each controller slot has a fixed head look.
			this.hatIndex = (int)joystickId;
			this.Standing = true;

			this.bodySprite = new AnimatedSprite ("base.xml", this.Game);
			this.bodySprite.Origin = origin;

			this.armSprite = new AnimatedSprite ("arm.xml", this.Game);
			this.armSprite.Origin = origin;

			this.headSprite = new AnimatedSprite ("crown.xml", this.Game);
			this.headSprite.Origin = origin;

			this.pickupHintSprite = new SFML.Graphics.Sprite (this.Game.LoadTexture ("Y_button_up.png"));
			// The mashing hint sprites below copy this origin, so all button hints appear at the
			// same spot above the player.
			this.pickupHintSprite.Origin = origin - new Vector2f (15, -75);

			this.buttonMashingSpriteUp = new SFML.Graphics.Sprite (this.Game.LoadTexture ("button_up.png"));
			this.buttonMashingSpriteUp.Origin = this.pickupHintSprite.Origin;

			this.buttonMashingSpriteDown = new SFML.Graphics.Sprite (this.Game.LoadTexture ("button_down.png"));
			this.buttonMashingSpriteDown.Origin = this.pickupHintSprite.Origin;

			this.godsFavorSprite = new AnimatedSprite ("Fire.xml", this.Game, 30);
			this.godsFavorSprite.Origin = (new Vector2f (65f, 95f));
			this.godsFavorSprite.Scale = new Vector2f (1.5f, 1.5f);
			this.godsFavorSprite.Color = this.BodyColor;
			this.godsFavorSprite.Play ("FireAni");

			// Needs the body, arm and head sprites created above, because PlayAnimation starts all
			// three.
			this.PlayAnimation ("idle");

			this.bodySprite.Color = BodyColor;
            		this.headSprite.Color = BodyColor;

			this.keyUp = keyUp;
			this.keyDown = keyDown;
			this.keyLeft = keyLeft;
			this.keyRight = keyRight;
			this.keyAttack = attack;
			this.keyThrow = keyThrow;

			this.ControllerVibration = new ControllerVibration (this.joystickId);
			// Registers the heartbeat rumble under a name. PickupItem starts it when a heart is
			// picked up, and LoseHeart and the god commands stop it.
			this.ControllerVibration.AddAnimation (FORCE_FEEDBACK_ANIMATION_HEART_BEAT, new ControllerVibration.Animation (playState.HeartBeatEffectValues, true, true, 50f));

			joystickConnected = false;
			axisLeftRight1 = Joystick.Axis.X;
			axisUpDown1 = Joystick.Axis.Y;
			axisLeftRight2 = Joystick.Axis.U;
			// Joystick slots for the stick, pad and triggers. Of these, only the left stick axes
			// are handled.
			axisUpDown2 = Joystick.Axis.R;
			axisLeftRightPad = Joystick.Axis.PovX;
			axisUpDownPad = Joystick.Axis.PovY;
            axisTriggers = Joystick.Axis.Z; 
			

			buttonGreen = 0;
			buttonRed = 1;
			buttonBlue = 2;
			buttonYellow = 3;
			buttonLeftShoulder = 4;
			buttonRightShoulder = 5;
			// Buttons 6 and 7 are not mapped. Only jump, execute and throw are used for input.
			buttonLeftStick = 8;
			buttonRightStick = 9;

			jumpButton = buttonGreen;
			executeButton = buttonBlue;
			throwButton = buttonYellow;


			jumpButtonPressed = false;
			downPressed = false;

            		direction = new Vector2f();
			// Collision box size in pixels. It is also used as the throw offset and as the height
			// tolerance in canExecute.
			width = 55;
			height = 75;

			targetDirectionJoystick = new Vector2f();

			stunned = false;
			stunEndTime = 0L;

			keyMashingEnabled = new Dictionary<Keyboard.Key, bool>();
            		keyMashingProgress = new Dictionary<Keyboard.Key, int>();
            		keyMashingRequired = new Dictionary<Keyboard.Key, int>();

			keyMashingCompleted = new List<Keyboard.Key>();

			this.Layer = PlayState.Layers.Players;
			this.HoldingItem = null;
			this.Alive = true;
            
			this.CanPickupItemGuiElement = false;
			CanSacrificeSelf = false;
			GodsFavor = false;
		}
		
		public Color BodyColor
		{
			// Indexes the colour table by joystick id, so the id must be a valid index into
			// PLAYER_COLORS.
			get{ return Constants.PLAYER_COLORS [this.Id];}

		}
		/// <summary>
		/// Joins collision and subscribes to the shared window events. Each handler checks the
		/// joystick id, because every player receives every event.
		/// </summary>
		public override void Added()
		{
			base.Added();
			
			this.playState.CollisionManager.Add(this);
			this.joystickConnected = this.Game.IsJoystickConnected(this.joystickId);
			
            this.playState.Window.KeyPressed += this.KeyPressed;
            this.playState.Window.KeyReleased += this.KeyReleased;
            this.playState.Window.JoystickMoved += this.OnJoystickMoved;
            this.playState.Window.JoystickButtonPressed += this.OnJoystickButtonPressed;
            this.playState.Window.JoystickButtonReleased += this.OnJoystickButtonReleased;
            this.playState.Window.JoystickConnected += this.OnJoystickConnected;
            this.playState.Window.JoystickDisconnected += this.OnJoystickDisconnected;
        }

		/// <summary>
		/// Must undo every subscription made in Added, or a removed player would keep reacting to
		/// input.
		/// </summary>
		public override void Removed()
		{
			base.Removed();
			
			this.playState.CollisionManager.Remove(this);

            this.playState.Window.KeyPressed -= this.KeyPressed;
            this.playState.Window.KeyReleased -= this.KeyReleased;
            this.playState.Window.JoystickMoved -= this.OnJoystickMoved;
            this.playState.Window.JoystickButtonPressed -= this.OnJoystickButtonPressed;
            this.playState.Window.JoystickButtonReleased -= this.OnJoystickButtonReleased;
            this.playState.Window.JoystickConnected -= this.OnJoystickConnected;
            this.playState.Window.JoystickDisconnected -= this.OnJoystickDisconnected;
        }

		public void PauseAnimations()
		{
			this.bodySprite.Pause();
			this.armSprite.Pause();
			this.headSprite.Pause();
            
		}

		public override void Update(float elapsedTime)
		{
			// Sprites advance first, so the frame checks below see this frame's animation state.
			this.UpdateSprites(elapsedTime);
			// When die_c plays because of Respawn(false), the player counts as dead again until
			// die_c reaches frame 13 below, where the actual respawn happens.
			if (this.bodySprite.ActiveAnimation == "die_c") {
				this.Alive = false;
			}
			// The spawn animation blocks all movement and input until its frame 16, then hands
			// over to idle.
			if (this.bodySprite.ActiveAnimation == "spawn" && this.bodySprite.GetFrame () == 16) {
				this.PlayAnimation ("idle");
			} else if (this.bodySprite.ActiveAnimation == "spawn") {
				return;
			}

			if (this.bodySprite.ActiveAnimation == "jump" && this.bodySprite.GetFrame () == 1) {
				this.PlayAnimation ("idle");
			}
			
			if (this.bodySprite.ActiveAnimation == "landing" && this.bodySprite.GetFrame () == 1) {
				this.PlayAnimation ("idle");
			}	
			
			// Dead players only run their death animation and then return, skipping physics,
			// collisions and input. A god kill holds the sacrifice pose at frame 11, and any other
			// death holds at frame 16 of die_b.
			if (!Alive) {
				if (this.wasKilledByGod) {
					if (this.bodySprite.ActiveAnimation != "sacrifice") {
						this.PlayAnimation ("sacrifice");
					} else if (this.bodySprite.GetFrame () == 11) {
						this.PauseAnimations ();
					}
	
				} else {
					if (this.bodySprite.ActiveAnimation != "die_b" && this.bodySprite.ActiveAnimation != "die_c") {
						this.PlayAnimation ("die_b");
					} else if (this.bodySprite.GetFrame () == 16) {
						this.PauseAnimations ();
					}
					if (this.bodySprite.ActiveAnimation == "die_c" && this.bodySprite.GetFrame () == 13) {
						this.PlayAnimation ("idle");
						this.Respawn (true);
					}
				}
				return;
			}
			// While an executor holds this player, any held item is dropped at its feet every
			// frame.
			if (this.IsLockedCount > 0) {

				this.DropItem(); //drop item when executed
			
			}
			
			Vector2f direction = this.direction;

			if(!this.joystickConnected)
			{
				if (Keyboard.IsKeyPressed(this.keyLeft)) direction.X -= 1;
				if (Keyboard.IsKeyPressed(this.keyRight)) direction.X += 1;
			}



			// Stun ends by timer comparison. Stun durations are given in milliseconds.
			if (this.playState.Timer.ElapsedMilliseconds > this.stunEndTime)
			{
				this.stunned = false;
			}
			
			// deny controls when stunned or executing or locked
			if (this.stunned || IsLockedCount > 0 || IsLocking ||this.bodySprite.ActiveAnimation == "take_heart" && this.bodySprite.GetFrame() < 15)
			{
				direction.X = 0;
				direction.Y = 0;
			}
			else if (this.jumpButtonPressed && this.Standing)
			{// jump if jumpbutton has been pressed
				SoundManager.Instance.PlaySound(SoundEvent.Jump);

				
				this.Standing = false;
				
				// Adds rather than sets the jump impulse. The Standing check above keeps this to
				// one jump per landing.
				this.velocity.Y += Constants.PLAYER_JUMP_IMPULSE;
			}
			
			this.velocity.X = direction.X * Constants.PLAYER_WALK_SPEED; // velocity on x axis
            		this.velocity.Y += Constants.GRAVITY * elapsedTime;

			float dX = this.velocity.X * elapsedTime;
			float dY = this.velocity.Y * elapsedTime;

			// Flips the sprites only when the movement direction disagrees with the current
			// facing. A player standing still keeps its last facing, which canExecute relies on.
			if((dX > 0 && this.bodySprite.Scale.X < 0) || (dX < 0 && this.bodySprite.Scale.X > 0)){
				this.SetOrientation(-this.bodySprite.Scale.X);
			}

			// Restrict returns the part of the requested move that fits. A smaller Y than asked
			// for means something blocked the fall.
			Vector2f correctedOffset = this.playState.CollisionManager.Restrict(this.CollisionRect, new Vector2f(dX, dY));

			if (correctedOffset.Y < dY)
			{// standing on a surface
				// Landing counts only while moving down, so bumping a ceiling while rising does
				// not set Standing.
				if (this.velocity.Y > 0)
				{
					if(!this.Standing)
					{
						this.PlayAnimation("landing");
						SoundManager.Instance.PlaySound(SoundEvent.JumpLand);
                    }
					this.Standing = true;
					this.velocity.Y = 0;
				}
			}
			else
			{
				if(this.velocity.Y > 0){
					// Walking off a ledge clears Standing once gravity makes the player fall, so
					// the jump button stops working in mid-air.
					this.Standing = false;
				}
			}



			FloatRect rect = this.CollisionRect;
			
			// Probes a one-pixel strip under the feet at the corrected position, so only a player
			// directly underneath is found.
			Player otherPlayer = this.playState.CollisionManager.PlayerCollision(new FloatRect(rect.Left+correctedOffset.X, rect.Top+rect.Height+correctedOffset.Y, rect.Width, 1));
            if (otherPlayer != null && otherPlayer != this)
            {
				//top collisions
				float otherPlayerBottom = otherPlayer.CollisionRect.Top + otherPlayer.CollisionRect.Height;
                // Position.Y is the feet. If the feet start above the other player's head, this
                // player is the stomper: the other is stunned and this one bounces. For example, a
                // fall at 1500 gives exactly STUN_DURATION, and falls at 3000 or faster give twice
                // that.
                if (this.Position.Y < otherPlayer.CollisionRect.Top)
                {
					//stomp other player
					otherPlayer.Stun ((long)(Constants.STUN_DURATION * Math.Min(this.velocity.Y, 3000f) / 1500f));
                    this.velocity.Y = Constants.PLAYER_JUMP_IMPULSE;
                }
                else
                {
					//bottom collisions
					if (this.Position.Y > otherPlayerBottom)
					{
						// Mirror case: the other player lands on this one from above, so this one
						// is stunned, scaled by the other player's fall speed.
						if (this.Position.Y + correctedOffset.Y < otherPlayerBottom) //player would be on top of other player after collision?
						{
							//get stomped
							Stun ((long)(Constants.STUN_DURATION * Math.Min(otherPlayer.velocity.Y, 3000f) / 1500f));
							otherPlayer.velocity.Y = Constants.PLAYER_JUMP_IMPULSE;
						}
					}
                }
            }
			
			if (this.executedPlayer == null)
			{

				// The take_heart animation runs to its end unless the player moves sideways, which
				// brings back normal animation choice.
				if (this.bodySprite.ActiveAnimation != "take_heart" || correctedOffset.X != 0)
				{
					if(this.IsLockedCount > 0)
					{
						// The victim of an execution moves from die_a into die_quicktime at frame
						// 8. From then on, the executor sets its frames.
						if(this.bodySprite.ActiveAnimation == "die_a" && this.bodySprite.GetFrame() == 8)
						{
							this.PlayAnimation ("die_quicktime");
						}
					}
					else
					{
						if (this.bodySprite.ActiveAnimation != "landing")//let landing animation finish
						{
							//play fitting animation for each state
							if (this.stunned)
							{
								this.PlayAnimation("stunned");
							}
							else if (!this.Standing)
							{
								this.PlayAnimation("jump");
							}
							else if (correctedOffset.X != 0)	
							{
								this.PlayAnimation("run");
							}
							else
							{
								this.PlayAnimation("idle");
							}
						}
					}
				}
				else
				{
					//stop animation and go back to idle state after heart has been added to body
					if (this.bodySprite.GetFrame() == 30)
					{
						this.bodySprite.Play("idle");
					}
				}
			}
			else
			{

				// The executor moves from grab_heart to heart_quicktime at frame 8. From then on,
				// the victim's frames are copied from the executor's each frame, so the two
				// animations stay in step.
				if(this.bodySprite.GetFrame() == 8 && this.bodySprite.ActiveAnimation == "grab_heart")
				{
					this.PlayAnimation("heart_quicktime");
				}
				
				//sync animations between executing and executed players
				if(this.bodySprite.ActiveAnimation == "heart_quicktime" && this.executedPlayer.Alive)
				{
					this.executedPlayer.SetAnimFrame(this.bodySprite.GetFrame());
				}
			}

			if (this.HasHeartInHand)
			{
				// The carried heart is not in the entity list while held, so the carrier updates
				// it.
				this.heartInHand.Update(elapsedTime);

				if (!this.heartInHand.Alive)
				{
					this.HeartStoppedBeating();
				}
				else
				{
					this.ControllerVibration.CurrentSpeed = this.heartInHand.CurrentHeartBeatSpeed;
					this.ControllerVibration.CurrentMultiplier = this.heartInHand.CurrentHeartBeatStrength;

					// A touchdown needs the centre of the collision box inside the area. It
					// scores, destroys the heart and clears the hand in one frame.
					if (this.playState.CollisionManager.inTouchDownArea(GeneralHelper.GetCenter(this.CollisionRect)))
					{
						this.playState.PlayerScored(this, Constants.SCORE_PER_TOUCHDOWN);
						this.heartInHand.Destroy();
						this.LoseHeart();
					}
				}
			}

			// Applies only the corrected offset, after all the checks above have used the old
			// position.
			this.Move (correctedOffset.X, correctedOffset.Y);



			// update controller haptic feedback
			if (joystickConnected) {
				ControllerVibration.Update (elapsedTime);
			}

			// abort executing
			if (this.executedPlayer != null)
			{
				// An execution is dropped as soon as the victim dies, moves out of range or out of
				// facing, or stops being level with this player.
				if (!canExecute(this.executedPlayer))
				{
					IsLocking = false;
					if (this.executedPlayer.Alive) // a dead player's Kill has already released his lock
						this.executedPlayer.IsLockedCount--;
					this.executedPlayer = null;
					StopButtonMashing(this.keyAttack);
				}
				else
				{
					// timeout
					this.timeSinceLastExecuteMash += elapsedTime;
					// The timer is reset by every attack press, so mashing must continue without a
					// gap as long as EXECUTE_TIMEOUT. On timeout the victim is freed but stays
					// alive.
					if (this.timeSinceLastExecuteMash >= Constants.EXECUTE_TIMEOUT)
					{
						this.timeSinceLastExecuteMash = Constants.EXECUTE_TIMEOUT;
						
						this.executedPlayer.IsLockedCount--;
						IsLocking = false;
						this.executedPlayer = null;
						StopButtonMashing(this.keyAttack);
					}
				}
				
			    }
           
				

			foreach (var entry in keyMashingEnabled)
			{
				// Completion is checked here, one frame after the final press. Any key that has
				// reached its target fires once, then is queued for reset.
				if (entry.Value && keyMashingProgress[entry.Key] >= keyMashingRequired[entry.Key])
				{
					OnMashingComplete(entry.Key);
					StopButtonMashing(entry.Key);
				}
			}

			// Resets are applied after the loop above has finished, so the dictionary is not
			// changed during its own enumeration.
			foreach (var key in keyMashingCompleted)
			{
				keyMashingEnabled[key] = false;
				keyMashingProgress[key] = 0;
			}

			this.keyMashingCompleted.Clear();

			

			// pickup
			if (!HoldsItem)
			{
				// The pickup hint follows item overlap each frame, but a pickup needs the flag set
				// by the throw or pickup button.
				Item itemToPickUp = GetItemAbleToBePickedUp();
                		CanPickupItemGuiElement = itemToPickUp != null;

				if (itemToPickUp != null && this.pickupButtonPressed)
				{
					PickupItem(itemToPickUp);
				}
			}
			else
			{
				this.CanPickupItemGuiElement = false;
			}

			// One-frame flags are cleared last, so a press that arrives while controls are denied
			// is not replayed later.
			this.jumpButtonPressed = false;
			this.pickupButtonPressed = false;
            
        }

		/// <summary>
		/// Only X scale changes. Its sign is the facing, read by Update, canExecute and
		/// ThrowOrPickupPressed.
		/// </summary>
		public void SetOrientation(float _x)
		{
			bodySprite.Scale = new Vector2f (_x, bodySprite.Scale.Y);
			headSprite.Scale = new Vector2f (_x, headSprite.Scale.Y);
			armSprite.Scale = new Vector2f (_x, armSprite.Scale.Y);
		}

		/// <summary>
		/// Used to move a victim in step with its executor, so all three body-part animations must
		/// have the given frame.
		/// </summary>
		public void SetAnimFrame(int _frame)
		{
			this.bodySprite.SetFrame(_frame);
			this.headSprite.SetFrame(_frame);
			this.armSprite.SetFrame(_frame);

		}

		public override void Draw(RenderTarget renderTarget)
		{
			// press up to sacrifice ones self
			if(CanSacrificeSelf && this.playState.CollisionManager.inTouchDownArea(this.Position))
			{
				buttonMashingSpriteUp.Position = this.Position;
				renderTarget.Draw(buttonMashingSpriteUp);
			}

			// aura around player with gods favor:
			if (GodsFavor && Alive)
			{
				this.godsFavorSprite.Position = this.Position;
				renderTarget.Draw (godsFavorSprite);
			}
				
			// draw players
			bodySprite.Position = Position;
			headSprite.Position = Position;
			armSprite.Position = Position;
			
			renderTarget.Draw (bodySprite);
			// when dies, hide parts of body
			if (Alive && bodySprite.ActiveAnimation != "spawn" && bodySprite.ActiveAnimation != "sacrifice")
			{
				renderTarget.Draw (armSprite);
				renderTarget.Draw (headSprite);
            		}
			
			// draw item hint when player can pick up an item
			if (CanPickupItemGuiElement)
			{
				pickupHintSprite.Position = Position;
				renderTarget.Draw(pickupHintSprite);
			}
			
			// on execute, draw button hint
			if (keyMashingEnabled.ContainsKey(keyAttack) && keyMashingEnabled[keyAttack] && Alive && bodySprite.ActiveAnimation != "spawn")
			{
				buttonMashingSpriteUp.Position = Position;
				buttonMashingSpriteDown.Position = Position;

				if (timeSinceLastExecuteMash < 0.1)
				{
					renderTarget.Draw(buttonMashingSpriteDown);
				}
				else
				{
					renderTarget.Draw(buttonMashingSpriteUp);
				}
			}
		}

		/// <summary>
		/// Starts the same animation name on all three parts. The arm adds a prefix for what it
		/// holds, and the head adds the hat number. For example, holding a heart with hat index 2
		/// gives "heart_run" and "03_run".
		/// </summary>
		private void PlayAnimation(string _name)
		{
			this.bodySprite.Play(_name);
			
			string armState = "normal_";
			if (HoldingItem != null)
			{
				if (HasHeartInHand)
				{
					armState = "heart_";
				}
				else 
					if ((HoldingItem as Remains).RemainType == RemainType.Arm)
				{
					armState = "arm_";
				}
				else
				{
					armState = "skull_";
				}
			}
			
			this.armSprite.Play(armState + _name);
			this.headSprite.Play("0" + (hatIndex + 1) + "_" + _name);
		}

		public void Stun(long duration)
		{
			// A new stun replaces the end time instead of adding to it.
			this.stunEndTime = this.playState.Timer.ElapsedMilliseconds + duration;
			this.stunned = true;
			if (HoldingItem != null) 
            {
				//player throws item away when stunned
				DropItem(new Vector2f(-50, -50));
			}
		}
		
		#region ButtonMashing
		/// <summary>
		/// Resets progress and sets the target. The attack press that calls this counts as the
		/// first press, because AttackPressed adds to progress right afterwards.
		/// </summary>
		private void StartButtonMashing(Keyboard.Key key, int numPressesNeeded)
		{
			System.Console.Out.WriteLine("mashing started");
			this.keyMashingProgress[key] = 0;
			this.keyMashingRequired[key] = numPressesNeeded;
			this.keyMashingEnabled[key] = true;
		}

		private void OnMashingComplete(Keyboard.Key key)
		{
			if (key == this.keyAttack)
			{
				 Execute();
			}
		}
		
		/// <summary>
		/// Kills the victim and gives this player a new heart entity tied to the victim. PickupItem
		/// works here because AttackPressed refuses to start an execution while holding an item.
		/// </summary>
		private void Execute()
		{
            this.IsLocking = false;
			if (executedPlayer != null)
			{
				// Picks one of three execute sounds by the value returned, and the scream always
				// plays as well.
				int random = this.Game.Random(1, 4);
				if (random == 1) 
				{
					SoundManager.Instance.PlaySound (SoundEvent.Execute); 
				} 
				else if (random == 2) 
				{
                   			SoundManager.Instance.PlaySound (SoundEvent.Execute2);
				} 
				else if (random == 3) 
				{
					SoundManager.Instance.PlaySound (SoundEvent.Execute3); 
				}
				SoundManager.Instance.PlaySound (SoundEvent.Scream); 

				// Kill must run before the heart is made, so the victim has already dropped its
				// own item and released its locks.
				this.executedPlayer.Kill();
				PickupItem(new Heart(this.playState, new Vector2f(), new PlayerHeart(this.executedPlayer)));

				this.PlayAnimation("take_heart");
				this.executedPlayer = null;
			}
		}

		/// <summary>
		/// Grabs the first player in the list that passes canExecute. It snaps this player 32
		/// pixels beside the victim, turns the victim to face it, and locks both sides.
		/// </summary>
		private void StartExecute()
		{
			foreach (Player p in this.playState.Players)
			{
				if (this.canExecute(p))
				{
					Vector2f diff = p.Position - this.Position;
					this.PlayAnimation("grab_heart");
					
					this.timeSinceLastExecuteMash = 0;
					// Sign of the gap puts this player on the side it came from. For example, a
					// victim 20 to the right places this player at the victim's X minus 32.
					this.Set(p.Position - new Vector2f(32 * System.Math.Sign(diff.X), 0));
					this.executedPlayer = p;
					this.executedPlayer.SetOrientation(-System.Math.Sign(diff.X));
					this.executedPlayer.PlayAnimation("die_a");

					IsLocking = true;
					this.executedPlayer.IsLockedCount++;
					
					StartButtonMashing(this.keyAttack, Constants.EXECUTE_BUTTON_PRESSES);

					break;
				}
			}
		}

		/// <summary>
		/// Only queues the key. Its tables are reset in Update after the mashing loop.
		/// </summary>
		private void StopButtonMashing(Keyboard.Key key)
		{
			this.keyMashingCompleted.Add(key);
		}
		
		/// <summary>
		/// A target must be another living player whose feet are within one body height vertically.
		/// It must also lie in front, matching the sign of the facing scale, and closer than
		/// EXECUTE_RANGE_X horizontally.
		/// </summary>
		private bool canExecute(Player p)
		{
			if (p == this || !p.Alive)
			{
				return false;
			}

			Vector2f diff = p.Position - this.Position;
				
			// check vertically, same height?
			if (p.Position.Y - this.height > this.Position.Y || p.Position.Y < this.Position.Y - this.height)
			{
				return false;
			}
				
			// facing the other player and within range
			return Math.Sign(diff.X) == this.bodySprite.Scale.X && Math.Abs(diff.X) < Constants.EXECUTE_RANGE_X;
		} 

		#endregion

		private void UpdateSprites(float _elapsedTime)
		{
			this.bodySprite.Update(_elapsedTime);
			this.armSprite.Update(_elapsedTime);
			this.headSprite.Update(_elapsedTime);
			godsFavorSprite.Update (_elapsedTime);
		}

		/// <summary>
		/// Letting go of jump halves upward speed, so a short press gives a lower jump. For
		/// example, -800 becomes -400, and falling speed stays as it is.
		/// </summary>
		private void EndJump()
		{
			if (this.velocity.Y < 0)
			{
				this.velocity.Y /= 2;
			}
		}

		/// <summary>
		/// The item leaves the entity list while held, and DropItem adds it back. Calling this
		/// while holding something throws.
		/// </summary>
		private void PickupItem(Item itemToPickUp)
		{
			if (HoldsItem)
			{
				throw new Exception("Can't pick up an item while holding something.");
			}			
			
			this.playState.RemoveEntity(itemToPickUp);

			if (itemToPickUp.Type == ItemType.Heart)
			{
				this.ControllerVibration.PlayAnimation(FORCE_FEEDBACK_ANIMATION_HEART_BEAT, 1);
			}
			
			this.HoldingItem = itemToPickUp;

		}

		/// <summary>
		/// Clears the hand whatever is held, and stops the heartbeat rumble.
		/// </summary>
		public void LoseHeart()
		{
			this.HoldingItem = null;
			this.ControllerVibration.StopAnimation();
		}

		public void HeartStoppedBeating()
		{
			this.LoseHeart();
		}

		#region Input
		// pickup / throw
		private void ThrowOrPickupPressed()
		{
			// The throw starts one body width ahead, on the facing side, and one body height up.
			// For example, facing right gives (55, -75) from the feet.
			if (HoldsItem)
			{
				Vector2f offset = this.bodySprite.Scale.X > 0 ? new Vector2f(this.width, -this.height) : new Vector2f(-this.width, -this.height);
					
				this.HoldingItem.Throw(offset);
				SoundManager.Instance.PlaySound (SoundEvent.Throw); 
                    
				// Owner is set before DropItem adds the item back to the play state.
				this.HoldingItem.owner = this;
				this.DropItem(offset);
			}
			else
			{
				// The actual pickup waits for Update, which checks overlap and clears this flag.
				pickupButtonPressed = true;
			}
		}
		
		/// <summary>
		/// Returns the held item to the world at the feet plus offset. Hearts go through LoseHeart,
		/// so the rumble stops as well.
		/// </summary>
		private void DropItem(Vector2f offset = default(Vector2f))
		{
			if (!HoldsItem)
			{
				return;
			}
						
			this.HoldingItem.Set(this.Position.X + offset.X, this.Position.Y + offset.Y);
			this.playState.AddEntity(this.HoldingItem);
				
			if (this.HoldingItem.Type == ItemType.Heart)
			{
				this.LoseHeart();
			}
			else 
			{
				this.HoldingItem = null;
			}
		}

		// attack / execute
		private void AttackPressed()
		{
			// A stunned player can't sacrifice, stomp or execute.
			if (stunned)
			{
				return;
			}
			// sacrifice ones self
			if(this.CanSacrificeSelf && this.playState.CollisionManager.inTouchDownArea(this.Position))
			{
				this.KilledByGod();
				this.playState.RestartDelayed(Constants.RESTART_DELAY_AFTER_SACRIFICE);
				this.playState.HeartEater.Play();
			}
			//allows to stomp with Down
                if (this.downPressed)
            {
				System.Console.Out.WriteLine("stomping");
				this.velocity.X = 0;
				this.velocity.Y = Constants.PLAYER_STOMP_IMPULSE;
			}
			// can't execute while holding an item
			if (HoldsItem)
			{
				return;
			}
			
			// While a mashing run is active, a press only resets the timeout. Otherwise the press
			// tries to start a new execution.
			if (keyMashingEnabled.ContainsKey(this.keyAttack) && this.keyMashingEnabled[this.keyAttack])
			{
                this.timeSinceLastExecuteMash = 0;
			}
			else 
			{
				StartExecute();
			}
						
			// Counts the press once the key has ever had a mashing run. Progress that builds up
			// outside a run is wiped by the next StartButtonMashing.
			if (keyMashingProgress.ContainsKey(keyAttack))
			{
				keyMashingProgress[keyAttack]++;
			}
		}
		#endregion

		#region Keyboard
		private void KeyPressed(object sender, KeyEventArgs e)
		{
			if (e.Code == this.keyUp)
			{
				//jump
				jumpButtonPressed = true;	
			}
			else if (e.Code == this.keyDown && this.Position.Y < 1023)
			{
				//move down to drop down a platform
				this.Move (0, 1);
				this.downPressed = true;
			}
			else if (e.Code == keyAttack)
			{
				AttackPressed();
			}
			else if (e.Code == keyThrow)
			{
				ThrowOrPickupPressed();
			}
		}
		
		/// <summary>
		/// Only jump and down have release actions. Left and right are read each frame in Update.
		/// </summary>
		private void KeyReleased(object sender, KeyEventArgs e)
		{
			if (e.Code == this.keyUp)
			{
                		EndJump();
			}
			else if (e.Code == this.keyDown)
			{
				this.downPressed = false;
			}
		}

		#endregion

		#region Joystick
		//Input to controll the player with the SFML.Joystick Class.
		//to figure out how to controll the player the events below were used.
		//to change inputs for other controllers e.g. xbox controller the events button id list must be refactored
                private void OnJoystickMoved(object sender, JoystickMoveEventArgs args)
                {
                    if (args.JoystickId != joystickId) return;

                    if (args.Axis == axisLeftRight1) //left stick X/Y, Dpad on Xbox controller
                    {
                        // Maps the stick to -1 to 1 and drops the dead zone. Any value past the
                        // dead zone is raised to at least 0.7, so for example 45 becomes 0.7, and
                        // -90 stays -0.9.
                        direction.X = args.Position / 100f;

                        if (Math.Abs(direction.X) < DEAD_ZONE)
                        {
                            this.direction.X = 0;
                        }
                        else
                        {
                            if (direction.X > 0)
                            {
                                direction.X = MathHelper.Clamp(direction.X, 0.7f, 1.0f);
                            }
                            else
                            {
                                direction.X = MathHelper.Clamp(direction.X, -1.0f, -0.7f);
                            }
                        }
                    }
                    else if (args.Axis == axisUpDown1)
                    {
                        // Vertical stick is not clamped. Its sign sets downPressed, and its size
                        // decides whether the jump button drops through a platform.
                        direction.Y = args.Position / 100f;
                        //**Note: in SFML +100 is down, -100 is Up
                        if (Math.Abs(direction.Y) < DEAD_ZONE)
                        {
                            direction.Y = 0;
                        }		
					                                
		       	        if (direction.Y > 0)
		       	        {//L-Stick down
						this.downPressed = true;
		       	        }
		       	        else
		       	        {//L-Stick up
						this.downPressed = false;
	      	        	}
			}
                }
		
                private void OnJoystickButtonPressed(object sender, JoystickButtonEventArgs args)
                {
                    if (args.JoystickId != joystickId) return;

                    //button 0 = green, 1 = red, 2 = blue, 3 = yellow, ...
                    if (args.Button == this.jumpButton)
                    {
		       	// Holding the stick more than 70 percent down turns the jump button into a
		       	// drop-through, and no jump happens.
		       	if(direction.Y > 0.7f){
		       		if(this.Position.Y < 1023){
		       			//move down to drop down a platform
		       			this.Move (0, 1);
                    	    }
                    	    }
                    	    else{
					jumpButtonPressed = true;
				}
                    }
                    else if(args.Button == this.executeButton)
                    {
                          AttackPressed();
                    }
                    else if (args.Button == this.throwButton)
                    {
                          ThrowOrPickupPressed();
                    }
                }

                private void OnJoystickButtonReleased(object sender, JoystickButtonEventArgs args)
                {
                    if (args.JoystickId != joystickId) return;

                    if (args.Button == jumpButton) //button 0 = green, 1 = red, 2 = blue, 3 = yellow, ...
                    {
                        EndJump();
                    }
                }

                private void OnJoystickConnected(object sender, JoystickConnectEventArgs args)
                {
                    if (args.JoystickId != joystickId) return;

                    this.joystickConnected = true;
                }

                private void OnJoystickDisconnected(object sender, JoystickConnectEventArgs args)
                {
                    if (args.JoystickId != joystickId) return;

                    this.joystickConnected = false;
                }
		#endregion
		
		#region Player commands
		/// <summary>
		/// Stops the rumble and respawns at once. Respawn does nothing if the player is alive.
		/// </summary>
		public void PromotedByGod()
		{
			this.ControllerVibration.StopAnimation();
			this.Respawn();
		}
		
		public void KilledByGod()
		{
			this.ControllerVibration.StopAnimation();

			// Kill clears wasKilledByGod, so the flag is set after it. A dead player is only
			// marked, and Respawn then kills it again on return.
			if (this.Alive)
			{
				this.Kill();
				this.wasKilledByGod = true;
			}
			else
			{
				this.MarkedByGodForDeath = true;
			}
		}
		
		public void Kill()
		{
			this.wasKilledByGod = false;

			// Kill needs a living player. Execute only kills after canExecute has checked the
			// victim is alive.
			if (!Alive)
			{
				throw new Exception("Can't be killed when not alive");
			}
			
			// drop the item that is currently held.
			DropItem();
			// A dying executor frees its victim and ends its mashing run, so the victim can move
			// again.
			if(this.executedPlayer != null)
			{
				if (this.executedPlayer.Alive)
					this.executedPlayer.IsLockedCount--;
				StopButtonMashing(this.keyAttack);
			}
			this.executedPlayer = null;
			this.IsLocking = false;
			
			// Clears locks from any executors too. The guard in Update and in the branch above
			// then skips taking another one away from a dead victim.
			this.IsLockedCount = 0;
			this.Alive = false;
			this.velocity.Y = 0;
			this.CanPickupItemGuiElement = false;
		}

		public void Respawn(bool _immediate = true)
		{
			if ( Alive )
			{
				return;
			}
			
			// An immediate respawn teleports to the spawn position and plays spawn. Otherwise
			// die_c plays, and Update calls Respawn(true) at die_c frame 13.
			if (_immediate)
			{
				SoundManager.Instance.PlaySound(SoundEvent.Spawn);
				Vector2f spawnPos = playState.GetSpawnPosition(this);
				Set(spawnPos.X, spawnPos.Y);
				this.Alive = true;
				this.PlayAnimation("spawn");

				// A player marked by god dies again straight after spawning, this time by god.
				if(this.MarkedByGodForDeath)
				{
					this.KilledByGod();		
				}
			}
			else
			{
				this.PlayAnimation("die_c");
			}
		}
		#endregion

		#region Collision
		/// <summary>
		/// Prefers any overlapping heart. Otherwise it returns the first overlapping item in item
		/// list order, or null when none overlap.
		/// </summary>
		public Item GetItemAbleToBePickedUp()
		{
			List<Item> overlappingItems = GetItemsAbleToBePickedUp();

			if (overlappingItems == null)
			{
				return null;
			}

			foreach (Item overlappingItem in overlappingItems)
			{
				if (overlappingItem.Type == ItemType.Heart)
				{
					return overlappingItem;
				}
			}
			return overlappingItems[0];
        
		}
		
        
		/// <summary>
		/// Returns null instead of an empty list when no item overlaps, and the caller checks for
		/// that.
		/// </summary>
		private List<Item> GetItemsAbleToBePickedUp()
		{
            List<Item> result = null;
            FloatRect playerCollisionRect = CollisionRect;

            playState.ItemList.ForEach(item =>
            {
                if (item.CollisionRect.Intersects(playerCollisionRect))
                {
                    if (result == null)
                    {
                        result = new List<Item>();
                    }

                    result.Add(item);
                }
            }
           );
            
			return result;
		}
		#endregion
	}
}
