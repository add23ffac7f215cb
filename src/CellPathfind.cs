/*
 * Keeps a byte grid of the level's cells and finds routes across it for movers that walk through
 * empty or spike cells and may dig into blocks. InitByLocation allocates the grid, FullUpdateMap
 * fills it from MapController, and SetEmpty clears single cells and raises OnChangeMap. GetPath
 * and GetPathToDigableBlock turn positions into grid cells with y negated, then run FindPath, a
 * best-first search whose open set AddList keeps sorted by straight-line distance to the goal.
 * TryAddPointToPath and CheckNeinghbour decide which neighbours join it, and GetPathForNode walks
 * the CameFrom chain back to the start, shifting points near spikes or ground.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeLor.Spikes;
using ExEvent;
using UnityEngine;

public class CellPathfind : Singleton<CellPathfind> {
    /// <summary>
    /// Raised by SetEmpty with the grid cell (x, positive row) only when that cell actually changed
    /// to empty.
    /// </summary>
    public static Action<IVector2> OnChangeMap;

    /// <summary>
    /// Search node: Position is a grid cell, CameFrom links back toward the start and is what
    /// GetPathForNode follows, and PathLengthFromStart counts steps from the start.
    /// </summary>
    public class PathNode {
        public PathNode nextPathNode {
            get { return _nextPathNode; }
            set {
                // A node may not be linked to itself, so assigning it as its own neighbour throws.
                if (this == value) throw new Exception("Опасность залупывания");
                _nextPathNode = value;
            }
        }

        public PathNode prePathNode {
            get { return _prePathNode; }
            set {
                if (this == value) throw new Exception("Опасность залупывания");
                _prePathNode = value;
            }
        }

        public Vector2 Position { get; set; }
        public int PathLengthFromStart { get; set; }
        public PathNode CameFrom { get; set; }
        public float HeuristicEstimatePathLength { get; set; }
        /// <summary>
        /// AddList orders the open set by HeuristicEstimatePathLength alone, not by this sum.
        /// </summary>
        public float EstimateFullPathLength {
            get { return PathLengthFromStart + HeuristicEstimatePathLength; }
        }

        public PathNode _nextPathNode;
        public PathNode _prePathNode;
    }


    /// <summary>
    /// Indexed [x, row] with row = -mapY; 0 is empty, 1 diggable, 2 solid and not diggable, 3 empty
    /// but holding a spike.
    /// </summary>
    private byte[,] pathfindMap;

    public Vector2 start;
    public Vector2 end;
    public bool withDig;

    public bool search;
    /// <summary>
    /// How far GetPathForNode lowers the row value of a point whose cell has something directly
    /// beneath it.
    /// </summary>
    public float groundMinus = 0.2f;

    public CellPathfind()
    {
        
    }

    protected override void Awake() {
        base.Awake();
        Instance = this;
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation), false)]
    public void InitByLocation(ApplicationEvents.InitByLocation e) {
        // Must run before Init or FullUpdateMap, which write into this array; SetEmpty returns
        // early while it is still null.
        pathfindMap = new byte[MapController.MAP_WIDTH, MapController.MAP_HEIGTH];
    }

    public void Init() {
        FullUpdateMap();
    }

    public void FullUpdateMap() {
        BlockController bc = null;
        for(int i = 0; i < MapController.MAP_WIDTH; i++) {
            for(int j = 0; j < MapController.MAP_HEIGTH; j++) {
                // The map stores rows at negative y, so row j here is read from map y = -j.
                bc = MapController.getBC(i, -j, false);
                if(bc == null || bc.IsEmpty) {
                    // An empty block counts as walkable (0) unless it holds a spike (3); a missing
                    // block also counts as 0.
                    if(bc != null && bc.ContainType == ContainObjectType.Spike) {
                        pathfindMap[i, j] = 3;
                    }
                    else {
                        pathfindMap[i, j] = 0;
                    }
                }
                else if(bc.IsDigable) {
                    pathfindMap[i, j] = 1;
                }
                else {
                    pathfindMap[i, j] = 2;
                }
            }
        }
    }

    /// <summary>
    /// Walks to end without a step limit, then from end digs toward the nearest diggable cell found
    /// in rings around it, and returns both legs joined.
    /// </summary>
    public List<Vector2> GetPathToDigableBlock(Vector2 start, Vector2 end) {
        start = new IVector2(start).GetVector2();
        start.y *= -1;
        end = new IVector2(end).GetVector2();
        end.y *= -1;
        // oneIsEmpty is false here, so this first leg never passes through diggable or solid
        // cells.
        var path = FindPath(pathfindMap, start, end, false, true);
        // Unreachable end gives an empty list, while a missing diggable cell or dig leg gives
        // null.
        if(path == null) return new List<Vector2>();
        var v = GetDigableNeight(end);
        if(v == null) return null;
        // With oneIsEmpty true the search stops at the first diggable cell it touches, which may
        // be nearer than v.
        var list = FindPath(pathfindMap, end, v.Value, true, true);
        if(list == null) return null;
        foreach(var res in list) {
            path.Add(res);
        }
        return path;
    }

    /// <summary>
    /// Scans the square ring at Chebyshev distance range around startCell for a diggable cell
    /// (value 1): top row, then the left and right columns without corners, then the bottom row,
    /// and returns the first hit moved into startCell. For range 0 both row loops test only
    /// startCell itself.
    /// </summary>
    private Vector2D FindDigableCell(Vector2D startCell, int range) {
        //Проверяем верхнюю границу области
        for(int x = -range; x <= range; x++) {
            if(CheckCell(startCell, x, -range, 1)) {
                startCell.x += x;
                startCell.y += -range;
                return startCell;
            }
        }
        //Проверяем левую и правую границы области
        for(int y = -range + 1; y <= range - 1; y++) {
            if(CheckCell(startCell, -range, y, 1)) {
                startCell.x += -range;
                startCell.y += y;
                return startCell;
            }
        }

        for(int y = -range + 1; y <= range - 1; y++) {
            if(CheckCell(startCell, range, y, 1)) {
                startCell.x += range;
                startCell.y += y;
                return startCell;
            }
        }  
        //Проверяем нижнюю границу области
        for(int x = -range; x <= range; x++) {
            if(CheckCell(startCell, x, range, 1)) {
                startCell.x += x;
                startCell.y += range;
                return startCell;
            }
        }
        return null;
    }

    /// <summary>
    /// Offsets outside the grid count as no match; with checkPath set, the matched cell also needs
    /// an empty neighbour.
    /// </summary>
    private bool CheckCell(Vector2D startCell,int xOffset, int yOffset, int value = 1, bool checkPath = false) {
        if(startCell.x + xOffset < 0 || startCell.x + xOffset >= MapController.MAP_WIDTH) return false;
        if(startCell.y + yOffset < 0 || startCell.y + yOffset >= MapController.MAP_HEIGTH) return false;
        return pathfindMap[startCell.x + xOffset, startCell.y + yOffset] == value && (!checkPath || CellHavePathFromNotDown(startCell, xOffset, yOffset));
    }

    /// <summary>
    /// Works on a copy, testing the target cell's right, left, upper (row - 1) and lower (row + 1)
    /// neighbours for value 0.
    /// </summary>
    private bool CellHavePathFromNotDown(Vector2D v, int xOffset, int yOffset) {
        var cell = new Vector2D(v.x, v.y);
        cell.x++;
        if(CheckCell(cell, xOffset, yOffset, 0)) return true;
        cell.x -= 2;
        if(CheckCell(cell, xOffset, yOffset, 0)) return true;
        cell.x++;
        cell.y--;
        if(CheckCell(cell, xOffset, yOffset, 0)) return true;
        cell.y += 2;
        if(CheckCell(cell, xOffset, yOffset, 0)) return true;
        return false;
    }

    private Vector2? GetDigableNeight(Vector2 pos) {
        // Tries rings of growing radius from 0 to 89, so the first hit is the nearest diggable
        // cell by Chebyshev distance, with ties broken by FindDigableCell's scan order.
        for(int i = 0; i < 90; i++) {
            var v = FindDigableCell(new Vector2D((int)pos.x, (int)pos.y), i);
            if(v != null) return new Vector2(v.x, v.y);
        }
        return null;
    }

    public void SetEmpty(int i, int j) {
        // Accepts map y, where rows are negative, and folds it to the positive row used by the
        // grid.
        if(j < 0) j = -j;
        if(pathfindMap == null) return;
        // Records whether the cell was already empty so that OnChangeMap fires only for a real
        // change.
        var old = pathfindMap[i, j] == 0;
        pathfindMap[i, j] = 0;
        if(!old && OnChangeMap != null) OnChangeMap(new IVector2(i, j));
    }

    /// <summary>
    /// Converts to grid cells with y negated and returns null if no route exists; withDig lets the
    /// search end at an adjacent diggable cell.
    /// </summary>
    public List<Vector2> GetPath(Vector2 start, Vector2 end,bool withDig,bool ignoreLimit = false) {
        start = new IVector2(start).GetVector2();
        start.y *= -1;
        end = new IVector2(end).GetVector2();
        end.y *= -1;
        var  path = FindPath(pathfindMap, start, end, withDig,ignoreLimit);
        if(path == null) return path;
		return path;
    }


    /// <summary>
    /// Inserts in ascending HeuristicEstimatePathLength, placing the node after any with an equal
    /// value; so when every heuristic is 0 each node goes last and the list behaves as a FIFO
    /// queue.
    /// </summary>
    public static void AddList(OptimizedPathLinkedList list, PathNode node) {
        if (list.Count == 0) {
            list.AddFirst(node);
        }
        else
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].HeuristicEstimatePathLength > node.HeuristicEstimatePathLength)
                {
                    list.AddBefore(list[i],node);
                    return;
                }
            }
            list.AddLast(node);
        }
    }

    /// <summary>
    /// Goal test for FindPathToDigableBlock: fails on the bottom row or when the cell below (row +
    /// 1) is diggable, and otherwise succeeds if the right or left neighbour is diggable.
    /// </summary>
    private bool CanDigInside(Vector2 pos) {
        if(pos.y + 1 >= MapController.MAP_HEIGTH || pathfindMap[(int)pos.x, (int)pos.y + 1] == 1)
            return false;
        if(pos.x + 1 < MapController.MAP_WIDTH && pathfindMap[(int)pos.x + 1, (int)pos.y] == 1)
            return true;
        if(pos.x - 1 > 0 && pathfindMap[(int)pos.x - 1, (int)pos.y] == 1)
            return true;
        if(pos.y + 1 < MapController.MAP_WIDTH && pathfindMap[(int)pos.x, (int)pos.y + 1] == 1)
            return true;
        return false;
    }

    /// <summary>
    /// Expands the open-set node nearest the goal by straight-line distance, trying neighbours
    /// left, right, row - 1, then row + 1. Without ignoreLimit, nodes 15 or more steps from start
    /// are never queued, so routes longer than 14 steps are not found. With oneIsEmpty the search
    /// may finish early at a diggable cell, and goal is then reassigned to that cell.
    /// </summary>
    public List<Vector2> FindPath(byte[,] field, Vector2 start, Vector2 goal,bool oneIsEmpty,bool ignoreLimit = false) {
        
        OptimizedPathLinkedList closedSet = new OptimizedPathLinkedList();

        OptimizedPathLinkedList openSet = new OptimizedPathLinkedList();
        PathNode startNode = new PathNode() {
            Position = start,
            CameFrom = null,
            PathLengthFromStart = 0,
            HeuristicEstimatePathLength = GetHeuristicPathLength(start, goal)
        };

        AddList(openSet, startNode);
        int loop = 0;
        var complete = false;
        while(openSet.Count != 0 && !complete) {
            ++loop;

            // The open set is kept sorted, so First is the closest remaining candidate to the
            // goal.
            var currentNode = openSet.First;
            if(currentNode.Position == goal)
                return GetPathForNode(currentNode, groundMinus);

            openSet.RemoveFirst();

            closedSet.AddLast(currentNode);
            // A true result means TryAddPointToPath hit a diggable cell with oneIsEmpty set and
            // put that node at the front of openSet.
            if (TryAddPointToPath(CheckNeinghbour(currentNode.Position.x - 1, currentNode.Position.y, currentNode, goal, field, oneIsEmpty), field, ref start, ref goal, oneIsEmpty, openSet, closedSet, currentNode,ignoreLimit))
            {
                complete = true;
                break;
            }
            if (TryAddPointToPath(CheckNeinghbour(currentNode.Position.x + 1, currentNode.Position.y, currentNode, goal, field, oneIsEmpty), field, ref start, ref goal, oneIsEmpty, openSet, closedSet, currentNode,ignoreLimit))
            {
                complete = true;
                break;
            }
            if (TryAddPointToPath(CheckNeinghbour(currentNode.Position.x, currentNode.Position.y - 1, currentNode, goal, field, oneIsEmpty), field, ref start, ref goal, oneIsEmpty, openSet, closedSet, currentNode,ignoreLimit))
            {
                complete = true;
                break;
            }
            if (TryAddPointToPath(CheckNeinghbour(currentNode.Position.x, currentNode.Position.y + 1, currentNode, goal, field, oneIsEmpty),field,ref start,ref goal,oneIsEmpty,openSet,closedSet,currentNode,ignoreLimit))
            {
                complete = true;
                break;
            }
        }

        // openSet.First is the diggable node just pushed, and goal now holds its cell through the
        // ref parameter.
        if (complete)
        {
            PathNode cur = openSet.First;
            List<Vector2> res = GetPathForNode(cur, groundMinus);
            // The last point can be shifted by spike or ground offsets in GetPathForNode, in which
            // case the exact goal cell is appended after it.
            if (res.LastOrDefault() != goal) res.Add(goal);
            return res;
        }
        return null;
    }


    /// <summary>
    /// Skips null or already-closed neighbours. With oneIsEmpty, a diggable neighbour ends the
    /// search by setting goal and becoming openSet.First. Otherwise the neighbour is queued if new,
    /// or it shortens the CameFrom route of the matching open node.
    /// </summary>
    private bool TryAddPointToPath(PathNode neighbourNode, byte[,] field,ref Vector2 start,ref Vector2 goal,bool oneIsEmpty,OptimizedPathLinkedList openSet,OptimizedPathLinkedList closedSet,PathNode node,bool ignoreLimit) {
        if (neighbourNode == null) return false;
        for (int i = 0; i < closedSet.Count; i++)
        {
            if (neighbourNode.Position == closedSet[i].Position)
            {
                return false;
            }
        }

        if (oneIsEmpty) {
            if (field[(int) neighbourNode.Position.x, (int) neighbourNode.Position.y] == 1) {
                goal = neighbourNode.Position;
                openSet.AddFirst(neighbourNode);
                return true;
            }
        }
        PathNode openNotContainNode = null;
        for (int i = 0; i < openSet.Count; i++)
        {
            if (neighbourNode.Position.x == openSet[i].Position.x)
            {
                if (neighbourNode.Position.y == openSet[i].Position.y)
                {
                    openNotContainNode = openSet[i];
                }
            }
        }
        if (openNotContainNode == null) {
            // The depth cap: a node at depth 14 is queued, but its children at depth 15 are
            // dropped unless ignoreLimit is set.
            if (neighbourNode.PathLengthFromStart < 15 || ignoreLimit)
                AddList(openSet, neighbourNode);
        }
        else {
            // Re-parenting keeps the node's place in the list, which stays valid because the sort
            // key is the heuristic and not the path length.
            if (openNotContainNode.PathLengthFromStart > neighbourNode.PathLengthFromStart) {

                openNotContainNode.CameFrom = node;
                openNotContainNode.PathLengthFromStart = neighbourNode.PathLengthFromStart;
            }
        }
        return false;
    }

    /// <summary>
    /// Breadth-first search, since every heuristic here is 0 and AddList therefore appends, from
    /// start to the nearest cell reached through empty or spike cells that satisfies CanDigInside.
    /// It has no step limit and returns null when the reachable area holds no such cell.
    /// </summary>
    public List<Vector2> FindPathToDigableBlock(byte[,] field, Vector2 start) {
        OptimizedPathLinkedList closedSet = new OptimizedPathLinkedList();

        OptimizedPathLinkedList openSet = new OptimizedPathLinkedList();
        PathNode startNode = new PathNode() {
            Position = start,
            CameFrom = null,
            PathLengthFromStart = 0,
            HeuristicEstimatePathLength = 0
        };
        AddList(openSet, startNode);
        while(openSet.Count != 0) {
            PathNode currentNode = openSet.First;
            if(CanDigInside(currentNode.Position))
                return GetPathForNode(currentNode, groundMinus);
            openSet.RemoveFirst();
            closedSet.AddLast(currentNode);
            foreach(PathNode neighbourNode in GetNeighbours(currentNode, field)) {
                bool add = false;
                for(int i = 0; i < closedSet.Count; i++) {
                    if(neighbourNode.Position == closedSet[i].Position) {
                        add = true;
                        break;
                    }
                }
                if(add) continue;
                PathNode openNotContainNode = null;
                for(int i = 0; i < openSet.Count; i++) {
                    if(neighbourNode.Position.x == openSet[i].Position.x) {
                        if(neighbourNode.Position.y == openSet[i].Position.y) {
                            openNotContainNode = openSet[i];
                        }
                    }
                }
                if(openNotContainNode == null) {
                    AddList(openSet, neighbourNode);
                }
                else {
                    if(openNotContainNode.PathLengthFromStart > neighbourNode.PathLengthFromStart) {

                        openNotContainNode.CameFrom = currentNode;
                        openNotContainNode.PathLengthFromStart = neighbourNode.PathLengthFromStart;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Euclidean distance; for example (0,0) to (3,4) gives 5.
    /// </summary>
    private static float GetHeuristicPathLength(Vector2 from, Vector2 to) {
        return Mathf.Sqrt(Mathf.Pow(from.x - to.x, 2) + Mathf.Pow(from.y - to.y, 2));
    }

    /// <summary>
    /// Builds a neighbour node one step deeper, or returns null for a cell off the grid or one that
    /// cannot be entered.
    /// </summary>
    private static PathNode CheckNeinghbour(float point_x, float point_y, PathNode pathNode,Vector2 goal,byte[,] field, bool oneIsEmpty) {
        if(point_x < 0 || point_x >= field.GetLength(0)) return null;
        if(point_y < 0 || point_y >= field.GetLength(1)) return null;
        if (oneIsEmpty) {

            // In dig mode only solid cells (2) block, and even a solid cell is allowed when it is
            // the goal itself.
            if ((!Mathf.Approximately(goal.x, point_x) || !Mathf.Approximately(goal.y, point_y)) && field[(int) point_x, (int) point_y] == 2) {
                return null;
            }
        }
        else {
            
            // In walk mode only empty (0) and spike (3) cells can be entered.
            if(field[(int)point_x, (int)point_y] == 1) return null;
            if (field[(int) point_x, (int) point_y] == 2) return null;
        }


        var p = new Vector2(point_x, point_y);
        var res = new PathNode() {
            Position = p,
            CameFrom = pathNode,
            PathLengthFromStart = pathNode.PathLengthFromStart + 1,
            HeuristicEstimatePathLength = GetHeuristicPathLength(p, goal)
        };
        return res;
    }


    /// <summary>
    /// Returns the walkable neighbours (value 0 or 3) in the order right, left, row + 1, row - 1,
    /// each with heuristic 0.
    /// </summary>
    private static List<PathNode> GetNeighbours(PathNode pathNode, byte[,] field) {
        List<PathNode> result = new List<PathNode>();
        Vector2[] offsets = new Vector2[4];
        offsets[0] = new Vector2(pathNode.Position.x + 1, pathNode.Position.y);
        offsets[1] = new Vector2(pathNode.Position.x - 1, pathNode.Position.y);
        offsets[2] = new Vector2(pathNode.Position.x, pathNode.Position.y + 1);
        offsets[3] = new Vector2(pathNode.Position.x, pathNode.Position.y - 1);
       
		foreach (Vector2 newPoint in offsets) {
			if (newPoint.x < 0 || newPoint.x >= field.GetLength (0))
				continue;
			if (newPoint.y < 0 || newPoint.y >= field.GetLength (1))
				continue;

			if (field [(int)newPoint.x, (int)newPoint.y] == 1)
				continue;

			if (field [(int)newPoint.x, (int)newPoint.y] == 2)
				continue;
			PathNode newNode = new PathNode ();
			newNode.Position = newPoint;
			newNode.CameFrom = pathNode;
			newNode.PathLengthFromStart = pathNode.PathLengthFromStart + 1;
			newNode.HeuristicEstimatePathLength = 0;
			result.Add (newNode);
		}
        return result;
    }
    
    /// <summary>
    /// Walks CameFrom from pathNode back to the start and then reverses, so the list runs from
    /// start to pathNode. Spike cells are shifted away by their spike side; a spike of any other
    /// type adds no point for that cell.
    /// </summary>
    private List<Vector2> GetPathForNode(PathNode pathNode,float groundMinus) {
        List<Vector2> result = new List<Vector2>();
        var cur = pathNode;
        while(cur != null) {
            int type = GetType((int)cur.Position.x, (int)cur.Position.y);
            Debug.LogError(type);
            // Spike offsets: top adds 0.4 to the row, down subtracts 0.4, right subtracts 0.2 from
            // x and left adds 0.2.
            if(type == 3) {
                switch(SpikesBehaviour.spikesPerCells[(int)cur.Position.x, (int)cur.Position.y]) {
                    case SpikesType.top:
                        Debug.LogError("top");
                        result.Add(new Vector2(cur.Position.x, cur.Position.y + 0.4f));
                        break;
                    case SpikesType.right:
                        Debug.LogError("right");
                        result.Add(new Vector2(cur.Position.x - 0.2f, cur.Position.y));
                        break;
                    case SpikesType.down:
                        Debug.LogError("down");
                        result.Add(new Vector2(cur.Position.x, cur.Position.y - 0.4f));
                        break;
                    case SpikesType.left:
                        Debug.LogError("left");
                        result.Add(new Vector2(cur.Position.x + 0.2f, cur.Position.y));
                        break;
                }

            }
            else if(GetType((int)cur.Position.x, (int) cur.Position.y + 1) > 0)
                result.Add(new Vector2(cur.Position.x, cur.Position.y - groundMinus));
            else
                result.Add(cur.Position);
            cur = cur.CameFrom;

        }
        result.Reverse();

        return result;
    }

    /// <summary>
    /// Cells outside the grid report 3, the spike code, so callers treat the border as occupied.
    /// </summary>
    private int GetType(int x, int y) {
        if(x < 0 || x >= MapController.MAP_WIDTH) return 3;
        if(y < 0 || y >= MapController.MAP_HEIGTH) return 3;
        return pathfindMap[x, y];
    }
}
