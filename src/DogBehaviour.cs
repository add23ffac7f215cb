/*
 * Controls a player-steered dog in a 2D block map. Touch direction changes arrive through
 * TouchBehaviour.OnDirectionChange into UpdateDogState, which reads the neighbouring blocks
 * (refreshed lazily once per frame through _neighbourBlock) and then starts a dig, a jetpack climb
 * or a jump through a top door, switches to run or idle, or plays a refusal. FixedUpdate drives
 * the Rigidbody2D according to the current MovementState and detects falls and landings. Digs run
 * as coroutines that lock input, move the dog one cell, destroy the block and update the map, then
 * call back to continue or end the dig. Stop requests for sleep, death or a plain stop are kept
 * pending until the dog comes to rest, lands or finishes a dig, and are then resolved in
 * OnStopMethod.
 */
using System.Collections;
using System.Collections.Generic;
using NorbeLor.EnemyObject.Thicket;
using UnityEngine;

/// <summary>
/// Awake publishes one instance through the static field. Most other systems, such as sounds,
/// health, energy, enemies and the map, are reached through their own singletons.
/// </summary>
public class DogBehaviour: ExEvent.EventBehaviour {
	/// <summary>
	/// Event payload for RequestFoodDecrease. It carries only the kind of action and no amount.
	/// </summary>
	public class RequestFoodDecreaseArgs : System.EventArgs {
		public enum RequstType {
			Dig,
			Run,
			Climb
		}
		public RequstType Type;
	}

	/// <summary>
	/// Event payload for RequestHealthDecrease. Value is passed on exactly as given, and the
	/// landing code in FixedUpdate passes a negative number for Drop.
	/// </summary>
	public class RequestHealthDecreaseArgs : System.EventArgs {
		public enum RequstType {
			Drop,		// падение
		}
		public RequstType Type;
		public float Value;
	}

	/// <summary>
	/// Static callback that both dig coroutines call with the integer cell coordinates of the
	/// removed block, after the map has deleted it. It is static and OnDestroy does not clear it.
	/// </summary>
	public static System.Action<int, int> onDigEnd;
	/// <summary>
	/// Set in Awake, so the most recently awakened dog is the one other code reaches.
	/// </summary>
	public static DogBehaviour instance;
	
	public event System.EventHandler<RequestFoodDecreaseArgs> RequestFoodDecrease;

	/// <summary>
	/// Builds the arguments and raises the event only when there are subscribers; otherwise the
	/// request does nothing.
	/// </summary>
	private void DecreaseFood(RequestFoodDecreaseArgs.RequstType type) {
		RequestFoodDecreaseArgs args = new RequestFoodDecreaseArgs() { Type = type };
		if (RequestFoodDecrease != null) {
			RequestFoodDecrease(this, args);
		}
	}

	public event System.EventHandler<RequestHealthDecreaseArgs> RequestHealthDecrease;

	private void DecreaseHealth(RequestHealthDecreaseArgs.RequstType type, float value) {
		RequestHealthDecreaseArgs args = new RequestHealthDecreaseArgs() { Type = type, Value = value };
		if (RequestHealthDecrease != null) {
			RequestHealthDecrease(this, args);
		}
	}

	Rigidbody2D _rigidbody2D = null;

	public Collider2D flycollider;
	public Collider2D otherCollider;
	public GameObject sideDigAnim;
	public GameObject downDigAnim;
	MovementState _state;

	public event System.Action<MovementState> OnStateChange;

	/// <summary>
	/// The setter reads the old value through state before it assigns _state, and that order drives
	/// every transition check below. It raises OnStateChange on every assignment, even when the
	/// value is unchanged. Assigning Run always restarts the run loop sound, even if the dog was
	/// already running.
	/// </summary>
	public MovementState state {
		get { return _state; }
		set {
			// Leaving Climb or ClimbIdle for any other state switches from flycollider back to
			// otherCollider. Entering either climb state from outside does the reverse, so exactly
			// one of the two colliders is active at a time.
			if (state == MovementState.Climb || state == MovementState.ClimbIdle) {
				if (value != MovementState.Climb && value != MovementState.ClimbIdle) {
					flycollider.enabled = false;
					otherCollider.enabled = true;
				}
			}
			if (value == MovementState.Climb || value == MovementState.ClimbIdle) {
				if (state != MovementState.Climb && state != MovementState.ClimbIdle) {
					flycollider.enabled = true;
					otherCollider.enabled = false;
				}
			}
			if (_state != value) {
				// The two conditions together hold only when the old state is Run and the new one
				// is neither Run nor Dig. For example, Run to Idle stops the loop sound, while Run
				// to Dig keeps it, and Dig_Common then switches it to the dig loop.
				if (_state == MovementState.Run || _state == MovementState.Climb || _state == MovementState.Idle || _state == MovementState.JumpDown) {
					if (value != MovementState.Run && _state != MovementState.Climb && _state != MovementState.Idle && value != MovementState.Dig && _state != MovementState.JumpDown) {
						SoundsController.instance.StopIdle();
					}
				}
			}
			_state = value;
			if (OnStateChange != null) {
				OnStateChange(value);
			}
			if (_state == MovementState.Run) {
				SoundsController.instance.PlayIdle(SoundsController.IdleTypes.RUN);
			}
		}
	}

	/// <summary>
	/// One Neighbour per Direction value. Start seeds every key, and RefreshNeighbours overwrites
	/// every key, so keys are never missing once Start has run. Reading this field directly gives
	/// whatever snapshot was taken last.
	/// </summary>
	public readonly Dictionary<Direction, Neighbour> neighbourBlock = new Dictionary<Direction, Neighbour>();

	/// <summary>
	/// Refreshing accessor. The first read after Update clears refreshInCurrentFrame runs the
	/// overlap queries; later reads in the same frame, including several FixedUpdate steps, reuse
	/// that snapshot even if the dog has moved since.
	/// </summary>
	public Dictionary<Direction, Neighbour> _neighbourBlock {
		get {
			if (!refreshInCurrentFrame) {
				RefreshNeighbours();
			}
			return neighbourBlock;
		}
	}

	public Rigidbody2D rigidbody2D {
		get {
			// GetComponent runs on the first access, and the result is cached in _rigidbody2D.
			return _rigidbody2D ?? (_rigidbody2D = GetComponent<Rigidbody2D>());
		}
	}

	public TouchBehaviour touchBehaviour;
	public DogAnimator dogAnimator;
	/// <summary>
	/// The same constant serves two purposes: it is the probe size passed to
	/// Neighbour.OverlapBlock, and it is the speed multiplier MovingX applies to a slowed dog.
	/// </summary>
	public const float overlapCheckDelta = 0.6f;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Drops every subscriber of these three events, so that nothing is invoked on a destroyed dog.
	/// </summary>
	void OnDestroy() {
		OnStateChange = null;
		OnEnterToCellEvent = null;
		OnStop = null;
	}

	/// <summary>
	/// oldDirection and curDirection hold the last input pair that got past the gates in
	/// UpdateDogState. The ignore direction records input that arrived while input was locked, and
	/// OnDigEnd replays it.
	/// </summary>
	Direction oldDirection = Direction.Undefined;
	Direction curDirection = Direction.Undefined;
	Direction _curIgonoreDirection = Direction.Undefined;

	int lastVisitedCellX = int.MinValue;

	/// <summary>
	/// Флаг для игнорирования входных нажатий
	/// </summary>
	public bool _inputIgnore = false;
	/// <summary>
	/// Tolerance in world units for being centred on a cell. For example, x = 3.08 is centred,
	/// since it is 0.08 from 3, while x = 3.15 is not.
	/// </summary>
	const float nearK = 0.1f;

	/// <summary>
	/// Caches the Map layer index used by OnCollisionEnter2D and the rigidbody's starting gravity
	/// scale, which every end of flying or digging restores. It also builds the Map plus Stones
	/// mask used for the neighbour and steering overlaps.
	/// </summary>
	void Start() {
		layerMap = LayerMask.NameToLayer("Map");
		try {
			_gravity = rigidbody2D.gravityScale;
			_mapLayerMask = (1 << LayerMask.NameToLayer("Map")) + (1 << LayerMask.NameToLayer("Stones"));
			_mapLayerMaskGrounded = 18944;
			// Seeding every Direction key means lookups such as _neighbourBlock[Direction.Down]
			// find an entry even before the first refresh.
			foreach (Direction dir in System.Enum.GetValues(typeof(Direction))) {
				neighbourBlock[dir] = new Neighbour();
			}
		} catch (System.Exception) {
			throw;
		}
	}

	private Direction curIgonoreDirection {
		get { return _curIgonoreDirection; }
		set { _curIgonoreDirection = value; }
	}

	/// <summary>
	/// OnStop is wired to OnStopMethod here, so any raise of OnStop, whether from CheckStop,
	/// landing or OnDigEnd, completes a pending StopDog. The method throws when no TouchBehaviour
	/// can be found, since input could never reach the dog.
	/// </summary>
	void OnEnable() {
		OnStop += OnStopMethod;
		if (touchBehaviour == null) {
			touchBehaviour = TouchBehaviour.Instance;
			if (touchBehaviour == null) {
				throw new System.Exception("Touch Behaviour");
			}
		}
		touchBehaviour.OnDirectionChange += this.UpdateState;
		this.OnEnterToCellEvent += OnEnterToCell;
	}

	/// <summary>
	/// Mirrors OnEnable, so a re-enabled dog does not end up subscribed twice.
	/// </summary>
	void OnDisable() {
		if (touchBehaviour != null) {
			touchBehaviour.OnDirectionChange -= this.UpdateState;
		}
		this.OnEnterToCellEvent -= OnEnterToCell;
		OnStop -= OnStopMethod;
	}

	/// <summary>
	/// While this is true, UpdateDogState only records the requested direction and WasFixedUpdate
	/// skips the per-state movement, although fall detection still runs. Dig_Common and AutoMoveX
	/// set it, and OnDigEnd and ForceSleepONDigEnd clear it.
	/// </summary>
	public bool inputIgnore {
		get { return _inputIgnore; }
		set {
			_inputIgnore = value;
		}
	}

	public event System.Action<int> OnEnterToCellEvent;

	/// <summary>
	/// Runs from CheckCenterVisit on every frame the dog's x lies within nearK of a whole number,
	/// so it repeats while the dog stays centred. It acts only at y of 1 or below. A running dog
	/// first triggers any floor-fall block beneath it. Then, when it faces a diggable block
	/// sideways, it starts the dig; when it faces a stone, the state stays Run; and when it faces
	/// any other solid block, it refuses and stops.
	/// </summary>
	public void OnEnterToCell(int i) {
		// копать блоки вниз при заходе в клетку внизу
		if (transform.position.y > 1) {
			return;
		}
		if (state == MovementState.Run) {
			TryFloorFallActive();
		}
		if (state == MovementState.Run) {
			if (curDirection == Direction.Right || curDirection == Direction.Left) {
                if (CheckDig(curDirection)) {
                    wantedBlock = _neighbourBlock[curDirection].BC.Position;
                    StartDig(curDirection);
                } else if (!_neighbourBlock[curDirection].IsEmptyBlockWithoutStoneOrNull) {
                    if (curDirection == Direction.Right || curDirection == Direction.Left) {
                        if (_neighbourBlock[curDirection].Stone != null) {
                            wantedBlock = Vector2.zero;
                            return;
                        }
                    }
                    SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG);
                    dogAnimator.ShowAnimation(curDirection == Direction.Down ? DogAnimations.DontDigDown : DogAnimations.DontDig, (DogAnimations animations) => {
                        dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                    }, curDirection == Direction.Left || curDirection == Direction.UpLeft || curDirection == Direction.DownLeft);
                    state = MovementState.CancelDig;
                    rigidbody2D.velocity = Vector2.zero;
                }
			}
		}
	}

	/// <summary>
	/// Measures the distance from |x| to the nearest whole number, so the check is symmetric for
	/// negative x. For example, x = 4.93 rounds to 5, the difference is 0.07, and the result is
	/// true.
	/// </summary>
	public bool IsCenterInCurrentCell() {
		return Mathf.Abs(Mathf.Abs( Mathf.Round(transform.position.x)) - Mathf.Abs(transform.position.x)) <= nearK;
	}

	/// <summary>
	/// Compares x against the block stored under dir and returns false when that entry has no
	/// block. StartDig passes Direction.Undefined to test against the block recorded for the dog's
	/// own cell.
	/// </summary>
	public bool IsCenterInCurrentCell(Direction dir) {
		if (_neighbourBlock == null || _neighbourBlock[dir].BC == null) {
			return false;
		}
		return Mathf.Abs(transform.position.x - _neighbourBlock[dir].BC.Position.x) <= nearK;
	}

	/// <summary>
	/// Each Update, when the dog is centred, stores the rounded column and raises
	/// OnEnterToCellEvent with it. The event fires on every frame spent centred, so handlers must
	/// tolerate repeats.
	/// </summary>
	void CheckCenterVisit() {
		if (!IsCenterInCurrentCell()) {
			return;
		}
		int i = (int)System.Math.Round(transform.position.x);
		lastVisitedCellX = i;
		if (OnEnterToCellEvent != null) {
			OnEnterToCellEvent(i);
		}
	}

	/// <summary>
	/// Adapter for TouchBehaviour.OnDirectionChange. Unlike JustStopDog, it leaves the open-window
	/// check active.
	/// </summary>
	void UpdateState(Direction oldDir, Direction curDir) {
		UpdateDogState(oldDir, curDir, false);
	}

	/// <summary>
	/// Central input handler, and the order of its gates matters. It checks for open windows
	/// (unless ignoreInterface is set), triggers a floor fall, then checks locked input, death and
	/// sleep in the house, a repeated direction, sleep, and tutorial blocking. Only after all of
	/// these does it store the directions and choose a climb end, a flight, a run or dig, idle or
	/// sleep, or a downward action.
	/// </summary>
	public void UpdateDogState(Direction oldDir, Direction curDir, bool ignoreInterface = false) {
        
        if (!ignoreInterface && InterfaceController.instance.IsAnyWindowsOpened())
        {
        	return;
        }
        TryFloorFallActive();
		// Locked or dying input is not lost: it is written to curIgonoreDirection so OnDigEnd can
		// resume it. A climbing dog is dropped at once.
		if (inputIgnore || (stopDog && stopReason == DogStopReason.Death) || !DeathContoller.Instance.IsAlive
		    || (SleepController.Instance.IsSleeping && SleepController.Instance.IsSleepingHouse)) {
			curIgonoreDirection = curDir;
			if (state == MovementState.Climb) {
				this.EndFly(false);
			}
			return;
		}
		if (oldDir == curDir) {
			return;
		}

		if (SleepController.Instance.IsSleeping) {
			return;
		}

		// A tutorial movement lock cancels an active dig. The refusal sound plays only when the
		// frame tutorial window is not showing.
		if (TutorialController.MovingBlocked()) {
			if (state == MovementState.Dig) {
				state = MovementState.CancelDig;
				SoundsController.instance.StopIdle();
				if (!Singleton<FrameTutorialController>.Instance.window.isActiveAndEnabled) {
					SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG);
				}
				dogAnimator.ShowAnimation(curDirection == Direction.Down ? DogAnimations.DontDigDown : DogAnimations.DontDig, (DogAnimations animations) => {
					dogAnimator.ShowIdle(dogAnimator.FlippedNow());
				}, curDirection == Direction.Left || curDirection == Direction.UpLeft || curDirection == Direction.DownLeft);
			}
			return;
		}

		// The directions are stored only after every gate has passed, so ignored inputs never
		// change curDirection.
		curDirection = curDir;
		oldDirection = oldDir;

		// While climbing, releasing the touch, pointing down or dragging downward ends the flight
		// in a fall. The drop sound plays at most once every 3 seconds, and since dogdropCooldown
		// starts at DateTime.MinValue, the first one plays at once.
		if (state == MovementState.Climb) {
			if (curDir == Direction.Undefined || curDir == Direction.Down || curDir == Direction.DownLeft ||
			    curDir == Direction.DownRight || TouchBehaviour.Instance.delta.normalized.y < 0) {
				if (state == MovementState.Climb && curDir == Direction.Undefined) {
					if ((UnbiasedTime.UtcNow() - dogdropCooldown).TotalSeconds > 3) {
						dogdropCooldown = UnbiasedTime.UtcNow();

						SoundsController.instance.PlaySoundThird(AudioTypes.DOG_DROP);
					}
				}
				this.EndFly(false);
				return;
			}
		}

		// CanFly allows a take-off at any height while falling, and otherwise only at y of 5.66 or
		// below. For example, a dog standing at y = 5.7 cannot take off.
		if (curDir == Direction.Up) {
			if (CanFly()) {
				StartFly();
				return;
			}
		}

		// Airborne dogs ignore the horizontal and down handling below; FallingControl steers them
		// instead.
		if (state == MovementState.Climb || state == MovementState.Fall) {
			return;
		}

		// A horizontal request digs when CheckDig allows it. Otherwise a solid neighbour either
		// lets the dog run (when it is a stone) or, below y 1 and when not empty, ends in a
		// refusal. In all other cases the dog runs, facing left unless the direction is right-ish.
		if (curDir == Direction.Right || curDir == Direction.Left) {
            if (CheckDig(curDir)) {
                StartDig(curDir);
                return;
            }

            if (!_neighbourBlock[curDir].IsEmptyBlockWithoutStoneOrNull) {
                if ((curDir == Direction.Left || curDir == Direction.Right) && _neighbourBlock[curDir].Stone) {
                    // если поднимаемся на блоки и подходим к перешкоде
                } else if (transform.position.y < 1f) {
                    if (!_neighbourBlock[curDir].IsEmpty) {
                        if (IngameTutorial.instance != null) {
                            SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG);

                        }

                        state = MovementState.CancelDig;
                        dogAnimator.ShowAnimation(curDirection == Direction.Down ? DogAnimations.DontDigDown : DogAnimations.DontDig, (DogAnimations animations) => {
                            dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                        }, curDirection == Direction.Left || curDirection == Direction.UpLeft || curDirection == Direction.DownLeft);
                        return;
                    }
                }
            }

            state = MovementState.Run;
			dogAnimator.ShowRun(!(curDir == Direction.Right || curDir == Direction.DownRight || curDir == Direction.UpRight));
		}

		// Releasing the touch, except during JumpDown or CancelDig, either starts the blocked
		// sleep or goes idle. Blocked sleep needs low energy, no finger on the screen and
		// permission from AutoEatController. Horizontal velocity is cleared in both cases.
		if (curDir == Direction.Undefined && state != MovementState.JumpDown && state != MovementState.CancelDig) {

			if (EnergyController.Instance != null && EnergyController.Instance.IsUnderBoundaryValue() && !TouchBehaviour.Instance.IsPressed && AutoEatController.Instance.CanSlowSleep()) {
                SleepController.Instance.StartBlockedSleep();
			} else {
                state = MovementState.Idle;
				dogAnimator.ShowIdle(dogAnimator.FlippedNow());
            }

            rigidbody2D.velocity = Vector2.zero;
		}

		// A down request digs when the block below is diggable, and jumps through the block when
		// it is a top door. When the block below is solid but not diggable, the dog refuses.
		if (curDir == Direction.Down) {
			if (_neighbourBlock[Direction.Down].IsDigable && CheckDig(Direction.Down)) {
				StartDig(Direction.Down);
			} else if (_neighbourBlock[Direction.Down].IsTopDoor) {
				rigidbody2D.gravityScale = _gravity;
				// The door's collider is disabled until the dog drops through. Adjacent top doors
				// to the left and right, checked below, are opened the same way so that a wider
				// hole does not catch the dog.
				_neighbourBlock[Direction.Down].BC.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);
				if (_neighbourBlock.ContainsKey(Direction.DownLeft)) {
					if (_neighbourBlock[Direction.DownLeft].IsTopDoor) {
						// The position comes from the door below, shifted by one column. For
						// example, a door at x = 5 makes the code look up the map block at x = 4.
						Vector2 pos = _neighbourBlock[Direction.Down].BC.Position;
						pos.x--;
						BlockController bc = MapController.getBC(pos);
						if (bc.IsTopDoor) {
							bc.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);
						}
					}
				}
				if (_neighbourBlock.ContainsKey(Direction.DownRight)) {
					if (_neighbourBlock[Direction.DownRight].IsTopDoor) {
						Vector2 pos = _neighbourBlock[Direction.Down].BC.Position;
						pos.x++;
						BlockController bc = MapController.getBC(pos);
						if (bc.IsTopDoor) {
							bc.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);
						}
					}
				}
				rigidbody2D.velocity = Vector2.zero;
				// The small upward push plays the jump-down animation. Its callback then switches
				// to FlyDown and Fall, and the gravity restored above takes over.
				rigidbody2D.AddForce(new Vector3(0, 1, 0) * JumpDownForce);
				state = MovementState.JumpDown;
				SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FLYING_TO_HOLE);
				dogAnimator.ShowAnimation(DogAnimations.JumpDown, (DogAnimations a) => {
					dogAnimator.blocked = false;
					dogAnimator.ShowAnimation(DogAnimations.FlyDown, true);
					state = MovementState.Fall;
				}, dogAnimator.FlippedNow());
			} else if (!_neighbourBlock[Direction.Down].IsEmpty) {
				CancelDig();
			}
		}
	}

	/// <summary>
	/// Refusal that keeps vertical velocity, so a falling dog keeps falling. The animation callback
	/// returns the state to Idle.
	/// </summary>
	void CancelDig() {
		state = MovementState.CancelDig;
		SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG);
		dogAnimator.ShowAnimation(curDirection == Direction.Down ? DogAnimations.DontDigDown : DogAnimations.DontDig, (DogAnimations animations) => {
			dogAnimator.ShowIdle(dogAnimator.FlippedNow());
			state = MovementState.Idle;
		}, dogAnimator.FlippedNow());
		rigidbody2D.velocity = new Vector2(0, rigidbody2D.velocity.y);
	}

	
	/// <summary>
	/// The neighbour-cache flag is cleared first so the first neighbour read this frame sees the
	/// new position. The boost and fall distances both read lastFlyPosition, but they run in
	/// exclusive states.
	/// </summary>
	void Update() {
		refreshInCurrentFrame = false;
		FlyStatistic();
		CheckChangeCell();
		CheckStop();
		CheckCenterVisit();
		FlyFalling();
	}

	/// <summary>
	/// Written in LateUpdate, after all Update movement, so other scripts can read the final
	/// position of the frame.
	/// </summary>
	public static Vector3 DOG_POS_IN_CURRENT_FRAME;

	void LateUpdate() {
		DOG_POS_IN_CURRENT_FRAME = transform.position;
	}
	
	bool refreshInCurrentFrame = false;

	/// <summary>
	/// Auto-moves stop once the dog is within 0.1 units of the target.
	/// </summary>
	const float EpsilonMove = .1f;

	#region DigSpeed

	/// <summary>
	/// DigSpeed also acts as a marker: both coroutines enable the dig-opacity animation only when
	/// the speed they are given equals DigSpeed.
	/// </summary>
	public float DigSpeed;
	public float ClimbSpeed;
	public float JumpDownForce;

	public float moveSpeed = 2;
	public Vector2 moveVector = new Vector2(2, 0);

	#endregion

	/// <summary>
	/// Dig visuals returned by MapController.DigBlock. The moving block piece is destroyed in
	/// AutoMove_MovePartCheck, and the two lists are the blocks redrawn during and after the dig.
	/// </summary>
	GameObject _digMovePart = null;
	MoveBlockBehaviour _digMovePartScript = null;
	List<BlockController> updateWhileList,updateAfterList;
	ItemBehaviour _itemInDigObject = null;
	/// <summary>
	/// The ground probe casts five rays of length 0.45 from 0.06 below the dog: one straight down
	/// and four tilted with x offsets of ±0.25 and ±0.5.
	/// </summary>
	float isGroundedDistance = 0.45f;
	Vector3 isGroundedDirectionLeft = new Vector3(0, -1);
	Vector3 isGroundedDirectionMiddle = new Vector3(0.25f, -1);
	Vector3 isGroundedDirectionMiddle2 = new Vector3(0.5f, -1);
	Vector3 isGroundedDirectionRight = new Vector3(-0.25f, -1);
	Vector3 isGroundedDirectionRight2 = new Vector3(-0.5f, -1);
	/// <summary>
	/// A one-element buffer, because only whether anything was hit matters.
	/// </summary>
	RaycastHit2D[] hits = new RaycastHit2D[1];
	/// <summary>
	/// Distance flown upward in a row. The boost starts above 4 and reaches double speed at 8.
	/// </summary>
	float flyBoostTimer = 0f;
	int currentCellX;
	int currentCellY;
	int layerMap;

	private Vector3 IsGroundedDogPos;
	
	/// <summary>
	/// While climbing, the flight counts as upward when the velocity is within 30 degrees of
	/// straight up and y is below -2. Upward flight adds the distance covered since the last frame
	/// and scales velocity by Lerp with t = (timer - 4) / 4, which Lerp clamps to 0..1. For
	/// example, a timer of 6 gives t 0.5 and 1.5 times the velocity. Any other flight decays the
	/// timer by 20 per second, down to 0.
	/// </summary>
	void FlyStatistic() {
		//флай буст накапливается за непрерывное движение вверх
		if (state == MovementState.Climb) {
			bool up = Mathf.Abs(Vector2.Angle(Vector2.up, rigidbody2D.velocity)) <= 30;
			up = up && transform.position.y < -2;

			if (up) {
				flyBoostTimer += Vector2.Distance(lastFlyPosition, transform.position);
				rigidbody2D.velocity = Vector2.Lerp(rigidbody2D.velocity, rigidbody2D.velocity * 2, (flyBoostTimer -4) / 4);
			}
			else {
				flyBoostTimer -= Time.deltaTime * 20;
				if (flyBoostTimer < 0) {
					flyBoostTimer = 0;
				}
			}
			lastFlyPosition = transform.position;
		}
	}

	/// <summary>
	/// Distance travelled in the current fall. It is reset to 0 in any other state and in
	/// StartFall.
	/// </summary>
	public static float fallTimer { get; private set; }

	void FlyFalling() {
		//Если пёс летит вниз - отсчитываем фэйл
		if (state == MovementState.Fall) {
			fallTimer += Vector2.Distance(lastFlyPosition, transform.position);
			lastFlyPosition = transform.position;
		}
		else {
			fallTimer = 0;
		}
	}
	
	/// <summary>
	/// Notifies EnemiesController when the rounded cell changes on either axis. For example, moving
	/// from x 3.49 to 3.51 changes the cell from 3 to 4. The fields start at 0, so the first frame
	/// notifies unless the dog starts in cell (0, 0).
	/// </summary>
	public void CheckChangeCell() {
		//Проверяем смену ячейки для рефреша движения монстров
		int x = Mathf.RoundToInt(transform.position.x);
		int y = Mathf.RoundToInt(transform.position.y);
		bool changed = false;
		if (currentCellX != x) {
			currentCellX = x;
			changed = true;
		}
		if (currentCellY != y) {
			currentCellY = y;
			changed = true;
		}
		if (changed && EnemiesController.Instance != null) {
			EnemiesController.Instance.OnChangeDogCell();
		}
	}

	private Vector2 stopChecklastVelocity = Vector2.zero;

	public event System.Action OnStop;

	/// <summary>
	/// Fires OnStop on the frame when speed falls from above 0.01 to below 0.01, but not while
	/// falling, because landing raises it itself.
	/// </summary>
	void CheckStop() {
		//триггер для собаки дошедшей до остановки
		if (stopChecklastVelocity.magnitude > 0.01f && rigidbody2D.velocity.magnitude < 0.01f) {
			if (OnStop != null && state != MovementState.Fall) {
				OnStop();
			}
		}
		stopChecklastVelocity = rigidbody2D.velocity;
	}

	private Vector2 lastVelocity = Vector2.zero;

	/// <summary>
	/// A thicket touched at body height, that is with its y above the dog's y minus 0.4, is
	/// destroyed in any state. The remaining checks run only in Fall or Climb, for Map-layer blocks
	/// below y 0.9.
	/// </summary>
	void OnCollisionEnter2D(Collision2D coll) {
		// сбивание пеньков мордой
		var thicket = coll.collider.GetComponent<ThicketBehaviour>();
		if (thicket != null) {
			if (thicket.transform.position.y > transform.position.y - 0.4f) {
				thicket.CorrectDestroy();
				return;
			}
		}
		
		if (state != MovementState.Fall && state != MovementState.Climb) {
			return;
		}
		
		if (coll.collider.gameObject.layer == layerMap) {
			if (coll.collider.gameObject.transform.position.y < 0.9f) {
				DustSpawner.Instance.SpawnDust(coll.contacts[0].point);

				// A ceiling hit counts only after more than 4 units of boost. Hitting near the
				// middle of the block (within 0.61 of its centre) damages only once the boost is 8
				// or more. A hit near an edge damages when the nearer horizontal neighbour of the
				// block struck is empty.
				if (flyBoostTimer > 4) {
					// удар о потолок
					if (coll.contacts[0].point.y > transform.position.y) {
						if (Vector2.Distance(coll.collider.bounds.center, coll.contacts[0].point) < 0.61f) {
							if (flyBoostTimer >= 8) {
								HealthController.Instance.DamageForBoostFlyStop();
							}
							SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG__LANDED);
						} else {
							// Picks the column nearest the contact point, half a unit above it, as
							// the block struck.
							Vector2 pos = coll.contacts[0].point;
							pos.x = Mathf.RoundToInt(pos.x);
							pos.y += 0.5f;
							if (pos.x < coll.contacts[0].point.x) {
								if (coll.contacts[0].point.x - pos.x > pos.x + 1 - coll.contacts[0].point.x) {
									pos.x++;
								}
							}
							BlockController bc = MapController.getBC(pos);
							if (!bc.IsEmpty) {
								BlockController bcLeft = MapController.Instance.GetNeighbour(bc.Position, Direction.Left);
								BlockController bcRight = MapController.Instance.GetNeighbour(bc.Position, Direction.Right);
								if (Vector2.Distance(bcLeft.Position, coll.contacts[0].point) > Vector2.Distance(bcRight.Position, coll.contacts[0].point)) {
									if (bcRight.IsEmpty) {
										HealthController.Instance.DamageForBoostFlyStop();
									}
								} else {
									if (bcLeft.IsEmpty) {
										HealthController.Instance.DamageForBoostFlyStop();
									}
								}
							}
						}
					}
				}
			}
		}
	}

	#region fallControll

	Vector2 lastFlyPosition;

	private Vector3 m_GroundContactNormal;

	/// <summary>
	/// Casts the five rays in order against the grounded mask, and the || operator stops at the
	/// first hit.
	/// </summary>
	bool IsGrounded() {
		IsGroundedDogPos = transform.position;
		IsGroundedDogPos.y -= 0.06f;
		return Physics2D.RaycastNonAlloc((Vector2) IsGroundedDogPos,
				   (Vector2) isGroundedDirectionLeft,
				   this.hits,
				   isGroundedDistance,
				   _mapLayerMaskGrounded) > 0 
				   || Physics2D.RaycastNonAlloc((Vector2) IsGroundedDogPos,
				   (Vector2) isGroundedDirectionMiddle,
				   this.hits,
				   isGroundedDistance,
				   _mapLayerMaskGrounded) > 0
				   || Physics2D.RaycastNonAlloc((Vector2) IsGroundedDogPos,
				   (Vector2) isGroundedDirectionMiddle2,
				   this.hits,
				   isGroundedDistance,
				   _mapLayerMaskGrounded) > 0 
				   || Physics2D.RaycastNonAlloc((Vector2) IsGroundedDogPos,
				   (Vector2) isGroundedDirectionRight2,
				   this.hits,
				   isGroundedDistance,
				   _mapLayerMaskGrounded) > 0
				   || Physics2D.RaycastNonAlloc((Vector2) IsGroundedDogPos,
				   (Vector2) isGroundedDirectionRight,
				   this.hits,
				   isGroundedDistance,
				   _mapLayerMaskGrounded) > 0;
	}

	private float _lastSpeed = 0f;

	/// <summary>
	/// WasFixedUpdate runs first, so a dog that just lost ground is already in Fall here. Landing
	/// needs ground contact and a vertical speed in (-0.01, 0].
	/// </summary>
	void FixedUpdate() {

		WasFixedUpdate();

		if (state == MovementState.Fall) {
			bool landed = false;
			if (IsGrounded()) {
			    if (rigidbody2D.velocity.y > -0.01f) {
			        if (rigidbody2D.velocity.y <= 0) {
			            // удар об землю
			            SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG__LANDED);
			            // уменьшение здоровья
			            int i = Mathf.RoundToInt(Mathf.Abs(_lastSpeed*_lastSpeed / Physics2D.gravity.y));
			            if (i >= 15) {
			                i = 14;
			            }    
			            if (i >= 4 && BuffController.Instance.CanDamageByStopFly()) {
			                DecreaseHealth( RequestHealthDecreaseArgs.RequstType.Drop, -HealthController.Instance.FallDamageForCells[i]);
			            }
			            // After landing, a pending stop completes through OnStop. Otherwise a live
			            // dog resumes a held direction by replaying it from Undefined, which
			            // passes the same-direction gate.
			            state = MovementState.Idle;
			            if (inputIgnore) {
			                return;
			            }
			            if (stopDog) {
			                if (OnStop != null) {
			                    OnStop();
			                }
			                return;
			            }
			            if (DeathContoller.Instance.IsAlive) {
			                if (curDirection != Direction.Undefined) {
			                    state = MovementState.Idle;
			                    UpdateState(Direction.Undefined, curDirection);
			                } else {
			                    dogAnimator.ShowIdle(dogAnimator.FlippedNow());
			                }
			            }
			            landed = true;
			        }
			    }
			}
			// Air steering applies only while the finger is down, and not while input is locked or
			// the dog is dying.
			if (!landed) {
				if (inputIgnore || (stopDog && stopReason == DogStopReason.Death)) {
				    return;
				}
				if (TouchBehaviour.Instance.IsPressed) {
					FallingControl();
				}
			}
			// Saved every falling step, so the landing step uses the speed from before the impact
			// cancelled it.
			lastVelocity = rigidbody2D.velocity;
			_lastSpeed = rigidbody2D.velocity.y;
		}
	}

	#endregion
	
	/// <summary>
	/// Fall detection runs even while input is locked. A dynamic body with gravity that sinks
	/// faster than 1 unit per second, with no block below, enters Fall.
	/// </summary>
	void WasFixedUpdate() {

		if (state != MovementState.Fall && !rigidbody2D.isKinematic && rigidbody2D.gravityScale > 0) {
			if (rigidbody2D.velocity.y < -1) {
				if (_neighbourBlock[Direction.Down].IsEmptyOrNull || _neighbourBlock[Direction.Down].BC == null) {
					StartFall(dogAnimator.FlippedNow());
				}
			}
		}

		if (inputIgnore) {
			return;
		}

		switch (state) {
			case MovementState.Idle:
				break;
			case MovementState.Run:
				if (IsMapBorder()) {
					JustStopDog();
					break;
				}
				// Pointing Up while running keeps the earlier heading. For example, Right followed
				// by Up still moves in the +x direction.
				bool positive = curDirection == Direction.Right || curDirection == Direction.UpRight || curDirection == Direction.DownRight;
				if (!positive) {
					if (curDirection == Direction.Up) {
						if (oldDirection == Direction.Right || oldDirection == Direction.UpRight || oldDirection == Direction.DownRight) {
							positive = true;
						}
					}
				}
				MovingX(positive);
				break;
			case MovementState.Climb:
				// A downward drag ends the climb, with the facing taken from the drag; otherwise
				// the jetpack velocity is reapplied every step.
				if (TouchBehaviour.Instance.delta.normalized.y <0) {
					EndFly(true);
				} else {
					Flying();
				}
				break;
			default:
				break;
		}
	}

	#region state method's

	/// <summary>
	/// The body is forced to Dynamic so gravity takes over, for example after a kinematic dig or
	/// forced move.
	/// </summary>
	void StartFall(bool flipped) {
		state = MovementState.Fall;
		dogAnimator.ShowAnimation(DogAnimations.FlyDown, flipped, true);
		rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
		SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FALLING);
		fallTimer = 0;
	}

	/// <summary>
	/// Gravity scale captured in Start. Flying sets gravity to 0, and every end of flight or dig
	/// writes this value back.
	/// </summary>
	public float _gravity;

	/// <summary>
	/// Velocity follows the drag direction when the drag points upward, and is straight up
	/// otherwise, scaled by the same boost factor as FlyStatistic. For example, with ClimbSpeed 3
	/// and input (0.6, 0.8) the velocity is (1.8, 2.4), and a timer of 6 raises it to (2.7, 3.6).
	/// The height is clamped at 5.6.
	/// </summary>
	void Flying() {
		Vector2 speed = new Vector2(0, ClimbSpeed);
		Vector2 inputDirection = TouchBehaviour.Instance.delta.normalized;

		if (inputDirection.y > 0) {
			speed = inputDirection * ClimbSpeed;
		} else {
			speed = new Vector2(0, ClimbSpeed);
		}

		rigidbody2D.gravityScale = 0;
		rigidbody2D.velocity = speed * Mathf.Lerp(1f, 2f, (flyBoostTimer - 4) / 4);

		if (Mathf.Abs(touchBehaviour.delta.normalized.x) > 0.1f) {
			dogAnimator.SetFlip(touchBehaviour.delta.normalized.x < 0);
		}

		if (transform.position.y >= 5.6f) {
			rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, 0);
			transform.position = new Vector3(transform.position.x, 5.6f);
		}
	}

	/// <summary>
	/// Управление в воздухе
	/// </summary>
	void FallingControl() {

		// When a circle of radius 0.4 just below the centre overlaps Map or Stones, horizontal
		// speed is zeroed so the dog does not push into the wall. Otherwise horizontal speed is
		// the drag's x times ClimbSpeed, and vertical speed is kept.
		bool stopX = Physics2D.OverlapCircle(transform.position - new Vector3(0, 0.06f), 0.4f, _mapLayerMask);
		stopX &= Physics2D.OverlapCircle(transform.position - new Vector3(0, 0.06f), 0.4f, _mapLayerMask);

		rigidbody2D.velocity = new Vector2(stopX ? 0 : (touchBehaviour.delta.normalized * ClimbSpeed).x, rigidbody2D.velocity.y);
		if (Mathf.Abs(touchBehaviour.delta.normalized.x) > 0.1f) {
			dogAnimator.SetFlip(touchBehaviour.delta.normalized.x < 0);
		}
	}
	/// <summary>
	/// Horizontal run speed with the sign set by direction, scaled down for a slowed dog and by the
	/// buff multiplier. For example, moveSpeed 2, slowed, with buff 1.5 gives 2 × 0.6 × 1.5 = 1.8.
	/// </summary>
	void MovingX(bool positive) {
		float sp = positive ? moveSpeed : -1 * moveSpeed;
		
		if (SlowDogController.IsSlowDog()) {
			sp *= overlapCheckDelta;
		}

		sp *= BuffController.Instance.GetDogSpeed();
		
		rigidbody2D.velocity = new Vector2(sp, rigidbody2D.velocity.y);
	}

    /// <summary>
    /// Start of the climb distance not yet charged. GetClimbFood returns the distance from here to
    /// the last flight position and moves this point up to it.
    /// </summary>
    Vector2 lastFoodFlyCoords;

	/// <summary>
	/// Both distance anchors restart at the take-off point. The reaction sounds are limited to once
	/// every 3 seconds. Entering Climb through the setter also swaps the colliders.
	/// </summary>
	void StartFly() {
        lastFlyPosition = transform.position;
        lastFoodFlyCoords = lastFlyPosition;

		dogAnimator.ShowAnimation(DogAnimations.JetPack, touchBehaviour.delta.normalized.x <= 0, true);

		if ((UnbiasedTime.UtcNow() - dogReactionCooldown).TotalSeconds > 3) {
			dogReactionCooldown = UnbiasedTime.UtcNow();
			
			SoundsController.instance.PlayRandomSound(new[] {
				AudioTypes.DOG_REACTION_2, AudioTypes.DOG_REACTION_3, AudioTypes.DOG_REACTION_4,
			}, false);
			
			SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG_TAKE);
		}

		state = MovementState.Climb;
		flyBoostTimer = 0;

		SoundsController.instance.PlayIdle(SoundsController.IdleTypes.JET_PACK);

		rigidbody2D.velocity = Vector2.zero;

		_lastSpeed = 0f;
	}

	/// <summary>
	/// Keeps a third of the velocity, caps upward speed at 2/3 and drops horizontal speed. For
	/// example, (1.5, 6) becomes (0, 0.667). It then falls, facing the drag direction or the
	/// current facing.
	/// </summary>
	void EndFly(bool touchFlipping) {
		rigidbody2D.gravityScale = _gravity;
		rigidbody2D.isKinematic = false;
		Vector2 newVelocity = rigidbody2D.velocity / 3f;
		if (rigidbody2D.velocity.y > 2f/3f) {
			newVelocity.y = 2f/3f;
		}
		newVelocity.x = 0;
		rigidbody2D.velocity = newVelocity;
		SoundsController.instance.StopIdle();
		StartFall(touchFlipping ? touchBehaviour.delta.normalized.x < 0 : dogAnimator.FlippedNow());
	}

	bool CanFly() {
		if (state == MovementState.Fall) {
			return true;
		}
		if (transform.position.y <= 5.66f) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Called on every input and on every centred cell visit while running, so a floor-fall block
	/// collapses as soon as the dog stands on it.
	/// </summary>
	void TryFloorFallActive() {
		if (_neighbourBlock[Direction.Down].IsFloorFall) {
			_neighbourBlock[Direction.Down].BC.FloorDestroy();
		}
	}

	#region touch Move

	/// <summary>
	/// Returns true only after every global gate passes and the target block qualifies. wantedBlock
	/// is set as a side effect, and it is cleared again when EnemiesController vetoes the block.
	/// </summary>
	bool CheckDig(Direction direction) {
		if (TutorialController.BlockDig()) {
			return false;
		}
		if (!DeathContoller.Instance.IsAlive) {
			return false;
		}

		if (FoodController.Instance.IsUnderBoundaryValue()) {
			return false;
		}

		if (EnergyController.Instance.IsSleepingMode()) {
			return false;
		}
		
		if (InterfaceController.instance.IsAnyWindowsOpened()) {
			return false;
		}
		
		if (stopDog) {
			return false;
		}
		bool thicketUnderGround = _neighbourBlock[Direction.Down].BC != null &&
		                          ThicketBehaviour.ExistsPosition(_neighbourBlock[Direction.Down].BC.Position);
		if (direction == Direction.Left || direction == Direction.Right) {

			if (!_neighbourBlock[direction].IsEmptyBlockWithoutStoneOrNull) {
				if (_neighbourBlock[direction].IsDigable) {
					// если под ногами нет землии(падение не затормошено) или вторая координата блока предполагаемого выкапывания находится где-то далже границы земли вниз, то мы выкапываем блок.
					if (!_neighbourBlock[Direction.Down].IsEmptyOrNull && !thicketUnderGround || _neighbourBlock[direction].BC.Position.y <= MapController.MAP_HEIGTH) {
						wantedBlock = _neighbourBlock[direction].BC.Position;
						if (!_neighbourBlock[Direction.Down].IsEmpty || thicketUnderGround) {
							// Digging proceeds only when EnemiesController.IsBlockDigable returns
							// false for the target position.
							if (!EnemiesController.Instance.IsBlockDigable(_neighbourBlock[direction].BC.Position)) {
								return true;
							} else {
								wantedBlock = Vector2.zero;
							}
						}
					}
				}
			}
		}
		if (direction == Direction.Down) {
            if (_neighbourBlock[Direction.Down].IsDigable && !thicketUnderGround) {
				wantedBlock = _neighbourBlock[direction].BC.Position;
                if (!EnemiesController.Instance.IsBlockDigable(_neighbourBlock[Direction.Down].BC.Position)) {
					return true;
				}else {
					wantedBlock = Vector2.zero;
				}
			}   
		}
		return false;
	}

	/// <summary>
	/// Для обвала: сброс без плавного оформления.
	/// </summary>
	public void ForceSleepONDigEnd() {
		sideDigAnim.SetActive(false);
		downDigAnim.SetActive(false);
		inputIgnore = false;
		rigidbody2D.gravityScale = this._gravity;
		rigidbody2D.isKinematic = false;
		SoundsController.instance.StopSound();
		oldDirection = Direction.Undefined;
		curDirection = Direction.Undefined;
	}

	/// <summary>
	/// A pending death stop is completed here: the dog is set to Idle, OnStop runs FinishDie
	/// through OnStopMethod, and input is locked again. Otherwise the physics are restored and
	/// input is replayed. toIdleState replays a release; otherwise the direction requested during
	/// the dig is replayed. For example, switching from Right to Left mid-dig makes the dog run
	/// left afterwards.
	/// </summary>
	public void OnDigEnd(bool toIdleState) {
		sideDigAnim.SetActive(false);
		downDigAnim.SetActive(false);
		inputIgnore = false;
		if (stopDog && stopReason == DogStopReason.Death) {
			rigidbody2D.gravityScale = this._gravity;
			rigidbody2D.isKinematic = false;
			SoundsController.instance.StopSound();
			UpdateState(curDirection, Direction.Undefined);
			state = MovementState.Idle;
			if (OnStop != null) {
				OnStop();
			}
			inputIgnore = true;
			return;
		}
		rigidbody2D.gravityScale = this._gravity;
		rigidbody2D.isKinematic = false;
		SoundsController.instance.StopSound();
		UpdateState(curDirection, toIdleState ? Direction.Undefined : curIgonoreDirection);
	}

	public FilledBlockController _digObject = null;

	int _mapLayerMask;

	int _mapLayerMaskGrounded;

	/// <summary>
	/// Fear damage is computed once and applied once: a centred down-dig applies it and returns
	/// early, and all other paths apply it at the end.
	/// </summary>
	void StartDig(Direction direction) {

		float fearDamage = ScareController.Instance.GetDigDamage(direction == Direction.Down);

		if (direction == Direction.Right || direction == Direction.Left) {
			_digObject = _neighbourBlock[direction].BC as FilledBlockController;
			if (_digObject != null && _digObject.IsDigable) {
				Dig_Common(direction);

				// The target is the next whole column. For example, x = 3.02 digging Right moves
				// the dog to 4.
				float moveToX = direction == Direction.Right ? Mathf.Round(transform.position.x +1) : Mathf.Round(transform.position.x-1);
				float sign = moveToX > transform.position.x ? DigSpeed : -DigSpeed;
				rigidbody2D.velocity = Vector2.right * sign; // Фикс того, что выкапывание не начинается когда пёс не касается задней стенки блока.
				AutoMoveX(moveToX, DigSpeed, () => {
					if (!TryGoAutoMoveXAgain()) {
						OnDigEnd(false);
					}
				});
			}
		}
		if (direction == Direction.Down) {
			// When the dog is off-centre, it first walks to the column of its own cell with input
			// locked, and StartDigDown runs when the walk finishes.
			if (IsCenterInCurrentCell(Direction.Undefined)) {
				curIgonoreDirection = Direction.Down;
				StartDigDown();

				if (fearDamage > 0) {
					HealthController.Instance.AddHealth(-fearDamage);
				}

				return;
			}
			float moveToX = _neighbourBlock[Direction.Undefined].BC == null ? Mathf.Round(transform.position.x) : _neighbourBlock[Direction.Undefined].BC.Position.x;
			bool flip = moveToX < transform.position.x;
			inputIgnore = true;
			curIgonoreDirection = Direction.Down;
			state = MovementState.Run;
			dogAnimator.ShowRun(flip);
			StartCoroutine(AutoMoveXCoroutine(moveSpeed, moveToX, () =>
			{
				StartDigDown();
			}));
		}

		if (fearDamage > 0) {
			HealthController.Instance.AddHealth(-fearDamage);
		}
	}

	/// <summary>
	/// The target is the next row down. For example, y = -1.05 gives round(-2.17) = -2. The dig is
	/// skipped for a dead dog or a block that cannot be dug.
	/// </summary>
	void StartDigDown() {
		if (!DeathContoller.Instance.IsAlive) {
			return;
		}
		_digObject = _neighbourBlock[Direction.Down].BC as FilledBlockController;
		if (_digObject != null && _digObject.IsDigable) {
			inputIgnore = true;
			state = MovementState.Dig;
			Dig_Common(Direction.Down);
			rigidbody2D.velocity = Vector2.down * DigSpeed;


			float moveToY = Mathf.Round(transform.position.y - 1.12f);
			AutoMoveY(moveToY, () => {
				if (!TryGoAutoMoveYAgain()) {
					OnDigEnd(false);
				}
			});
		}
	}

	#endregion

	#region movement helpers

	public Vector2 wantedBlock = Vector2.zero;
	/// <summary>
	/// One overlap query per Direction value around the current position, using the Map and Stones
	/// mask.
	/// </summary>
	private void RefreshNeighbours() {
		if (refreshInCurrentFrame) {
			return;
		}
		refreshInCurrentFrame = true;
		var keys = System.Enum.GetValues(typeof(Direction));
		foreach (Direction value in keys) {
			neighbourBlock[value] = Neighbour.OverlapBlock(transform.position, value, _mapLayerMask, overlapCheckDelta);
		}
	}

	#endregion

	/// <summary>
	/// Makes the body kinematic and moves it one unit up; it stays kinematic until a fall, flight
	/// end or dig end restores it.
	/// </summary>
	public void ForceFly() {
		rigidbody2D.isKinematic = true;
		transform.position += Vector3.up;
	}

	public void ForceFall() {
		rigidbody2D.isKinematic = true;
		transform.position += Vector3.down;
	}
	
	/// <summary>
	/// Locks input and records the current direction as the one to resume, so that
	/// TryGoAutoMoveXAgain can tell whether the player is still holding it.
	/// </summary>
	public void AutoMoveX(float pos, float speed, System.Action callback = null) {
		inputIgnore = true;
		curIgonoreDirection = curDirection;
		StartCoroutine(AutoMoveXCoroutine(speed, pos, callback));
	}

	/// <summary>
	/// Always moves downward at DigSpeed, and keeps the ignore direction that StartDig set to Down.
	/// </summary>
	public void AutoMoveY(float pos, System.Action callback = null) {
		inputIgnore = true;
		StartCoroutine(AutoMoveYCoroutine(false, DigSpeed, pos, callback));
	}
	
	
	bool IsMapBorder() {
		// Pointing up, the dog runs on the way it ran before.
		Direction heading = curDirection == Direction.Up ? oldDirection : curDirection;
		return ((transform.position.x < 1) && (heading == Direction.Left)) || ((transform.position.x > MapController.MAP_WIDTH -2) && (heading == Direction.Right));
	}

	/// <summary>
	/// positivemove is true when the dog starts to the right of the target. Each physics step
	/// forces the velocity toward the target, and the loop ends within EpsilonMove or once the dog
	/// passes the target. When the start is already within 0.1, the loop is skipped.
	/// </summary>
	IEnumerator AutoMoveXCoroutine(float speed, float pos, System.Action callback) {
		bool positivemove = transform.position.x > pos;
		float totalMoveX = Mathf.Abs(transform.position.x - pos);
		float totalMoveXk = 1 / totalMoveX;
		bool epsilonDelta = totalMoveX > EpsilonMove;
		bool move = epsilonDelta;
		float targetMoveSpeed = pos > transform.position.x ? speed : -speed;
		bool opacityCheck = speed == DigSpeed && _digMovePartScript != null;
		Vector2 targetMoveSpeedV = new Vector2(targetMoveSpeed, 0);
		System.Action opacityAction;
		if (opacityCheck && state == MovementState.Dig) {
			opacityAction = () => { AutoMove_DigOpacity(totalMoveX, pos, transform.position.x, totalMoveXk); };
		} else {
			opacityAction = () => {  };
		}

		if (_digObject != null) {
			BlockController temp = MapController.getBC(_digObject.Position);
			if (temp.IsTopDoor) {
				(temp as TopBlockController).SetHoleEdgeLeft(false);
				(temp as TopBlockController).SetHoleEdgeRight(false);
			}
		}
		while (move) {
			if (!Mathf.Approximately(rigidbody2D.velocity.x, targetMoveSpeed)) {
				rigidbody2D.velocity = targetMoveSpeedV;
			}
			opacityAction.Invoke();
			epsilonDelta = Mathf.Abs(transform.position.x - pos) > EpsilonMove;
			move = epsilonDelta;
			if ((positivemove && pos > transform.position.x) || (!positivemove && pos < transform.position.x)) {
				move = false;
			}
			yield return new WaitForFixedUpdate();
		}

		DBDataUBlock block = null;
		// The coordinates are made absolute and then truncated, so a block at (7, -3) is reported
		// as (7, 3).
		Vector2D deleteBlock = _digObject == null ? null : new Vector2D((int) Mathf.Abs(_digObject.Position.x), (int) Mathf.Abs(_digObject.Position.y));
		if (_digObject) {
			block = _digObject.Element;
			// A contained box is woken up. A contained item may disappear and be released, stops
			// the dog if it is an energy-shown action scroll, and counts toward the dig-item
			// achievement.
			if (_digObject.ContainObject) {
				ItemBehaviour item = _digObject.ContainObject.GetComponent<ItemBehaviour>();
				if (item == null) {
					// особый случай - ящик
					BoxBehaviour box = _digObject.ContainObject.GetComponent<BoxBehaviour>();
					if (box != null) {
						box.WakeUp();
					}
				} else {
					if (item.setItemLayerWhenDig) {
						item.Disappear();
					}
					if (item.state == ItemBehaviour.ItemState.Disappeared || item.state == ItemBehaviour.ItemState.Free) {
						item.SetIsContainedFalse();
					}
					
					if (item.useableItem != null && item.useableItem is ActionScrollBehaviour && item.ShowedByEnergy) {
						JustStopDog();
					}

					AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 1);

				}
			}

			if (EnemiesController.Instance.IsEnemyBlock(_digObject.Position)) {
				EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
			}

			_digObject.gameObject.SetActive(false);

			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);

			_digObject.Destroy();
		}

		rigidbody2D.velocity = Vector2.zero;

		AutoMove_MovePartCheck();
		AutoMove_ItemInDigCheck();
		BlockController currentBlock = _neighbourBlock[Direction.Undefined].BC;
		if (currentBlock != null && currentBlock.IsTopDoor) {
			(currentBlock as TopBlockController).UpdateHoleSprite();
			(currentBlock as TopBlockController).DisableCollider();
		}
		// The map is updated and onDigEnd is raised before the callback, so CheckDig in the
		// continuation sees the new map.
		if (deleteBlock != null) {
			MapController.Instance.DeleteAndSaveNeightBlocks(deleteBlock.x, deleteBlock.y, 1, block);
			if (onDigEnd != null) {
				onDigEnd(deleteBlock.x, deleteBlock.y);
			}
		}

	    if (callback != null) {
	        callback();
	    }
	}

	/// <summary>
	/// Continues only when the direction recorded during the dig still equals the current one,
	/// which means the player kept holding it. If further digging is not possible, it ends the dig
	/// into idle.
	/// </summary>
	bool TryGoAutoMoveXAgain() {
		if (!DeathContoller.Instance.IsAlive) {
			return false;
		}
		if (curIgonoreDirection == curDirection) {
			// продолжаем копать
			if (CheckDig(curDirection)) {
				StartDig(curDirection);
				return true;
			}
			OnDigEnd(true);
			Debug.Log("Не могу продолжать копать");
		}

		return false;
	}

	bool TryGoAutoMoveYAgain() {
		if (!DeathContoller.Instance.IsAlive) {
			return false;
		}
		if (curIgonoreDirection == Direction.Down) {
			// продолжаем копать
			if (CheckDig(Direction.Down)) {
				StartDig(Direction.Down);
				return true;
			}
			OnDigEnd(true);
		}
		return false;
	}

	/// <summary>
	/// Every caller here passes up = false. Starting above y 0.8 adds 0.06 to the speed, which also
	/// makes speed differ from DigSpeed and turns the opacity animation off.
	/// </summary>
	IEnumerator AutoMoveYCoroutine(bool up, float speed, float _moveToY, System.Action callback) {
		float totalMoveY = Mathf.Abs(transform.position.y - _moveToY);
		float totalMoveYk = 1 / totalMoveY;
		bool epsilonDelta = totalMoveY > EpsilonMove;
		bool move = epsilonDelta && ((up && transform.position.y < _moveToY) || (!up && transform.position.y > _moveToY));
		if (transform.position.y > 0.8f) {
			speed += 0.06f;
		}
		float targetSpeed = up ? speed : -speed;
		bool opacityCheck = speed == DigSpeed && _digMovePartScript != null;
		System.Action opacityAction;
		if (opacityCheck) {
			opacityAction = () => { AutoMove_DigOpacity(totalMoveY, _moveToY, transform.position.y, totalMoveYk); };
		} else {
			opacityAction = () => {  };
		}
		BlockController temp = MapController.getBC(_digObject.Position);

		// A top door being dug down shows both hole edges and swaps its shadow for the mask.
		if (temp.IsTopDoor) {
			(temp as TopBlockController).SetHoleEdgeLeft(true);
			(temp as TopBlockController).SetHoleEdgeRight(true);
			
			_digObject.TopShadow.gameObject.SetActive(false);
			_digObject.TopShadowMask.gameObject.SetActive(true);
		}
		Vector2 targetMoveSpeedV = new Vector2(0, targetSpeed);
		while (move) {
			if (!Mathf.Approximately(rigidbody2D.velocity.y, targetSpeed)) {
				// Velocity is applied only below y 1.3, with gravity off.
				if (transform.position.y < 1.3) {
					Vector2 inputDirection = TouchBehaviour.Instance.delta.normalized;
					if (up && inputDirection.y > 0) {
						targetMoveSpeedV = inputDirection * targetSpeed;
					} else {
						targetMoveSpeedV = new Vector2(0, targetSpeed);
					}
					rigidbody2D.gravityScale = 0;
					rigidbody2D.velocity = targetMoveSpeedV;
				}
			}
			opacityAction.Invoke();
			epsilonDelta = Mathf.Abs(transform.position.y - _moveToY) > EpsilonMove;
			bool moveToY = (up && transform.position.y < _moveToY) || (!up && transform.position.y > _moveToY);
			move = epsilonDelta && moveToY;
			if  ((up && _moveToY < transform.position.y) || (!up && _moveToY > transform.position.y)) {
				move = false;
			}

			yield return new WaitForFixedUpdate();
		}
		Vector2D deleteBlock = _digObject == null ? null : new Vector2D((int) Mathf.Abs(_digObject.Position.x), (int) Mathf.Abs(_digObject.Position.y));
		DBDataUBlock element = _digObject.Element;
		if (_digObject) {
			if (_digObject.ContainObject) {
				ItemBehaviour item = _digObject.ContainObject.GetComponent<ItemBehaviour>();
				if (item == null) {
					// особый случай - ящик
					BoxBehaviour box = _digObject.ContainObject.GetComponent<BoxBehaviour>();
					if (box != null) {
						box.WakeUp();
					}
				} else {
					if (item.setItemLayerWhenDig) {
						item.Disappear();
					}
					if (item.state == ItemBehaviour.ItemState.Disappeared || item.state == ItemBehaviour.ItemState.Free) {
						item.SetIsContainedFalse();
					}
					
					if (item.useableItem != null && item.useableItem is ActionScrollBehaviour && item.ShowedByEnergy) {
						JustStopDog();
					}

					AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 1);
				}
			}

			if (EnemiesController.Instance.IsEnemyBlock(_digObject.Position)) {
				EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
			}

			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);

			_digObject.Destroy();
		}

		rigidbody2D.velocity = Vector2.zero;

		AutoMove_MovePartCheck();
		AutoMove_ItemInDigCheck();

		if (temp.IsTopDoor) {
			(temp as TopBlockController).UpdateHoleSprite();
			(temp as TopBlockController).DisableCollider();
		}

		// Here the callback runs before DeleteAndSaveNeightBlocks and onDigEnd, which is the
		// reverse of the horizontal coroutine's order.
		if (callback != null) {
			callback();
		}

		if (deleteBlock != null) {
			MapController.Instance.DeleteAndSaveNeightBlocks(deleteBlock.x, deleteBlock.y, 1, element);
			if (onDigEnd != null) {
				onDigEnd(deleteBlock.x, deleteBlock.y);
			}
		}
	}

	/// <summary>
	/// External hook that leaves CancelDig only; any other state is kept.
	/// </summary>
	public void OnFinishCancelDig() {
		if (state == MovementState.CancelDig) {
			state = MovementState.Idle;
		}
	}

	#endregion

	#region dig compatible

	/// <summary>
	/// The kinematic body stops physics from fighting the scripted dig velocity.
	/// MapController.DigBlock fills _digObject by ref, together with the item, the moving piece and
	/// both update lists.
	/// </summary>
	void Dig_Common(Direction direction) {
		SoundsController.instance.PlayIdle(SoundsController.IdleTypes.DIG);
		inputIgnore = true;
		state = MovementState.Dig;
		if (direction == Direction.Left || direction == Direction.Right) {
			sideDigAnim.SetActive(true);
			sideDigAnim.transform.localScale = new Vector3(direction == Direction.Right ? 1 : -1, 1, 1);
			dogAnimator.ShowAnimation(DogAnimations.Dig, curDirection == Direction.Left, true);
		} else {
			downDigAnim.SetActive(true);
			dogAnimator.ShowAnimation(DogAnimations.DigDown, dogAnimator.FlippedNow(), true);
		}
		rigidbody2D.isKinematic = true;
		MapController.Instance.DigBlock(ref _digObject, out _itemInDigObject, out _digMovePart, out updateWhileList, out updateAfterList, direction);
		_digMovePartScript = _digMovePart.GetComponent<MoveBlockBehaviour>();
		EnemiesController.Instance.OnDogStartDig(_digObject.Position);

		switch (direction) {
			case Direction.Down: {
					_digMovePartScript.SetRotation(-1);
					break;
				}
			case Direction.Left: {
					_digMovePartScript.SetScaleX(-1);
					break;
				}
		}

		// For each empty block in the redraw list, the offset from the moving piece decides which
		// edge gets anti-cutoff. Offsets above 0.1 vertically choose top or bottom, and otherwise
		// the cell one row up is checked for a horizontal offset.
		foreach (BlockController i in updateWhileList) {
			if (i.IsEmpty) {
				float x = i.transform.position.x - _digMovePart.transform.position.x,
					y = i.transform.position.y - _digMovePart.transform.position.y;

				bool blocX = Mathf.Abs(x) > 0.1f,
					blocY = Mathf.Abs(y) > 0.1f;

				if (blocY) {
					if (y > 0) {
						BlockController bc = MapController.getBC(i.Position);
						if (bc == null || bc.IsEmpty) {
							_digMovePartScript.SetAntiCutoffTop();
						}
					} else {
						BlockController bc = MapController.getBC(i.Position);
						if (bc == null || bc.IsEmpty) {
							_digMovePartScript.SetAntiCutoffBottom();
						}
					}
				} else if (blocX) {
					if (x < 0) { // right
						BlockController bc = MapController.getBC(i.Position+Vector2.up);
						if (bc == null || bc.IsEmpty) {
							_digMovePartScript.SetAntiCutoffBottom();
						}
					} else { // left
						BlockController bc = MapController.getBC(i.Position+Vector2.up);
						if (bc == null || bc.IsEmpty) {
							_digMovePartScript.SetAntiCutoffTop();
						}
					}
				}
			}
		}

		BlockController sideBlock;
		BlockController cornerBlock;
		switch (direction) {
			case Direction.Undefined: {
					break;
				}
			case Direction.Up: {
					break;
				}
			// For each side: if both the side and its upper corner are solid, an inner border is
			// drawn; if the side is empty, the dug block's top fill on that side is turned off; if
			// the side is solid but the corner is empty, the side block's facing top fill is
			// turned off.
			case Direction.Down: {
					sideBlock = MapController.getBC(_digObject.Position - Vector2.right);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f,1f));
					if (sideBlock != null && cornerBlock != null && !cornerBlock.IsEmpty && !sideBlock.IsEmpty) {
						_digMovePartScript.SetTopLeftInnerBorder();
					}

					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetLeftTopFill(false);
					}

					if (sideBlock != null && !sideBlock.IsEmpty) {
						if (cornerBlock == null || cornerBlock.IsEmpty) {
							((FilledBlockController)sideBlock).SetRightTopFill(false);
						}
					}
					sideBlock = MapController.getBC(_digObject.Position + Vector2.right);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, 1f));
					if (sideBlock != null && cornerBlock != null && !cornerBlock.IsEmpty && !sideBlock.IsEmpty) {
						_digMovePartScript.SetTopRightInnerBorder();
					}

					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetRightTopFill(false);
					}
					
					if (sideBlock != null && !sideBlock.IsEmpty) {
						if (cornerBlock == null || cornerBlock.IsEmpty) {
							((FilledBlockController)sideBlock).SetLeftTopFill(false);
						}
					}
					break;
				}
			case Direction.Left: {
					sideBlock = MapController.getBC(_digObject.Position + Vector2.up);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, 1f));
					if (sideBlock != null && cornerBlock != null && !sideBlock.IsEmpty && !cornerBlock.IsEmpty) {
						_digMovePartScript.SetLeftTopInnerBorder();
					}

					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetRightTopFill(false);
					}

					sideBlock = MapController.getBC(_digObject.Position - Vector2.up);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, -1f));
					if (sideBlock != null && cornerBlock != null && !sideBlock.IsEmpty && !cornerBlock.IsEmpty) {
						_digMovePartScript.SetLeftBottomInnerBorder();
					}

					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetRightBottomFill(false);
					}
					break;
				}
			case Direction.Right: {
					sideBlock = MapController.getBC(_digObject.Position+Vector2.up);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f,1f));
					if (sideBlock != null && cornerBlock != null && !sideBlock.IsEmpty && !cornerBlock.IsEmpty) {
						_digMovePartScript.SetLeftTopInnerBorder();
					}
					
					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetLeftTopFill(false);
					}
					
					sideBlock = MapController.getBC(_digObject.Position-Vector2.up);
					cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f,-1f));
					if (sideBlock != null && cornerBlock != null && !sideBlock.IsEmpty && !cornerBlock.IsEmpty) {
						_digMovePartScript.SetLeftBottomInnerBorder();
					}
					
					if (sideBlock == null || sideBlock.IsEmpty) {
						_digObject.SetLeftTopFill(false);
					}
					break;
				}
			case Direction.UpRight: {
					break;
				}
			case Direction.UpLeft: {
					break;
				}
			case Direction.DownRight: {
					break;
				}
			case Direction.DownLeft: {
					break;
				}
			default:
				break;
		}

		wantedBlock = Vector2.zero;
	}

	/// <summary>
	/// Remaining fraction equals the distance left divided by the total. For example, total 1 with
	/// 0.3 left gives sub-fill 0.3 and a move-block value of 0.7.
	/// </summary>
	void AutoMove_DigOpacity(float totalMove, float moveToPosition, float currentPosition, float totalMoveK) {
		float opacityProcentAvg = Mathf.Abs(moveToPosition - currentPosition) * totalMoveK;
		_digMovePartScript.SetMoveBlockValue((totalMove - Mathf.Abs(moveToPosition - currentPosition)) * totalMoveK);
		if (updateWhileList != null) {
			foreach (BlockController i in updateWhileList) {
				i.UpdateSubFill(opacityProcentAvg);
			}
		}
	}

	public void AutoMove_DigOpacityForceFill() {
		if (updateWhileList != null) {
			foreach (BlockController i in updateWhileList) {
				i.UpdateSubFill(0);
			}
		}
	}

	/// <summary>
	/// Destroys the moving piece and redraws all after-blocks plus only the empty during-blocks,
	/// then clears the sub-fill on every during-block.
	/// </summary>
	public void AutoMove_MovePartCheck() {
		if (_digMovePart == null) {
			return;
		}
		_digMovePartScript.OnForceDestroy();
		Destroy(_digMovePart);
		_digMovePart = null;
		_digMovePartScript = null;
		if (updateAfterList != null) {
			MapController.Instance.UpdateBlocks(updateAfterList);
		}

		if (updateWhileList != null) {
			List<BlockController> update = new List<BlockController>();
			foreach (BlockController i in updateWhileList) {
				if (i.IsEmpty) {
					update.Add(i);
				}
			}
			MapController.Instance.UpdateBlocks(update);

			foreach (BlockController i in updateWhileList) {
				i.UnsetSubFill();
			}
		}
	}

	public void AutoMove_ItemInDigCheck() {
		if (!_itemInDigObject) {
			return;
		}
		_itemInDigObject = null;
	}

	#endregion

	public bool IsFacingRight() {
		return !dogAnimator.FlippedNow();
	}

	/// <summary>
	/// Above y 0.5 counts as the top surface.
	/// </summary>
	public bool OnTopSurface() {
		return transform.position.y > 0.5f;
	}

	/// <summary>
	/// Pending stop request, resolved by OnStopMethod.
	/// </summary>
	bool stopDog = false;
	DogStopReason stopReason;

	/// <summary>
	/// A repeat of the same reason is ignored, and a pending Death cannot be replaced, while other
	/// reasons overwrite each other. For example, a pending Sleep followed by Just becomes Just.
	/// The stop completes at once only on the ground in Idle or Run, outside a dig and without
	/// forceWaitEvent; otherwise it waits for OnStop.
	/// </summary>
	public void StopDog(DogStopReason reason, bool forceWaitEvent = false) {
		if (stopDog && stopReason == reason) {
			return;
		}
		if (stopDog && stopReason != reason && stopReason == DogStopReason.Death) {
			return;
		}
		stopReason = reason;
		stopDog = true;
		UpdateState(curDirection, Direction.Undefined);
		if (state != MovementState.Dig && !forceWaitEvent && IsGrounded()) {
			if (state == MovementState.Idle || state == MovementState.Run) {
				OnStopMethod();
			}
		}
	}

	public bool InAir() {
		return !IsGrounded();
	}

	/// <summary>
	/// The flag is cleared before dispatch, so a nested OnStop raise, for example through
	/// JustStopDog, returns immediately.
	/// </summary>
	void OnStopMethod() {
		if (!stopDog) {
			return;
		}
		stopDog = false;
		rigidbody2D.velocity = Vector2.zero;
		state = MovementState.Idle;
		switch (stopReason) {
			case DogStopReason.Sleep: {
					SleepController.Instance.FinishBlockedSleep();
					break;
				}
			case DogStopReason.Death: {
					DeathContoller.Instance.FinishDie();
					break;
				}
			case DogStopReason.Just: {
					JustStopDog();
					break;
				}
		}
	}

    public float GetClimbFood() {
        float distance = Vector2.Distance(lastFoodFlyCoords, lastFlyPosition);
        lastFoodFlyCoords = lastFlyPosition;
        return distance;
	}

	/// <summary>
	/// Releases the direction while bypassing the open-window gate.
	/// </summary>
	public void JustStopDog() {
		UpdateDogState(curDirection, Direction.Undefined, true);
	}

	/// <summary>
	/// Completes a pending Just stop at once through OnStopMethod, which idles the dog; other
	/// reasons are left pending.
	/// </summary>
	public void CancelStopDog() {
		if (stopDog && stopReason == DogStopReason.Just) {
			OnStopMethod();
		}
	}
	
	/// <summary>
	/// Both cooldowns start at DateTime.MinValue, so the first drop and reaction sounds play
	/// without waiting.
	/// </summary>
	private System.DateTime dogdropCooldown = System.DateTime.MinValue;
	private System.DateTime dogReactionCooldown = System.DateTime.MinValue;

}
