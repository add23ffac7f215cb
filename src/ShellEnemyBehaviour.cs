/*
 * Moves a shell enemy between sleeping, chasing, path-following, digging and retreating.
 * FixedUpdate reacts to light, distance, ground contact and obstacles by replanning, starting a
 * dig or retreating, while Follow steers the rigidbody toward the point GetDogpoint picks. Paths
 * from CellPathfind are kept with non-positive y, and UpdateNextPoint pops their head into
 * nextPoint, whose setter records the start position that CheckPositionBug compares against.
 * DigBlock and Dig_Common have MapController carve a block into a moving part whose fill
 * opacityAction updates on each Follow call. StopDig then frees the contents, rebuilds neighbours
 * and returns to Follow, and SetStateForce adds each state's side effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using factoryFramework.database;

public class ShellEnemyBehaviour : AbstractEnemyBehaviour
{
	/// <summary>
	/// Set to play the wake-up animation once; Update clears it on the next frame.
	/// </summary>
	public bool wakeUp;

	/// <summary>
	/// Set to play the sleep animation once; Update clears it on the next frame.
	/// </summary>
	public bool sleep;

	public bool dig;

	public Direction testDigDirection;

	/// <summary>
	/// True while CanGo finds no ground under the body; it picks the idle animation and is what
	/// isFlying reports.
	/// </summary>
	private bool flying;

	public EnemyTrigger awakeTrigger;

	/// <summary>
	/// Offset between the body and the GetDogpoint target, computed in Follow and left pointing
	/// toward the target; FixedUpdate reuses the last value as the ray direction when looking for a
	/// wall to dig.
	/// </summary>
	private Vector2 raz;

	public EnemyTrigger AttackTrigger;

	private List<Vector2> _path;

	/// <summary>
	/// Position at the moment nextPoint was last assigned, so CheckPositionBug knows from which
	/// side each axis is approached.
	/// </summary>
	private Vector2 startPointBeforeGoPoint;

	/// <summary>
	/// Position of the block being considered for digging; reset to zero when a dig is refused or
	/// has been set up.
	/// </summary>
	public Vector2 wantedBlock;

	/// <summary>
	/// Block currently being dug; during Dig the target is 0.4 below its position.
	/// </summary>
	public FilledBlockController _digObject;

	private ItemBehaviour _itemInDigObject;

	private GameObject _digMovePart;

	/// <summary>
	/// Blocks returned by MapController.DigBlock whose sub-fill follows dig progress and is cleared
	/// when the moving part is removed.
	/// </summary>
	private List<BlockController> updateWhileList;

	/// <summary>
	/// Blocks returned by MapController.DigBlock that are refreshed once the moving part is
	/// removed.
	/// </summary>
	private List<BlockController> updateAfterList;

	/// <summary>
	/// Set by DigBlock and run on every Follow call in Dig state to update the moving part from the
	/// current position.
	/// </summary>
	private Action opacityAction;

	private MoveBlockBehaviour _digMovePartScript;

	/// <summary>
	/// Seconds since the last pathfind, counted only while not sleeping; starting at 0.6 lets the
	/// first GetPath call (threshold 0.5) run at once.
	/// </summary>
	private float cachedPathCooldown = 0.6f;

	/// <summary>
	/// Zero means no waypoint, which makes GetDogpoint target the player instead.
	/// </summary>
	private Vector2 _nextPoint = Vector2.zero;

	public float speed = 2f;

	public float digSpeed = 0.5f;

	private void OnEnable()
	{
		// Both death and sleep route to OnDeath; OnDisable removes the same handlers so a disabled
		// enemy receives neither event.
		DeathContoller.onDeath += OnDeath;
		SleepController.OnSleep += OnDeath;
	}

	private void OnDisable()
	{
		DeathContoller.onDeath -= OnDeath;
		SleepController.OnSleep -= OnDeath;
	}

	/// <summary>
	/// Only the chasing states retreat here; a dig in progress is handled at the end of StopDig
	/// instead.
	/// </summary>
	private void OnDeath()
	{
		if (state == EnemyState.Follow || state == EnemyState.FollowToCell)
		{
			SetStateForce(EnemyState.GoOut);
		}
	}

	public override void Update()
	{
		base.Update();
		if (state != EnemyState.Sleep)
		{
			cachedPathCooldown += Time.deltaTime;
		}
		if (wakeUp)
		{
			wakeUp = false;
			animator.PlayWakeUpAnim();
		}
		if (sleep)
		{
			sleep = false;
			animator.PlaySleepAnim();
		}
		if (dig)
		{
			dig = false;
		}
	}

	/// <summary>
	/// Wakes only from Sleep while the player is awake and alive; next to an enemy
	/// light it records an achievement and stays asleep.
	/// </summary>
	public override void WakeUp()
	{
		if (Singleton<SleepController>.Instance == null || Singleton<SleepController>.Instance.IsSleeping || Singleton<DeathContoller>.Instance == null || !Singleton<DeathContoller>.Instance.IsAlive || state != EnemyState.Sleep)
		{
			return;
		}
		TutorialController.OnWakeUpEnemy();
		if (Singleton<LightController>.Instance.IsNearEnemyLight(transform.position))
		{
			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1f);
		}
		else
		{
			if (Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping)
			{
				return;
			}
			base.WakeUp();
		}
	}

	private bool CanGo()
	{
		// True when map geometry lies within 0.3 units below the centre of mass, i.e. the enemy is
		// standing.
		return Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, new Vector2(0f, -0.1f), arrRaycastHit2D, 0.3f, _mapLayerMask) > 0;
	}

	private void StartGounding()
	{
		flying = false;
		animator.PlayIdle(false);
	}

	private void StartFly()
	{
		flying = true;
		animator.PlayIdle(flying);
	}

	/// <summary>
	/// Does nothing while going to sleep or biting; otherwise picks a target, advances waypoints,
	/// ends arrivals and sets a fixed-speed velocity toward the target.
	/// </summary>
	public override void Follow()
	{
		if (state == EnemyState.GoToSleep || state == EnemyState.Bite)
		{
			return;
		}
		raz = (Vector2)transform.position - GetDogpoint();
		// An exhausted cell path drops back to plain Follow, so the target becomes the player
		// again.
		if (path != null && !path.Any() && state == EnemyState.FollowToCell)
		{
			state = EnemyState.Follow;
		}
		// Pops the next waypoint once within 0.05 units of the current one or past it on both
		// axes.
		if (path != null && path.Any() && state != EnemyState.Dig && (Mathf.Abs(raz.magnitude) < 0.05f || CheckPositionBug(nextPoint)))
		{
			UpdateNextPoint();
			raz = (Vector2)transform.position - GetDogpoint();
		}
		if (state == EnemyState.Dig && opacityAction != null)
		{
			opacityAction();
		}
		// Arrival is within 0.1 units of the target, or, while digging, having passed the point
		// 0.4 below the dug block.
		if (Mathf.Abs(raz.magnitude) < 0.1f || (state == EnemyState.Dig && CheckPositionBug((Vector2)(_digObject.transform.position + new Vector3(0f, -0.4f)))))
		{
			if (state == EnemyState.GoOut)
			{
				// Retreat ends only when the last waypoint, the shell position appended by
				// SetStateForce, is reached.
				if (path != null && !path.Any())
				{
					Rigidbody2D.velocity = Vector2.zero;
					SetStateForce(EnemyState.GoToSleep);
					return;
				}
			}
			else if (state == EnemyState.Dig)
			{
				state = EnemyState.Follow;
				StopDig();
			}
		}
		// From here raz points from the body toward the target, which is the direction FixedUpdate
		// probes for walls.
		raz *= -1f;
		if (state == EnemyState.Follow && !flying && raz.y > 0f && raz.y <= 0f)
		{
			raz.y = 0f;
		}
		// Speed does not depend on distance: raz (3, 4) normalizes to (0.6, 0.8) and at speed 2
		// gives velocity (1.2, 1.6).
		Vector2 velocity = raz;
		velocity.Normalize();
		velocity *= ((state == EnemyState.Dig) ? digSpeed : speed);
		if (Mathf.Abs(velocity.x) < 0.1f && velocity.x > 0.5f)
		{
			Rigidbody2D.velocity = new Vector2(0f, velocity.y);
			return;
		}
		Rigidbody2D.velocity = velocity;
		animator.SetFlip(Rigidbody2D.velocity.x < 0f);
	}

	/// <summary>
	/// Reports true when the body has reached or passed nextPoint on both axes. Each axis uses the
	/// side startPointBeforeGoPoint was on: from start (2, -1) toward point (1, -1), position
	/// (0.98, -1) gives true and (1.2, -1) gives false.
	/// </summary>
	private bool CheckPositionBug(Vector2 nextPoint)
	{
		if (startPointBeforeGoPoint.x >= nextPoint.x)
		{
			if (transform.position.x > nextPoint.x)
			{
				return false;
			}
		}
		else if (transform.position.x < nextPoint.x)
		{
			return false;
		}
		if (startPointBeforeGoPoint.y >= nextPoint.y)
		{
			if (transform.position.y > nextPoint.y)
			{
				return false;
			}
		}
		else if (transform.position.y < nextPoint.y)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs one second after FollowToCell starts; with a clear line to the player the enemy returns
	/// to direct Follow, otherwise it keeps the path.
	/// </summary>
	private void ResetFollowCell()
	{
		if (state == EnemyState.FollowToCell && !CheckObtacle())
		{
			SetStateForce(EnemyState.Follow);
		}
	}

	private void FixedUpdate()
	{
		// The light check runs before the state filter below, so it applies even when the method
		// returns early.
		if ((state == EnemyState.Follow || state == EnemyState.FollowToCell) && Singleton<LightController>.Instance.IsNearEnemyLight(transform.position))
		{
			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1f);
			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1f);
			SetStateForce(EnemyState.GoOut);
		}
		if (state != EnemyState.Follow && state != EnemyState.GoOut && state != EnemyState.FollowToCell)
		{
			return;
		}
		if (flying)
		{
			if (CanGo())
			{
				StartGounding();
			}
		}
		else if (!CanGo())
		{
			StartFly();
		}
		// The chase is abandoned when the dog is above y 0.3 or the player point is 3.3 or more
		// units away.
		if (state == EnemyState.Follow && (DogBehaviour.instance.transform.position.y > 0.3f || ((Vector2)transform.position - GetDogpoint()).magnitude >= 3.3f))
		{
			AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1f);
			SetStateForce(EnemyState.GoOut);
			return;
		}
		bool hasObstacle = CheckObtacle();
		BlockController blockController = CheckDigableWallOnDirection(raz);
		if (hasObstacle && state == EnemyState.Follow)
		{
			// Pushing the cooldown above 0.5 forces GetPath to recompute instead of returning the
			// cached path.
			cachedPathCooldown = 2f;
			List<Vector2> newPath = GetPath(transform.position, Singleton<PlayerController>.Instance.transform.position, withDig: false);
			// Only non-empty paths of at most 15 waypoints are followed; otherwise the code falls
			// through to digging.
			if (newPath != null && newPath.Any() && newPath.Count <= 15)
			{
				path = newPath;
				for (int i = 0; i < path.Count; i++)
				{
					if (path[i].y > 0f)
					{
						path[i] = new Vector2(path[i].x, -path[i].y);
					}
				}
				UpdateNextPoint();
				SetStateForce(EnemyState.FollowToCell);
				Invoke("ResetFollowCell", 1f);
				return;
			}
		}
		// Digs only when the line to the player is blocked and the wall ray hit a block; paths and
		// retreats never dig.
		if (blockController && hasObstacle && state != EnemyState.FollowToCell && state != EnemyState.GoOut)
		{
			if (!blockController.IsDigable)
			{
				return;
			}
			// The larger axis picks the direction: body (3.2, -2.5) and block (4, -2.5) give
			// toBlock (0.8, 0), so Right; blocks above are never dug.
			Vector2 toBlock = ((Vector2)transform.position - blockController.Position) * -1f;
			if (Mathf.Abs(toBlock.x) > Mathf.Abs(toBlock.y))
			{
				if (toBlock.x > 0f)
				{
					DigBlock(Direction.Right, (FilledBlockController)blockController);
				}
				else
				{
					DigBlock(Direction.Left, (FilledBlockController)blockController);
				}
			}
			else if (toBlock.y < 0f)
			{
				DigBlock(Direction.Down, (FilledBlockController)blockController);
			}
		}
	}

	/// <summary>
	/// Throttled: within 0.5 seconds of the last call it returns the stored path unchanged.
	/// Otherwise it overwrites the path field, mirrors positive y to negative, and pops the head
	/// into nextPoint, so the returned list no longer holds that head.
	/// </summary>
	private List<Vector2> GetPath(Vector3 from, Vector3 to, bool withDig, bool fullPath = false)
	{
		if (cachedPathCooldown > 0.5f)
		{
			cachedPathCooldown = 0f;
			path = Singleton<CellPathfind>.Instance.GetPath(from, to, withDig, false);
			if (path != null && path.Count > 1)
			{
				for (int i = 0; i < path.Count; i++)
				{
					if (path[i].y > 0f)
					{
						path[i] = new Vector2(path[i].x, -path[i].y);
					}
				}
			}
			if (path == null || !path.Any())
			{
				// An empty or missing path forces plain Follow toward the player.
				SetStateForce(EnemyState.Follow);
			}
			UpdateNextPoint();
		}
		return path;
	}

	/// <summary>
	/// Returns the block behind the first map collider within distance along dir, or null; whether
	/// it is diggable is left to the caller.
	/// </summary>
	public BlockController CheckDigableWallOnDirection(Vector2 dir, float distance = 0.3f)
	{
		Debug.DrawRay(Rigidbody2D.worldCenterOfMass, dir, Color.green);
		Collider2D collider = Physics2D.Raycast(transform.position, dir, distance, _mapLayerMask).collider;
		if (collider == null)
		{
			return null;
		}
		return collider.GetComponent<BlockController>();
	}

	/// <summary>
	/// Casts three one-unit rays toward the point 0.4 below the player: straight, aimed 0.2 higher
	/// and aimed 0.2 lower. Any hit counts as an obstacle, so geometry farther than one unit is
	/// ignored.
	/// </summary>
	public bool CheckObtacle()
	{
		Vector2 toPlayer = Rigidbody2D.worldCenterOfMass - (Vector2)(Singleton<PlayerController>.Instance.transform.position + new Vector3(0f, -0.4f));
		if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -toPlayer, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
		{
			return true;
		}
		toPlayer.y -= 0.2f;
		if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -toPlayer, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
		{
			return true;
		}
		toPlayer.y += 0.4f;
		if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -toPlayer, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Target order: the point 0.4 below the dug block, then the player point when there is no
	/// waypoint or the state is Follow, else nextPoint. Errors are rethrown as
	/// NullReferenceException with a suffix naming the branch; the dig branch first forces Follow.
	/// </summary>
	private Vector2 GetDogpoint()
	{
		if (state == EnemyState.Dig)
		{
			try
			{
				return _digObject.transform.position + new Vector3(0f, -0.4f);
			}
			catch (Exception e)
			{
				SetStateForce(EnemyState.Follow);
				throw new NullReferenceException(e.Message + "Dig");
			}
		}
		if (nextPoint == Vector2.zero || state == EnemyState.Follow)
		{
			try
			{
				return Singleton<PlayerController>.Instance.transform.position + new Vector3(0f, -0.4f);
			}
			catch (Exception e)
			{
				throw new NullReferenceException(e.Message + "Dog");
			}
		}
		return nextPoint;
	}

	public override void Save(bool full)
	{
		// A partial save is skipped when both the stored and the live state are Sleep.
		if (!full && data.state == EnemyState.Sleep && state == EnemyState.Sleep)
		{
			return;
		}
		data.state = state;
		data.PositionX = transform.position.x;
		data.PositionY = transform.position.y;
		if (full)
		{
			// Only full saves record the shell position as the start position.
			data.StartPositionX = (animator as ShellEnemyAnimator).shellAnimation.transform.position.x;
			data.StartPositionY = (animator as ShellEnemyAnimator).shellAnimation.transform.position.y;
		}
		Singleton<DBController>.Instance.AddObject(data, false);
	}

	/// <summary>
	/// Runs the base state change first, then adds what each new state needs.
	/// </summary>
	public override void SetStateForce(EnemyState state)
	{
		base.SetStateForce(state);
		if (state == EnemyState.GoOut)
		{
			// GoToCell builds the path to the shell; the shell position, with y negated like the
			// other waypoints, is appended as the final waypoint, and the body stays kinematic
			// during the retreat.
			GoToCell(((ShellEnemyAnimator)animator).shellAnimation.transform.position);
			Vector2 shellPoint = ((ShellEnemyAnimator)animator).shellAnimation.transform.position;
			shellPoint.y *= -1f;
			path.Add(shellPoint);
			Rigidbody2D.isKinematic = true;
		}
		if (state == EnemyState.GoToSleep)
		{
			Rigidbody2D.velocity = Vector2.zero;
			animator.PlaySleepAnim();
		}
		if (state == EnemyState.Follow)
		{
			if (flying)
			{
				if (CanGo())
				{
					StartGounding();
				}
			}
			else if (!CanGo())
			{
				StartFly();
			}
			Rigidbody2D.isKinematic = false;
			// Entering Follow with the player already inside the attack trigger attacks at once.
			if (AttackTrigger.PlayerInside)
			{
				Attack();
			}
		}
		// A player still inside the wake trigger wakes the enemy again after 0.1 seconds.
		if (state == EnemyState.Sleep && awakeTrigger.PlayerInside)
		{
			Invoke("WakeUp", 0.1f);
		}
	}

	private List<Vector2> path
	{
		get
		{
			return _path;
		}
		set
		{
			_path = value;
		}
	}

	private Vector2 nextPoint
	{
		get
		{
			return _nextPoint;
		}
		// Every assignment, including zero, first records the current position as the reference
		// for CheckPositionBug.
		set
		{
			SaveStartPointBeforeGoPoint();
			_nextPoint = value;
		}
	}

	private void SaveStartPointBeforeGoPoint()
	{
		startPointBeforeGoPoint = transform.position;
	}

	/// <summary>
	/// Pops the first waypoint into nextPoint, mirroring positive y to negative; a null or empty
	/// path sets zero so the target falls back to the player. Failures are rethrown as
	/// NullReferenceException tagged by step.
	/// </summary>
	private void UpdateNextPoint()
	{
		try
		{
			if (path == null || !path.Any())
			{
				nextPoint = Vector2.zero;
				return;
			}
		}
		catch (Exception e)
		{
			throw new NullReferenceException(e.Message + "Any");
		}
		try
		{
			nextPoint = path[0];
			if (nextPoint.y > 0f)
			{
				nextPoint = new Vector2(nextPoint.x, nextPoint.y * -1f);
			}
		}
		catch (Exception e)
		{
			throw new NullReferenceException(e.Message + "path");
		}
		try
		{
			path.RemoveAt(0);
		}
		catch (Exception e)
		{
			throw new NullReferenceException(e.Message + "remove");
		}
	}

	public virtual void GoToCell(Vector2 cell)
	{
		// The fourth argument is true here, unlike GetPath; a null result becomes an empty list so
		// the later Add and Any calls do not throw.
		path = Singleton<CellPathfind>.Instance.GetPath(transform.position, cell, false, true);
		if (path == null)
		{
			path = new List<Vector2>();
		}
		UpdateNextPoint();
		Rigidbody2D.isKinematic = true;
	}

	private void StopDig()
	{
		DBDataUBlock digElement = null;
		// The cell is taken before the block is destroyed below, using absolute coordinates,
		// because the neighbour update at the end needs it.
		Vector2D digCell = _digObject == null ? null : new Vector2D((int)Mathf.Abs(_digObject.Position.x), (int)Mathf.Abs(_digObject.Position.y));
		animator.EnableHeadAlternative();
		if (_digObject != null)
		{
			if (_digObject.ContainObject != null)
			{
				// Contents are released: boxes wake, items flagged for dig layering disappear and
				// are freed, keys are freed, and other items are handled by their current state.
				BoxBehaviour box = _digObject.ContainObject.GetComponent<BoxBehaviour>();
				if (box != null)
				{
					box.WakeUp();
				}
				ItemBehaviour item = _digObject.ContainObject.GetComponent<ItemBehaviour>();
				if (item != null && item.setItemLayerWhenDig)
				{
					item.Disappear();
					item.SetIsContainedFalse(true, false);
				}
				else if (item != null)
				{
					if (item.state == ItemBehaviour.ItemState.Free)
					{
						item.Disappear();
						item.SetIsContainedFalse(true, false);
					}
					if (item is KeyBehaviour)
					{
						item.SetIsContainedFalse(true, false);
						item.state = ItemBehaviour.ItemState.Free;
					}
					if (item.state == ItemBehaviour.ItemState.Disappeared)
					{
						item.state = ItemBehaviour.ItemState.Free;
						item.SetIsContainedFalse(true, false);
					}
				}
			}
			digElement = _digObject.Element;
			// Digging an enemy block spawns that enemy already following.
			if (EnemiesController.Instance.IsEnemyBlock(_digObject.Position))
			{
				EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
			}
			_digObject.Destroy();
		}
		// The moving part must be removed before the neighbour blocks are rebuilt.
		AutoMove_MovePartCheck();
		BlockController currentBlock = MapController.getBC(transform.position);
		if (currentBlock != null && currentBlock.IsTopDoor)
		{
			(currentBlock as TopBlockController).UpdateHoleSprite();
		}
		Rigidbody2D.isKinematic = false;
		SetStateForce(EnemyState.Follow);
		// Both branches end grounded when ground is below and flying otherwise, re-applying the
		// idle animation either way.
		if (flying)
		{
			if (CanGo())
			{
				StartGounding();
			}
			else
			{
				StartFly();
			}
		}
		else if (!CanGo())
		{
			StartFly();
		}
		else
		{
			StartGounding();
		}
		animator.DisableDigAnim();
		if (digCell != null)
		{
			Singleton<MapController>.Instance.DeleteAndSaveNeightBlocks(digCell.x, digCell.y, 1, digElement);
		}
		// A death or sleep during the dig was ignored by OnDeath, so the retreat starts here.
		if (!Singleton<DeathContoller>.Instance.IsAlive || Singleton<SleepController>.Instance.IsSleeping)
		{
			SetStateForce(EnemyState.GoOut);
		}
	}

	/// <summary>
	/// Does nothing without a moving part; otherwise destroys it, refreshes the after-list,
	/// refreshes only while-list blocks that are now empty, and clears sub-fill on all of them.
	/// </summary>
	public void AutoMove_MovePartCheck()
	{
		if (_digMovePart != null)
		{
			_digMovePartScript.OnForceDestroy();
			UnityEngine.Object.Destroy(_digMovePart);
			_digMovePart = null;
			_digMovePartScript = null;
			if (updateAfterList != null)
			{
				Singleton<MapController>.Instance.UpdateBlocks(updateAfterList);
			}
			if (updateWhileList != null)
			{
				List<BlockController> emptyBlocks = new List<BlockController>();
				foreach (BlockController block in updateWhileList)
				{
					if (block.IsEmpty)
					{
						emptyBlocks.Add(block);
					}
				}
				Singleton<MapController>.Instance.UpdateBlocks(emptyBlocks);
				foreach (BlockController block in updateWhileList)
				{
					block.UnsetSubFill();
				}
			}
		}
	}

	/// <summary>
	/// remaining is the distance left to moveToPosition; the part value rises as it shrinks and
	/// sub-fill falls with it. Total 1, k 1, target 5, current 4.7 gives part 0.7 and sub-fill 0.3.
	/// </summary>
	private void AutoMove_DigOpacity(float totalMove, float moveToPosition, float currentPosition, float totalMoveK)
	{
		float subFill = Mathf.Abs(moveToPosition - currentPosition) * totalMoveK;
		_digMovePartScript.SetMoveBlockValue((totalMove - Mathf.Abs(moveToPosition - currentPosition)) * totalMoveK);
		if (updateWhileList != null)
		{
			foreach (BlockController item in updateWhileList)
			{
				item.UpdateSubFill(subFill);
			}
		}
	}

	public void DigBlock(Direction direction, FilledBlockController block)
	{
		Rigidbody2D.isKinematic = false;
		if (direction == Direction.Right || direction == Direction.Left)
		{
			wantedBlock = block.Position;
			// When EnemiesController.IsBlockDigable returns true for the block, the dig is
			// abandoned and the body is made kinematic.
			if (EnemiesController.Instance.IsBlockDigable(block.Position, false))
			{
				wantedBlock = Vector2.zero;
				Rigidbody2D.isKinematic = true;
				return;
			}
			wantedBlock = block.Position;
			_digObject = block;
			if (_digObject && _digObject.IsDigable)
			{
				Dig_Common(direction);
				// The horizontal target is fixed once: x 3.4 digging right gives round(4.4) = 4.
				float pos = direction != Direction.Right ? Mathf.Round(transform.position.x - 1f) : Mathf.Round(transform.position.x + 1f);
				opacityAction = delegate
				{
					AutoMove_DigOpacity(1f, pos, transform.position.x, 1f);
				};
			}
		}
		if (direction != Direction.Down)
		{
			return;
		}
		wantedBlock = block.Position;
		if (EnemiesController.Instance.IsBlockDigable(block.Position, false))
		{
			wantedBlock = Vector2.zero;
			Rigidbody2D.isKinematic = true;
			return;
		}
		wantedBlock = block.Position;
		_digObject = block;
		if (_digObject && _digObject.IsDigable)
		{
			Dig_Common(Direction.Down);
			float pos = Mathf.Round(transform.position.y - 1f);
			opacityAction = delegate
			{
				AutoMove_DigOpacity(1f, pos, transform.position.y, 1f);
			};
		}
	}

	private void Dig_Common(Direction direction)
	{
		// State becomes Dig before nextPoint is set, so GetDogpoint already targets the block.
		animator.PlayDig(direction != Direction.Down, false);
		SetStateForce(EnemyState.Dig);
		Rigidbody2D.isKinematic = true;
		switch (direction)
		{
		case Direction.Down:
			nextPoint = transform.position - Vector3.up;
			break;
		case Direction.Left:
			nextPoint = transform.position - Vector3.right;
			break;
		case Direction.Right:
			nextPoint = transform.position + Vector3.right;
			break;
		}
		// MapController carves the block, may replace _digObject by reference, and returns the
		// moving part plus both update lists.
		Singleton<MapController>.Instance.DigBlock(ref _digObject, out _itemInDigObject, out _digMovePart, out updateWhileList, out updateAfterList, direction, false, false, false);
		_digMovePartScript = _digMovePart.GetComponent<MoveBlockBehaviour>();
		switch (direction)
		{
		case Direction.Down:
			_digMovePartScript.SetRotation(-1f);
			break;
		case Direction.Left:
			_digMovePartScript.SetScaleX(-1f);
			break;
		}
		// Each empty neighbour of the moving part gets top or bottom anti-cutoff depending on
		// which side it lies.
		foreach (BlockController item in updateWhileList)
		{
			if (!item.IsEmpty)
			{
				continue;
			}
			float offsetX = item.transform.position.x - _digMovePart.transform.position.x;
			float offsetY = item.transform.position.y - _digMovePart.transform.position.y;
			bool horizontal = Mathf.Abs(offsetX) > 0.1f;
			bool vertical = Mathf.Abs(offsetY) > 0.1f;
			if (horizontal)
			{
				if (offsetX < 0f)
				{
					_digMovePartScript.SetAntiCutoffBottom();
				}
				else
				{
					_digMovePartScript.SetAntiCutoffTop();
				}
			}
			else if (vertical)
			{
				if (offsetY > 0f)
				{
					_digMovePartScript.SetAntiCutoffTop();
				}
				else
				{
					_digMovePartScript.SetAntiCutoffBottom();
				}
			}
		}
		// For each side of the dig, an inner border is drawn where neighbour and corner are
		// filled, and fill corners are cleared where the neighbour is empty.
		switch (direction)
		{
		case Direction.Down:
		{
			BlockController sideBlock = MapController.getBC(_digObject.Position - Vector2.right);
			BlockController cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f, 1f));
			if (sideBlock && cornerBlock && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetTopLeftInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetLeftTopFill(false);
			}
			if (sideBlock && !sideBlock.IsEmpty && (cornerBlock == null || cornerBlock.IsEmpty))
			{
				(sideBlock as FilledBlockController).SetRightTopFill(false);
			}
			sideBlock = MapController.getBC(_digObject.Position + Vector2.right);
			cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, 1f));
			if (sideBlock && cornerBlock && !sideBlock.IsEmpty && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetTopRightInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetRightTopFill(false);
			}
			if (sideBlock && !sideBlock.IsEmpty && (cornerBlock == null || cornerBlock.IsEmpty))
			{
				(sideBlock as FilledBlockController).SetLeftTopFill(false);
			}
			break;
		}
		case Direction.Left:
		{
			BlockController sideBlock = MapController.getBC(_digObject.Position + Vector2.up);
			BlockController cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, 1f));
			if (sideBlock && cornerBlock && !sideBlock.IsEmpty && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetLeftTopInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetRightTopFill(false);
			}
			sideBlock = MapController.getBC(_digObject.Position - Vector2.up);
			cornerBlock = MapController.getBC(_digObject.Position + new Vector2(1f, -1f));
			if (sideBlock && cornerBlock && !sideBlock.IsEmpty && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetLeftBottomInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetRightBottomFill(false);
			}
			break;
		}
		case Direction.Right:
		{
			BlockController sideBlock = MapController.getBC(_digObject.Position + Vector2.up);
			BlockController cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f, 1f));
			if (sideBlock && cornerBlock && !sideBlock.IsEmpty && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetLeftTopInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetLeftTopFill(false);
			}
			sideBlock = MapController.getBC(_digObject.Position - Vector2.up);
			cornerBlock = MapController.getBC(_digObject.Position + new Vector2(-1f, -1f));
			if (sideBlock && cornerBlock && !sideBlock.IsEmpty && !cornerBlock.IsEmpty)
			{
				_digMovePartScript.SetLeftBottomInnerBorder();
			}
			if (sideBlock == null || sideBlock.IsEmpty)
			{
				_digObject.SetLeftTopFill(false);
			}
			break;
		}
		}
		wantedBlock = Vector2.zero;
	}

	public void SetStateLoad(EnemyState enemyState)
	{
	}

	public override bool isFlying()
	{
		return flying;
	}

	/// <summary>
	/// Leaves the cell path and runs FixedUpdate at once, so replanning happens now rather than on
	/// the next physics step.
	/// </summary>
	public void UpdatePath()
	{
		if (state == EnemyState.FollowToCell)
		{
			state = EnemyState.Follow;
			FixedUpdate();
		}
	}

	public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam)
	{
		// Clears the zone at the cell, then spawns a sleeping shell enemy there, also passing a
		// point 0.44 below it.
		Singleton<MapController>.Instance.ExplodeZone(0, new Vector2(posX, posY), false, false, null, false, false, false, true);
		EnemiesController.Instance.SpawnShellEnemy(new Vector2(posX, posY), new Vector2(posX, posY - 0.44f), EnemyState.Sleep, new DBDataEnemy
		{
			Type = EnemiesTypes.SHELL
		}, false);
	}
}
