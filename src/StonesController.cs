/*
 * Spawns and tracks the level's stones: round stones that can fall, square stones (plain or admin)
 * set into map blocks, and a decorative strip under the map. Spawned stones go into two lists that
 * Save, TNTDestroy and the Remove methods work on, so a stone must be removed through those
 * methods when it goes away. Load starts the LoadIfPossible coroutine, which rebuilds stones for
 * the current level from the database through SpawnStone and SpawnCircleStoneFree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StonesController : Singleton<StonesController>, ISaveObjectOnPause
{
	public GameObject RoundStone;
	public GameObject SquareStone;
	public GameObject SquareNoDestroyStone;
    public GameObject SquareStoneUnderMap;
    public Sprite[] SquareStoneUnderMapSprites;


	public GameObject stoneParts;

	public Transform StonesUnderMapParent;


	[System.Serializable]
	public enum StoneType 
	{
		Round,
		Square
	}
	/// <summary>
	/// Static layer index set in Awake from the layer named "Spikes"; it stays 0 until an instance
	/// has run Awake.
	/// </summary>
	public static int circleStoneLayer;
    /// <summary>
    /// Each of these three arrays gives, per map column, an index into SquareStoneUnderMapSprites
    /// for one row under the map; SpawnUnderMap reads MAP_WIDTH entries from each.
    /// </summary>
    public int[] stonesUnderGroundOne;
    public int[] stonesUnderGroundTwo;
    public int[] stonesUnderGroundThird;
	/// <summary>
	/// Registries of live stones; the spawn methods add to them and only RemoveRoundStone and
	/// RemoveSquareStone take stones out.
	/// </summary>
	List<DropStoneBehaviour> CircleStonesList = new List<DropStoneBehaviour>();
	List<SquareStoneBehaviour> SquareStonesList = new List<SquareStoneBehaviour>();

	public StonesController()
	{
		Instance = this;
	}


	public List<DropStoneBehaviour> GetCircleStonesList()
	{
		return CircleStonesList;
	}

	public List<SquareStoneBehaviour> GetSquareStonesList()
	{
		return SquareStonesList;
	}

	public void CreateStoneParts(Vector3 pos)
	{
		GameObject go = Instantiate(stoneParts);
		// Integer Random.Range excludes its upper bound, so the debris gets a whole-degree spin
		// from 0 to 359.
		go.transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
		go.SetActive(true);

		go.transform.position = pos;
	}

	public void RemoveSquareStone(SquareStoneBehaviour square)
	{
		SquareStonesList.Remove(square);
	}

	public void RemoveRoundStone(DropStoneBehaviour stone)
	{
		CircleStonesList.Remove(stone);
	}

    protected override void Awake()
    {
        base.Awake();
		circleStoneLayer = LayerMask.NameToLayer("Spikes");
    }

    /// <summary>
    /// Builds three rows under the map's bottom edge, one stone per column; row j sits at y = -j -
    /// MAP_HEIGTH, so a height of 100 puts the rows at -100, -101 and -102. Each stone's first
    /// child gets the main sprite of the level's last layer type.
    /// </summary>
    public void SpawnUnderMap() {
        Sprite groundSprite = LevelController.currentLevelData.layers.LastOrDefault().type.mainSprite;
        for (int j = 0; j < 3; j++) {
            int[] typesUndergroud = null;
            switch (j) {
                case 0:
                    typesUndergroud = stonesUnderGroundOne;
                    break;
                case 1:
                    typesUndergroud = stonesUnderGroundTwo;
                    break;
                case 2:
                    typesUndergroud = stonesUnderGroundThird;
                    break;
            }
            for (int i = 0; i < MapController.MAP_WIDTH; i++) {
                GameObject go = GameObject.Instantiate(SquareStoneUnderMap);
                go.transform.SetParent(StonesUnderMapParent);
                go.GetComponent<SpriteRenderer>().sprite = SquareStoneUnderMapSprites[typesUndergroud[i]];
                go.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = groundSprite;
                go.transform.position = new Vector3(i, (-j - MapController.MAP_HEIGTH));
            }
        }
    }

	/// <summary>
	/// Returns at once when the database has no stones for the current level. Square stones, and
	/// round stones with a non-negative Y, go into the map block at their position; when getBC
	/// finds no block, or the block is not a FilledBlockController, nothing spawns. Round stones
	/// with a negative Y spawn free.
	/// </summary>
	public IEnumerator LoadIfPossible()
	{
		if(!Singleton<DBController>.Instance.GetObjectsAny<DBDataStone>(LevelController.currentLevel))
		{
			yield break;
		}

		var stones = Singleton<DBController>.Instance.GetObjects<DBDataStone>(LevelController.currentLevel);

		int loaded = 0;
		foreach(var stone in stones)
		{
			loaded++;
			// Every tenth stone the coroutine yields once, which Unity treats as a one-frame wait
			// for a plain number, so a large save is spread over frames.
			if (loaded % 10 == 0)
			{
				yield return 94;
			}

			var circle = stone.Circle;
			if (!circle)
			{
				//Square
				BlockController bc = MapController.getBC((int)stone.PositionX, (int)stone.PositionY, true);
				if (bc != null)
				{
					SpawnStone(bc as FilledBlockController, false, stone.IsAdmin, stone.IsFullUndigableAdmin, stone);
				}
			}
			else if (circle)
			{
				if (stone.PositionY < 0)
				{
					SpawnCircleStoneFree(stone.PositionX, stone.PositionY, stone, stone.Sprite, stone.IsUnDestroy);
				}
				else
				{
					BlockController bc = MapController.getBC((int)stone.PositionX, (int)stone.PositionY, true);

					if (bc != null)
					{
						SpawnStone(bc as FilledBlockController, true, false, false, stone, stone.IsUnDestroy);
						Singleton<MapController>.Instance.StoneCheckAndDrop(bc, false);
					}
				}
			}
		}
	}


	/// <summary>
	/// Breaks only round stones that have already dropped, are flagged IsUnDestroy and lie within
	/// 0.45 world units of the blast point.
	/// </summary>
	public void TNTDestroy(Vector2 pos)
	{
		foreach (DropStoneBehaviour c in CircleStonesList)
		{
			if (c.isDroppped && c.IsUnDestroy && Vector3.Distance(c.transform.position, pos) <= 0.45f)
			{
				c.Break();
			}
		}
	}


	/// <summary>
	/// Round stones are saved on every call, square stones only when full is true.
	/// </summary>
	public void Save(bool full = false)
	{
		int count = CircleStonesList.Count + SquareStonesList.Count;
		count = 0;
		foreach (DropStoneBehaviour d in CircleStonesList)
		{
			d.Save(full);
			count++;
		}

		if (full)
		{
			foreach (SquareStoneBehaviour s in SquareStonesList)
			{
				s.Save();
				count++;
			}
		}
	}

	/// <summary>
	/// Picks random diggable, item-free blocks in rows -startY to -endY. A percentage strictly
	/// between 0 and 1 is a share of the area (width 10, rows 5 to 15, 0.2 gives 10*10*0.2 = 20
	/// blocks); above 1 it is a count truncated to int; 0, exactly 1 or a negative value takes
	/// every matching block.
	/// </summary>
	IEnumerable<FilledBlockController> GetSpawnAbleBlocks(int startY, int endY, float percentage)
	{
		int count;
		if (percentage < 1f && percentage > 0f)
		{
			count = (int)(MapController.MAP_WIDTH * (endY - startY) * percentage);
		}
        else if (percentage > 1f)
        {
            count = (int) percentage;
        }
		else
		{
			count = int.MaxValue;
		}

		var blocks = Singleton<Map>.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(),
			(b) => b.IsDigable && !b.IsContainItem);

		// Only the first count slots need shuffling, since only those are taken below, which also
		// stops early when fewer blocks match.
		Shaker.Shake(blocks, count);

		List<FilledBlockController> result = new List<FilledBlockController>();

		for (int i = 0; i < count && i < blocks.Count; i++)
		{
			result.Add(blocks[i]);
		}

		return result;
	}

	/// <summary>
	/// A non-empty sprite name is looked up in the sprite cache; otherwise a random sprite comes
	/// from the pack's undestroyable or normal round-stone set. The stone is registered, put
	/// straight into the drop state and parented to this controller.
	/// </summary>
	public void SpawnCircleStoneFree(float x, float y, DBDataStone stoneData, string spriteName = null, bool isUnDestroy = false)
	{
		var gameObj = Object.Instantiate(RoundStone);

		gameObj.name = RoundStone.name + "_x" + x + "_y" + y;

		gameObj.transform.position = new Vector2(x, y);
		gameObj.SetActive(true);

		var script = gameObj.GetComponent<DropStoneBehaviour>();
		if (string.IsNullOrEmpty(spriteName))
		{
			if (isUnDestroy)
			{
				script.RendererGameObject.sprite = MapController.CurrentGraphicPack.UndestroyableDropStone[Random.Range(0, MapController.CurrentGraphicPack.UndestroyableDropStone.Length)];
			}
			else
			{
				script.RendererGameObject.sprite = MapController.CurrentGraphicPack.RoundStones[Random.Range(0, MapController.CurrentGraphicPack.RoundStones.Length)];
			}
		}
		else
		{
			script.RendererGameObject.sprite = MapController.GetCachedSprite(spriteName);
		}
		script.data = stoneData;
		script.IsUnDestroy = isUnDestroy;

		CircleStonesList.Add(script);

		script.SetToDropState();

		gameObj.transform.parent = this.transform;
	}

	/// <summary>
	/// Marks the block as holding the stone and undiggable, with contain type CircleStone for
	/// round, AdminStone for admin and Stone otherwise; isRound wins over isAdmin, and a null block
	/// spawns nothing.
	/// </summary>
	public void SpawnStone(FilledBlockController blockController, bool isRound, bool isAdmin, bool IsFullUndigableAdmin, DBDataStone stoneData, bool isUnDestroy = false)
	{
		if (blockController == null) return;

		var prefab = isRound ? RoundStone : SquareStone;
		var gameObj = Object.Instantiate(prefab);

		gameObj.name = prefab.name + "_x" + blockController.Position.x + "_y" + blockController.Position.y;

		gameObj.transform.position = blockController.Position;
		gameObj.SetActive(true);

		blockController.ContainObject = gameObj;
		blockController.ContainType = isRound ? ContainObjectType.CircleStone : isAdmin ? ContainObjectType.AdminStone : ContainObjectType.Stone;
		blockController.IsDigable = false;

		if (isRound)
		{
			var script = gameObj.GetComponent<DropStoneBehaviour>();
			script.IsUnDestroy = isUnDestroy;
			if (isUnDestroy)
			{
				script.RendererGameObject.sprite = MapController.CurrentGraphicPack.UndestroyableDropStone[Random.Range(0, MapController.CurrentGraphicPack.UndestroyableDropStone.Length)];
			}
			else
			{
				script.RendererGameObject.sprite = MapController.CurrentGraphicPack.RoundStones[Random.Range(0, MapController.CurrentGraphicPack.RoundStones.Length)];
			}
			script.SetToUndropState();

			CircleStonesList.Add(script);
			script.data = stoneData;
		}
		else if (isAdmin)
		{
			var script = gameObj.GetComponent<SquareStoneBehaviour>();
			script.Sprite.sprite = MapController.CurrentGraphicPack.AdminStones[Random.Range(0, MapController.CurrentGraphicPack.AdminStones.Length)];
			SquareStonesList.Add(script);
			script.isAdmin = true;
			script.IsFullUndigableAdmin = IsFullUndigableAdmin;
			script.data = stoneData;
		}
		else
		{
			var script = gameObj.GetComponent<SquareStoneBehaviour>();
			script.Sprite.sprite = MapController.CurrentGraphicPack.SquareStones[Random.Range(0, MapController.CurrentGraphicPack.SquareStones.Length)];

			SquareStonesList.Add(script);
			script.data = stoneData;
		}

		if (!isRound)
		{
			// Integer Random.Range(1, 4) yields 1 to 3, so squares turn by 90, 180 or 270 degrees.
			float rotate = Random.Range(1, 4);
			gameObj.transform.Rotate(0, 0, rotate * 90f);
		}

		if (isRound)
		{
			// The index range ends at Length - 1, exclusive, so the last decoration entry is never
			// picked.
			blockController.SetStones(
				MapController.CurrentGraphicPack.DecorationForBlock[Random.Range(0, MapController.CurrentGraphicPack.DecorationForBlock.Length - 1)]);
		}

		if (isRound)
		{
			gameObj.transform.parent = this.transform;
		}
		else
		{
			gameObj.transform.parent = this.transform;
		}
	}

	/// <summary>
	/// Calls Save(false), so square stones are left out.
	/// </summary>
	public void NewSave()
	{
		Save(false);
	}

	public void Load()
	{
		StartCoroutine(LoadIfPossible());
	}

}
