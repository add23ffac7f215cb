/*
 * LoadOrGenerate sizes the grid from the location, then either rebuilds the saved rows (filling
 * cells without a row as ground and queuing them) or generates every cell and adds its row;
 * afterwards each block is refreshed and the fossils are laid into the blocks. CreateBlock makes
 * each cell's GameObject with its collider and child renderers. A dug block waits in pendingDigs
 * until DeleteAndSave handles it, called through DeleteAndSaveNeightBlocks, FinishPendingDigs or
 * an instant dig. ExplodeZone is a run of instant digs. The grid size and sprite cache are static
 * and reset at each load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds, changes and saves the map. One block per cell (see Map): world x = column, world
/// y = -depth. A new map is made from the location data (all ground, the top rows of a
/// pre-created location open) and written as DBDataUBlock rows; a saved one is rebuilt from them.
/// Digging replaces the block in the grid by an empty one at once (a TopBlockController in the
/// top row); the digger keeps the old block and its moving copy until it has gone through, then
/// DeleteAndSaveNeightBlocks queues the row changes and redraws the neighbours.
/// </summary>
public class MapController : Singleton<MapController>
{
    /// <summary>
    /// Defaults; LoadOrGenerate overwrites both with the location's Width and Height when they are
    /// positive, and the values stay for every later reader.
    /// </summary>
    public static int MAP_WIDTH = 52;
    public static int MAP_HEIGTH = 90;

    /// <summary>
    /// Dig animation controllers, one per 10 cells of depth.
    /// </summary>
    public RuntimeAnimatorController[] digAnimations;
    public GameObject dustPrefab;
    public float dustLifeTime = 1f;
    /// <summary>
    /// Action scrolls put into the ground of saves made before they existed.
    /// </summary>
    public AbstractItem[] scrolls;

    /// <summary>
    /// Sprites by name, shared across scenes and cleared at each LoadOrGenerate because each
    /// location has its own graphic pack.
    /// </summary>
    private static readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// Blocks whose dig has begun but whose row is not yet deleted; FinishPendingDigs saves them as
    /// dug.
    /// </summary>
    private readonly List<FilledBlockController> pendingDigs = new List<FilledBlockController>();
    /// <summary>
    /// Fossil root objects, destroyed at the next LoadDinos.
    /// </summary>
    private readonly List<GameObject> dinos = new List<GameObject>();

    public MapController()
    {
        Singleton<MapController>.Instance = this;
    }

    public static LocationGraphicPack CurrentGraphicPack
    {
        get { return LevelController.currentLevelData == null ? null : LevelController.currentLevelData.graphicPack; }
    }

    public static BlockController getBC(Vector2 pos)
    {
        // Rounds to the nearest cell: (3.4, -2.6) gives column 3, y -3, depth 3.
        return getBC(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), false);
    }

    /// <summary>
    /// y is the world y (cells above the surface give null). withCaching reads the Map grid
    /// directly by depth, so a saved record's positive depth is accepted as well.
    /// </summary>
    public static BlockController getBC(int x, int y, bool withCaching)
    {
        if (Singleton<Map>.Instance == null)
            return null;
        // Absolute value, so y 5 and y -5 both read depth 5.
        if (withCaching)
            return Singleton<Map>.Instance.GetBlockController(x, Mathf.Abs(y));
        // Positive y lies above the surface; y 0 is the top row.
        if (y > 0)
            return null;
        return Singleton<Map>.Instance.GetBlockController(x, -y);
    }

    public BlockController GetNeighbour(Vector2 pos, Direction dir)
    {
        Vector2 p = pos;
        // Each flag present shifts one axis, so a value holding two flags moves diagonally.
        if ((dir & Direction.Right) == Direction.Right) p.x++;
        if ((dir & Direction.Left) == Direction.Left) p.x--;
        if ((dir & Direction.Up) == Direction.Up) p.y++;
        if ((dir & Direction.Down) == Direction.Down) p.y--;
        return getBC(p);
    }

    public static Sprite GetCachedSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        Sprite sprite;
        // A cached sprite that has since been destroyed is looked up again.
        if (spriteCache.TryGetValue(name, out sprite) && sprite != null)
            return sprite;
        LocationGraphicPack pack = CurrentGraphicPack;
        if (pack == null)
            return null;
        // The pack's arrays are searched in this order and the first name match wins.
        sprite = new[] { pack.RoundStones, pack.UndestroyableDropStone, pack.SquareStones, pack.AdminStones, pack.DecorationForBlock, pack.DarkSprites }
            .Where(a => a != null).SelectMany(a => a).FirstOrDefault(s => s != null && s.name == name);
        // Only hits are cached; a missing name is searched again on every call.
        if (sprite != null)
            spriteCache[name] = sprite;
        return sprite;
    }

    public RuntimeAnimatorController GetDigAnimation(int depth)
    {
        if (digAnimations == null || digAnimations.Length == 0)
            return null;
        // One controller per 10 cells of depth, clamped: with 3 controllers depth 25 gives index 2
        // and depth 47 gives 4, clamped to 2.
        return digAnimations[Mathf.Clamp(depth / 10, 0, digAnimations.Length - 1)];
    }

    public void PlayDustAnim(Vector3 pos)
    {
        if (dustPrefab != null)
        {
            // Destroyed after dustLifeTime; the DustSpawner fallback runs only without a prefab.
            GameObject dust = Instantiate(dustPrefab, pos, dustPrefab.transform.rotation) as GameObject;
            dust.SetActive(true);
            Destroy(dust, dustLifeTime);
        }
        else if (Singleton<DustSpawner>.Instance != null)
        {
            Singleton<DustSpawner>.Instance.SpawnDust(pos);
        }
    }

    #region load / generate

    /// <summary>
    /// Rebuilds the saved map of the current location, or makes and writes a new one. The new
    /// rows go into an open transaction that the loader commits with the full save.
    /// </summary>
    public void LoadOrGenerate()
    {
        AbstractLocationData data = LevelController.currentLevelData;
        // The size is set before Clear so the new grid has the location's dimensions.
        if (data != null && data.Width > 0)
            MAP_WIDTH = data.Width;
        if (data != null && data.Height > 0)
            MAP_HEIGTH = data.Height;
        spriteCache.Clear();
        // The old blocks go with Clear, so no pending dig may outlive them.
        pendingDigs.Clear();
        Singleton<Map>.Instance.Clear(MAP_WIDTH, MAP_HEIGTH);

        DBController db = Singleton<DBController>.Instance;
        int level = LevelController.currentLevel;
        bool tutorial = LevelController.ISTutorialStarted();
        List<DBDataUBlock> rows = null;
        // The tutorial never reads saved rows and always generates.
        if (!tutorial && db.GetObjectsAny<DBDataUBlock>(level))
        {
            IEnumerable<DBDataUBlock> saved = db.GetObjects<DBDataUBlock>(level);
            if (saved != null)
                rows = saved.ToList();
        }

        if (rows != null && rows.Count > 0)
        {
            foreach (DBDataUBlock row in rows)
            {
                // Rows may hold depth as a negative world y or a positive depth; both are
                // normalised, and rows outside the grid are skipped.
                int depth = Mathf.Abs(row.PositionY);
                if (row.PositionX < 0 || row.PositionX >= MAP_WIDTH || depth >= MAP_HEIGTH)
                    continue;
                // Normalised here because CreateBlock and later saves read PositionY as a positive
                // depth.
                row.PositionY = depth;
                // If two rows share a cell, the later one is the one left in the grid.
                Singleton<Map>.Instance.Set(row.PositionX, depth, CreateBlock(row));
            }
            // Cells without a row are ground, written at the next save.
            for (int x = 0; x < MAP_WIDTH; x++)
            {
                for (int depth = 0; depth < MAP_HEIGTH; depth++)
                {
                    if (Singleton<Map>.Instance.GetBlockController(x, depth) != null)
                        continue;
                    Singleton<Map>.Instance.Set(x, depth, CreateBlock(NewElement(x, depth, BlockType.FILLED)));
                    // Queued by world position (x, -depth), the form getBC and the change list
                    // use.
                    db.AddToChangeList(new Vector2(x, -depth));
                }
            }
        }
        else
        {
            Generate(data);
            if (!tutorial)
            {
                db.StartTransaction();
                // Every cell's row is added, the open top rows included.
                foreach (BlockController b in Singleton<Map>.Instance.All())
                    db.AddObject<DBDataUBlock>(b.Element);
            }
        }

        // Refresh runs only after every cell of the grid has been set.
        foreach (BlockController b in Singleton<Map>.Instance.All())
            b.Refresh();
        // Fossils come after the blocks because their pieces are attached to filled blocks.
        LoadDinos(data);
    }

    void Generate(AbstractLocationData data)
    {
        PreCreatedLocationData preCreated = data as PreCreatedLocationData;
        // Rows above TopOffset start open; a negative TopOffset counts as 0. TopOffset 3 leaves
        // depths 0, 1 and 2 empty.
        int open = preCreated != null ? Mathf.Max(0, preCreated.TopOffset) : 0;
        for (int x = 0; x < MAP_WIDTH; x++)
        {
            for (int depth = 0; depth < MAP_HEIGTH; depth++)
            {
                BlockType type = depth < open ? BlockType.EMPTY : BlockType.FILLED;
                Singleton<Map>.Instance.Set(x, depth, CreateBlock(NewElement(x, depth, type)));
            }
        }
    }

    /// <summary>
    /// A new pre-created location: puts what its template holds into the cells.
    /// </summary>
    public void PlaceTemplate()
    {
        PreCreatedLocationData data = LevelController.currentLevelData as PreCreatedLocationData;
        if (data == null || data.template == null)
            return;
        // Template depth turns into world y; block is null when the cell is not filled ground.
        foreach (GenerateTemplate.Entry entry in data.template.entries)
        {
            Vector2 cell = new Vector2(entry.x, -entry.depth);
            FilledBlockController block = getBC(cell) as FilledBlockController;
            DropStoneBehaviour roundStone = entry.prefab.GetComponent<DropStoneBehaviour>();
            bool round = roundStone != null;
            ICanBeInTemplate placed = entry.prefab.GetComponent<ICanBeInTemplate>();
            // The prefab's components choose the spawner in this order: stone, box, template
            // object, item; a prefab matching several goes to the first. Undestroyable is passed
            // only for a round stone.
            if (round || entry.prefab.GetComponent<SquareStoneBehaviour>() != null)
                Singleton<StonesController>.Instance.SpawnStone(block, round, false, false, new DBDataStone(), round && roundStone.IsUnDestroy);
            else if (entry.prefab.GetComponent<BoxBehaviour>() != null)
                Singleton<ChestController>.Instance.SpawnBox(cell);
            else if (placed != null)
                placed.Spawn(cell.x, cell.y, entry.spawnParams);
            else if (entry.prefab.GetComponent<ItemBehaviour>() != null)
                Singleton<ItemsController>.Instance.SpawnItem(block, entry.prefab);
        }
    }

    static DBDataUBlock NewElement(int x, int depth, BlockType type)
    {
        // Rows carry the current level; only empty cells are undiggable, and the string fields
        // start empty rather than null.
        return new DBDataUBlock(LevelController.currentLevel)
        {
            PositionX = x,
            PositionY = depth,
            IsDigable = type != BlockType.EMPTY,
            BlockType = type,
            Flags = string.Empty,
            RndSprites = string.Empty
        };
    }

    #endregion

    #region blocks

    BlockController CreateBlock(DBDataUBlock element)
    {
        int x = element.PositionX;
        int depth = element.PositionY;
        bool empty = element.BlockType == BlockType.EMPTY;
        // Filled gets FilledBlockController, empty in the top row TopBlockController, empty below
        // it a plain BlockController.
        bool top = empty && depth == 0;
        LocationGraphicPack pack = CurrentGraphicPack;

        GameObject go = new GameObject((empty ? "Empty_" : "Block_") + x + "_" + depth);
        int mapLayer = LayerMask.NameToLayer("Map");
        // The layer is set only when a "Map" layer exists.
        if (mapLayer >= 0)
            go.layer = mapLayer;
        go.transform.SetParent(Singleton<Map>.Instance.transform);
        // World x is the column and world y is -depth.
        go.transform.position = new Vector3(x, -depth, 0f);

        BlockController block;
        if (!empty)
        {
            FilledBlockController filled = go.AddComponent<FilledBlockController>();
            go.AddComponent<BoxCollider2D>().size = Vector2.one;
            // Four quarter-cell corner overlays, each offset by a quarter cell, all drawn with
            // CornerOut.
            filled.LeftTopFill = Child(go, "LeftTopFill", pack == null ? null : pack.CornerOut, new Vector2(-0.25f, 0.25f));
            filled.RightTopFill = Child(go, "RightTopFill", pack == null ? null : pack.CornerOut, new Vector2(0.25f, 0.25f));
            filled.LeftBottomFill = Child(go, "LeftBottomFill", pack == null ? null : pack.CornerOut, new Vector2(-0.25f, -0.25f));
            filled.RightBottomFill = Child(go, "RightBottomFill", pack == null ? null : pack.CornerOut, new Vector2(0.25f, -0.25f));
            filled.Stones = Child(go, "Stones", null, Vector2.zero);
            filled.Stones.enabled = false;
            // Grass is picked by column, so columns cycle through TopGrassSprites: with 4 sprites
            // column 6 takes sprite 2.
            filled.TopShadow = Child(go, "TopShadow", pack == null ? null : Pick(pack.TopGrassSprites, x), new Vector2(0f, 0.5f));
            filled.TopShadowMask = Child(go, "TopShadowMask", pack == null ? null : pack.leftDigGrass, new Vector2(0f, 0.5f));
            filled.TopShadowMask.enabled = false;
            block = filled;
        }
        else if (top)
        {
            TopBlockController topBlock = go.AddComponent<TopBlockController>();
            BoxCollider2D lid = go.AddComponent<BoxCollider2D>();
            lid.size = new Vector2(1f, 0.1f);
            // A 0.1-high lid at the cell's top edge, spanning y 0.4 to 0.5 of the cell.
            lid.offset = new Vector2(0f, 0.45f);
            topBlock.Lid = lid;
            // The hole itself: the lid closes once the dog has left it upward.
            GameObject hole = new GameObject("Hole");
            hole.layer = go.layer;
            hole.transform.SetParent(go.transform, false);
            // A trigger the size of the cell whose TriggerBehaviour targets the top block.
            hole.AddComponent<BoxCollider2D>().isTrigger = true;
            hole.AddComponent<TriggerBehaviour>().Target = go;
            block = topBlock;
        }
        else
        {
            block = go.AddComponent<BlockController>();
        }

        block.Element = element;
        block.Renderer = go.AddComponent<SpriteRenderer>();
        // Empty cells get no main sprite.
        if (!empty)
            block.Renderer.sprite = LayerSprite(depth);
        block.SubFill = Child(go, "SubFill", pack == null ? null : Pick(pack.SideBorders, 0), Vector2.zero);
        block.SubFill.enabled = false;
        if (top)
            ((TopBlockController)block).LoadFlags();
        return block;
    }

    static SpriteRenderer Child(GameObject parent, string name, Sprite sprite, Vector2 offset)
    {
        GameObject go = new GameObject(name);
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = offset;
        SpriteRenderer r = go.AddComponent<SpriteRenderer>();
        r.sprite = sprite;
        return r;
    }

    static Sprite Pick(Sprite[] sprites, int index)
    {
        if (sprites == null || sprites.Length == 0)
            return null;
        // Abs wraps negative indices too: index -3 with 2 sprites gives 1.
        return sprites[Mathf.Abs(index) % sprites.Length];
    }

    /// <summary>
    /// The ground layer of a depth: colorPositions holds the depths where the next layer starts.
    /// </summary>
    static Sprite LayerSprite(int depth)
    {
        AbstractLocationData data = LevelController.currentLevelData;
        if (data == null || data.layers == null || data.layers.Length == 0)
            return null;
        // Counts the layer starts at or above the depth: with colorPositions {10, 25}, depth 9
        // gives 0, depth 10 gives 1, depth 30 gives 2, then clamped to the last layer.
        int index = data.colorPositions == null ? 0 : data.colorPositions.Count(p => p <= depth);
        GroundLayer layer = data.layers[Mathf.Clamp(index, 0, data.layers.Length - 1)];
        return layer == null || layer.type == null ? null : layer.type.mainSprite;
    }

    public void UpdateBlocks(List<BlockController> blocks)
    {
        if (blocks == null)
            return;
        foreach (BlockController b in blocks)
        {
            if (b != null)
                b.Refresh();
        }
    }

    List<BlockController> Around(Vector2 pos, int radius, bool withCenter)
    {
        List<BlockController> result = new List<BlockController>();
        // A square of (2r+1)² cells; radius 0 with the centre gives only the cell itself. Cells
        // outside the grid are left out.
        for (int dx = -radius; dx <= radius; dx++)
        {
            for (int dy = -radius; dy <= radius; dy++)
            {
                if (!withCenter && dx == 0 && dy == 0)
                    continue;
                BlockController b = getBC(pos + new Vector2(dx, dy));
                if (b != null)
                    result.Add(b);
            }
        }
        return result;
    }

    #endregion

    #region digging

    /// <summary>
    /// Starts digging a block. The grid gets an empty cell in its place now. movePart is the
    /// block's copy that the digger eats away (none when noMovePart); updateWhile holds the new
    /// cell and its side neighbours (sub-fill follows the dig), updateAfter the corner neighbours
    /// (redrawn when the part is gone). With instant the old block is removed and saved at once.
    /// </summary>
    public void DigBlock(ref FilledBlockController block, out ItemBehaviour item, out GameObject movePart, out List<BlockController> updateWhile, out List<BlockController> updateAfter, Direction direction, bool instant = false, bool noMovePart = false, bool sourceIsGeneration = false)
    {
        item = null;
        movePart = null;
        updateWhile = new List<BlockController>();
        updateAfter = new List<BlockController>();
        if (block == null)
            return;

        int x = (int)block.Position.x;
        // Depth comes from the row, which holds a positive depth after load or generation.
        int depth = block.Element.PositionY;
        if (block.ContainObject != null)
            item = block.ContainObject.GetComponent<ItemBehaviour>();

        DBDataUBlock emptyElement = NewElement(x, depth, BlockType.EMPTY);
        BlockController empty = CreateBlock(emptyElement);
        // The grid gets the hole at once, so lookups already see an empty cell while the old block
        // still plays its dig.
        Singleton<Map>.Instance.Set(x, depth, empty);
        empty.Refresh();
        if (empty.IsTopDoor)
            ((TopBlockController)empty).DisableCollider();

        // The new cell first, then up to four side neighbours; corners go to updateAfter, and
        // missing neighbours are skipped.
        updateWhile.Add(empty);
        foreach (Direction side in new[] { Direction.Up, Direction.Down, Direction.Left, Direction.Right })
        {
            BlockController n = GetNeighbour(block.Position, side);
            if (n != null)
                updateWhile.Add(n);
        }
        foreach (Direction corner in new[] { Direction.UpLeft, Direction.UpRight, Direction.DownLeft, Direction.DownRight })
        {
            BlockController n = GetNeighbour(block.Position, corner);
            if (n != null)
                updateAfter.Add(n);
        }

        if (!noMovePart)
        {
            movePart = CreateMovePart(block);
            if (block.Renderer != null)
                block.Renderer.enabled = false;
        }

        if (instant)
        {
            // The row is kept before Destroy so DeleteAndSave can match and delete it; radius 1
            // redraws and queues the ring around the cell.
            DBDataUBlock element = block.Element;
            block.Destroy();
            DeleteAndSave(x, depth, 1, element, sourceIsGeneration);
        }
        else
        {
            pendingDigs.Add(block);
        }
    }

    GameObject CreateMovePart(FilledBlockController block)
    {
        LocationGraphicPack pack = CurrentGraphicPack;
        GameObject go = new GameObject("MoveBlock_" + block.name);
        go.transform.SetParent(Singleton<Map>.Instance.transform);
        go.transform.position = block.transform.position;
        MoveBlockBehaviour part = go.AddComponent<MoveBlockBehaviour>();
        part.Body = Child(go, "Body", block.Renderer == null ? null : block.Renderer.sprite, Vector2.zero);
        Sprite edge = pack == null ? null : pack.CornerEnd;
        Sprite inner = pack == null ? null : pack.CornerLeft;
        part.AntiCutoffTop = Hidden(Child(go, "AntiCutoffTop", edge, new Vector2(0f, 0.5f)));
        part.AntiCutoffBottom = Hidden(Child(go, "AntiCutoffBottom", edge, new Vector2(0f, -0.5f)));
        part.TopLeftInnerBorder = Hidden(Child(go, "TopLeftInnerBorder", inner, new Vector2(-0.5f, 0.5f)));
        part.TopRightInnerBorder = Hidden(Child(go, "TopRightInnerBorder", pack == null ? null : pack.CornerRight, new Vector2(0.5f, 0.5f)));
        part.LeftTopInnerBorder = Hidden(Child(go, "LeftTopInnerBorder", inner, new Vector2(-0.5f, 0.5f)));
        part.LeftBottomInnerBorder = Hidden(Child(go, "LeftBottomInnerBorder", inner, new Vector2(-0.5f, -0.5f)));
        return go;
    }

    static SpriteRenderer Hidden(SpriteRenderer r)
    {
        r.enabled = false;
        return r;
    }

    internal void OnBlockDestroyed(FilledBlockController block)
    {
        // Dropped from the list so FinishPendingDigs does not save it.
        pendingDigs.Remove(block);
    }

    /// <summary>
    /// Saves the blocks still being dug as dug.
    /// </summary>
    internal void FinishPendingDigs()
    {
        // A copy is walked because DeleteAndSave removes from pendingDigs. Radius 0 refreshes and
        // queues only the cell itself.
        foreach (FilledBlockController block in pendingDigs.ToList())
        {
            if (block == null)
                continue;
            DeleteAndSave((int)block.Position.x, block.Element.PositionY, 0, block.Element, false);
        }
    }

    /// <summary>
    /// After a dig: the old row of cell (x, depth) is deleted, the empty cell and its neighbours
    /// within radius are redrawn and queued for saving, the pathfinding grid learns the new hole
    /// and a stone that lost its support starts to fall.
    /// </summary>
    public void DeleteAndSaveNeightBlocks(int x, int y, int radius, DBDataUBlock element)
    {
        // Abs accepts either a world y or a depth.
        DeleteAndSave(x, Mathf.Abs(y), radius, element, false);
    }

    void DeleteAndSave(int x, int depth, int radius, DBDataUBlock element, bool sourceIsGeneration)
    {
        DBController db = Singleton<DBController>.Instance;
        // Drops the entry holding this row, and any destroyed blocks with it.
        pendingDigs.RemoveAll(b => b == null || b.Element == element);
        if (element != null && element.OID > 0)
        {
            // Only rows already stored (OID above 0) are queued for deletion.
            db.AddToDeletableList(element);
        }

        Vector2 pos = new Vector2(x, -depth);
        BlockController cell = getBC(pos);
        // After DigBlock the grid already holds the empty cell, so this acts only while the block
        // with this row still stands in the grid.
        if (cell != null && !cell.IsEmpty && cell.Element == element)
        {
            Singleton<Map>.Instance.Set(x, depth, CreateBlock(NewElement(x, depth, BlockType.EMPTY)));
            Destroy(cell.gameObject);
        }

        List<BlockController> around = Around(pos, radius, true);
        UpdateBlocks(around);
        // The centre and its neighbours are queued by world position.
        foreach (BlockController b in around)
            db.AddToChangeList(b.Position);

        if (Singleton<CellPathfind>.Instance != null)
            Singleton<CellPathfind>.Instance.SetEmpty(x, depth);

        // The cell above may hold a stone that lost its support.
        StoneCheckAndDrop(getBC(pos + Vector2.up), sourceIsGeneration);
    }

    /// <summary>
    /// A round stone in the block falls when the cell below it is open.
    /// </summary>
    public void StoneCheckAndDrop(BlockController bc, bool sourceIsGeneration)
    {
        if (bc == null || bc.IsEmpty || bc.ContainObject == null)
            return;
        DropStoneBehaviour stone = bc.ContainObject.GetComponent<DropStoneBehaviour>();
        if (stone == null || stone.isDroppped)
            return;
        BlockController below = getBC(bc.Position + Vector2.down);
        // A stone falls only onto an open cell; at the bottom edge below is null and it stays.
        if (below != null && below.IsEmpty)
            stone.ShakeAndDrop(sourceIsGeneration);
    }

    /// <summary>
    /// Clears the ground within radius of a cell. destroyMapObjects also destroys what the
    /// blocks hold; keepStones spares blocks holding a stone, onlyDigable the undiggable ones.
    /// </summary>
    public void ExplodeZone(int radius, Vector2 position, bool withDust = false, bool destroyMapObjects = true, Vector3? dustPosition = null, bool withSound = false, bool keepStones = false, bool onlyDigable = false, bool sourceIsGeneration = false)
    {
        // The centre is rounded to a cell before the square is taken.
        Vector2 center = new Vector2(Mathf.Round(position.x), Mathf.Round(position.y));
        foreach (BlockController b in Around(center, radius, true))
        {
            FilledBlockController filled = b as FilledBlockController;
            if (filled == null)
                continue;
            bool stone = filled.ContainType == ContainObjectType.Stone || filled.ContainType == ContainObjectType.CircleStone
                || filled.ContainType == ContainObjectType.AdminStone || filled.ContainType == ContainObjectType.UndigableStone;
            // keepStones spares only blocks still holding their stone object.
            if ((keepStones && stone && filled.ContainObject != null) || (onlyDigable && !filled.IsDigable))
                continue;
            if (destroyMapObjects && filled.ContainObject != null)
                Destroy(filled.ContainObject);
            ItemBehaviour item;
            GameObject part;
            List<BlockController> whileList;
            List<BlockController> afterList;
            // Each block is dug instantly with no move part, deleting and queuing its row right
            // away.
            DigBlock(ref filled, out item, out part, out whileList, out afterList, Direction.Undefined, true, true, sourceIsGeneration);
        }
        if (withDust)
            PlayDustAnim(dustPosition ?? (Vector3)center);
        if (withSound && SoundsController.instance != null)
            SoundsController.instance.PlaySound(AudioTypes.ROCK_FALL);
    }

    #endregion

    #region top row, dinos, scrolls

    /// <summary>
    /// Redraws every hole in the top row and closes the lids no dog is in.
    /// </summary>
    public void UpdateTopCollidersInfo()
    {
        for (int x = 0; x < MAP_WIDTH; x++)
        {
            // Only top-row cells that are holes are handled.
            TopBlockController top = Singleton<Map>.Instance.GetBlockController(x, 0) as TopBlockController;
            if (top == null)
                continue;
            top.UpdateHoleSprite();
            top.UpdateLid();
        }
    }

    /// <summary>
    /// Fossils of the location: each lies at a random cell inside its borders, kept in param
    /// SaveID of the level (IntValue = x, FloatValue = depth). Its pieces sit in the blocks.
    /// </summary>
    void LoadDinos(AbstractLocationData data)
    {
        foreach (GameObject d in dinos)
        {
            if (d != null)
                Destroy(d);
        }
        dinos.Clear();
        placedDinos.Clear();
        if (data == null || data.dinos == null)
            return;
        foreach (DinoData dino in data.dinos)
        {
            if (dino == null)
                continue;
            DBParametrData saved = LevelController.ISTutorialStarted() ? null : Singleton<DBController>.Instance.GetParamData(dino.SaveID, LevelController.currentLevel);
            int x, depth;
            if (saved != null)
            {
                x = saved.IntValue;
                // Depth is stored as a float and cast back.
                depth = (int)saved.FloatValue;
            }
            else
            {
                // Random.Range on ints excludes the maximum, so +1 makes the borders inclusive:
                // borders (3, 7) give 3 to 7.
                x = Random.Range(dino.positionXRandomBorders.x, dino.positionXRandomBorders.y + 1);
                depth = Random.Range(dino.positionYRandomBorders.x, dino.positionYRandomBorders.y + 1);
            }
            GameObject go = new GameObject("Dino_" + dino.SaveID);
            go.transform.SetParent(Singleton<Map>.Instance.transform);
            go.transform.position = new Vector3(x, -depth, 0f);
            DinoPlace place = new DinoPlace { data = dino, x = x, depth = depth };
            placedDinos.Add(place);
            dinos.Add(go);
            int width = Mathf.Max(1, dino.Width);
            for (int i = 0; dino.Dino != null && i < dino.Dino.Length; i++)
            {
                // Pieces are laid row by row, width cells wide: with width 3, piece 4 goes to
                // (x+1, depth+1). Width is at least 1.
                FilledBlockController block = Singleton<Map>.Instance.GetBlockController(x + i % width, depth + i / width) as FilledBlockController;
                // Pieces landing on an open or out-of-grid cell are skipped.
                if (block == null)
                    continue;
                Child(block.gameObject, "Dino", dino.Dino[i], Vector2.zero);
            }
        }
    }

    private class DinoPlace
    {
        public DinoData data;
        public int x;
        public int depth;
    }

    /// <summary>
    /// Positions in use; a fresh random position is kept across loads only once SaveDino writes it.
    /// </summary>
    private readonly List<DinoPlace> placedDinos = new List<DinoPlace>();

    public void SaveDino()
    {
        if (LevelController.ISTutorialStarted())
            return;
        foreach (DinoPlace d in placedDinos)
        {
            // One row per fossil, keyed by its SaveID and the current level; reused when present.
            DBParametrData p = Singleton<DBController>.Instance.GetParamData(d.data.SaveID, LevelController.currentLevel)
                ?? new DBParametrData(d.data.SaveID, LevelController.currentLevel);
            p.IntValue = d.x;
            p.FloatValue = d.depth;
            Singleton<DBController>.Instance.AddObject<DBParametrData>(p);
        }
    }

    /// <summary>
    /// Buries one of each action scroll in a random free ground block.
    /// </summary>
    public void SpawnScrolls()
    {
        if (scrolls == null || scrolls.Length == 0)
            return;
        List<FilledBlockController> blocks = Singleton<ItemsController>.Instance.GetSpawnAbleBlocks(1, MAP_HEIGTH, scrolls.Length);
        // If fewer blocks come back than scrolls, the remaining scrolls are not placed; a null
        // scroll leaves its block unused.
        for (int i = 0; i < scrolls.Length && i < blocks.Count; i++)
        {
            if (scrolls[i] != null)
                Singleton<ItemsController>.Instance.SpawnUseableItemsInBlock(scrolls[i], blocks[i]);
        }
    }

    #endregion
}
