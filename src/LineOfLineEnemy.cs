/*
 * Lays out a fixed row of cell sprites for the line enemy and derives its move borders, collider
 * and the height and tilt curves along it. Init picks a layout by parity: even sizes anchor at
 * start and hide the cells beyond the size, and odd sizes centre on start and hide equal counts at
 * both ends. It then lights the child of the outermost hidden cell on each side. Save stores
 * start, size and enemy position in the shared record.
 */
using UnityEngine;
using factoryFramework.database;

public class LineOfLineEnemy : MonoBehaviour
{
    public int TestSize;

    int xSize;

    public AnimationCurve curve;
    public AnimationCurve angleCurve;

    public Transform childT;


    public bool positiveMoving = false;
    public LineEnemyBehaviour enemy;
    public GameObject[] cells;
    public BoxCollider2D collider;

    public float leftMoveBorder;
    public float rightMoveBorder;

    public float cellMargin;

    const float localSize = 12.29508f;

    public float maxY;
    public float minY;

    Vector2 start = Vector2.zero;

    DBDataEnemy _data;
    public DBDataEnemy data
    {
        get { return _data; }
        set
        {
            _data = value;
        }
    }

    void Start()
    {
    }

    public GameObject leftChild;

    /// <summary>
    /// Skips the write when the stored start and enemy position already match.
    /// </summary>
    public void Save()
    {
        if (data.PositionX == start.x &&
            data.PositionY == start.y &&
            data.StartPositionX == enemy.transform.position.x &&
            data.StartPositionY == enemy.transform.position.y)
            return;

        data.PositionX = start.x;
        data.PositionY = start.y;
        data.FloatValue = xSize;
        data.StartPositionX = enemy.transform.position.x;
        data.StartPositionY = enemy.transform.position.y;

        Singleton<DBController>.Instance.AddObject(data);
    }

    public void Init(int sizex, Vector2 start, DBDataEnemy data)
    {
        this.start = start;

        xSize = sizex;

        // For example, with 9 cells and size 5, the full layout gives halfSize 2, shifts left by 2
        // and hides cells 0, 1, 7 and 8. With a margin of 0 the borders are 1.5 and 6.5.
        if (xSize % 2 == 0)
            InitAsHalfLine(start);
        else
            InitAsFullLine(start);


        // Scans from the left for the last hidden cell before the first visible one, falling back
        // to leftChild when cell 0 is visible. The right scan starts from that choice, so if the
        // last cell is visible the same object is lit again.
        GameObject fire = leftChild;
        for (var i = 0; i < cells.Length; i++)
        {
            if (!cells[i].GetComponent<SpriteRenderer>().enabled)
            {
                fire = cells[i];
                continue;
            }
            break;
        }
        fire.transform.GetChild(0).gameObject.SetActive(true);

        for (var i = cells.Length - 1; i >= 0; i--)
        {
            if (!cells[i].GetComponent<SpriteRenderer>().enabled)
            {
                fire = cells[i];
                continue;
            }
            break;
        }
        fire.transform.GetChild(0).gameObject.SetActive(true);
        this.data = data;
        // A nonzero saved y means a stored enemy position to restore; otherwise the layout's
        // placement stands.
        if (data.StartPositionY != 0)
            enemy.transform.position = new Vector3(data.StartPositionX, data.StartPositionY);
    }

    void InitAsHalfLine(Vector2 start)
    {
        transform.position = start;
        for (var i = xSize; i < cells.Length; i++)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        // Borders sit cellMargin inside the first and last visible cell, offset by half a cell.
        leftMoveBorder = cellMargin - 0.5f;
        rightMoveBorder = xSize - cellMargin - 0.5f;

        // The collider is 4 units wider than the visible row and 9 units tall.
        collider.size = new Vector2(xSize + 2 + 2, 9);
        collider.offset = new Vector2(xSize / 2f - 0.5f + 1f - 0.5f, -1);


        // Random.Range with ints excludes the upper bound, so the enemy starts on one of the
        // visible cells 0 to xSize-1.
        enemy.transform.position = cells[Random.Range(0, xSize)].transform.position;
    }

    void InitAsFullLine(Vector2 start)
    {
        Vector3 newStart = start;

        newStart.x -= (cells.Length - xSize) / 2f;

        transform.position = newStart;

        var halfSize = (cells.Length - xSize) / 2;
        for (var i = 0; i < halfSize; i++)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        for (int i = cells.Length - 1; i >= cells.Length - halfSize; i--)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        leftMoveBorder = halfSize + cellMargin - 0.5f;
        rightMoveBorder = cells.Length - (1 + halfSize + cellMargin) + 0.5f;

        collider.size = new Vector2(xSize + 2 + 2, 9);
        collider.offset = new Vector2(xSize / 2f + 0.5f + 1f, -1);
    }

    public float GetYForX(float x)
    {
        return curve.Evaluate(GetPercent(x));
    }

    /// <summary>
    /// Returns 0 at the row's centre and 1 at its outer edge. With 9 cells the centre is 4.5, so x
    /// 4 gives 0 and x 8 gives 4/4.5, about 0.89.
    /// </summary>
    float GetPercent(float x)
    {
        float center = 0.5f + (cells.Length - 1) / 2f;
        x += 0.5f;

        return Mathf.Abs(center - x) / center;
    }



    /// <summary>
    /// Left of centre the tilt runs from 0 to -12.263 degrees, right of centre from 0 to +12.263,
    /// scaled by angleCurve.
    /// </summary>
    public float GetAngleForY(float x)
    {
        if (x < 0.5f + (cells.Length - 1) / 2f)
            return Mathf.Lerp(0, -12.263f, angleCurve.Evaluate(GetPercent(x)));
        else
            return Mathf.Lerp(0, 12.263f, angleCurve.Evaluate(GetPercent(x)));
    }
}
