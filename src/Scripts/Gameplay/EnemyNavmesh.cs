/*
 * Builds a grid flow field for enemy navigation over a Tilemap's cell bounds. UpdateSensor marks a
 * cell as used when an enemy-sized circle at its centre overlaps enemySolid. UpdatePolicy runs
 * every 0.2 seconds while the player is VisibleToAi: it does a breadth-first search outward from
 * the player's cell and stores in each reached cell the step toward the cell it was reached from.
 * NextGo reads that step for an enemy's cell. Both arrays are flattened row by row over the
 * bounds, and Instance is the single shared navmesh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Tilemap))]
public class EnemyNavmesh : MonoBehaviour
{
    static EnemyNavmesh _instance;
    /// <summary>
    /// Half-cell shift from the corner that CellToWorld returns to the cell's centre.
    /// </summary>
    static readonly Vector3 offset = new Vector3(0.5f, 0.5f);
    static readonly WaitForSeconds UpdateInterval =
        new WaitForSeconds(0.2f);

    public struct Instruction
    {
        /// <summary>
        /// A unit step toward the neighbour one cell nearer the player; it is zero at the player's
        /// cell and in cells the search never reached.
        /// </summary>
        public Vector3Int Direction;
        public bool Visited;
    }

    private struct PositionInfo
    {
        /// <summary>
        /// True when an enemy-sized circle at the cell centre overlaps enemySolid; such cells get a
        /// step but are never expanded.
        /// </summary>
        public bool Used;
    }

    [SerializeField]
    private float enemyRadius;
    [SerializeField]
    private LayerMask enemySolid;

    Tilemap tilemap_;
    BoundsInt bounds_;
    PositionInfo[] sensor_;

    Instruction[] policy_;
    private readonly Queue<Vector3Int> queue =
        new Queue<Vector3Int>();

    [Header("References")]
    [SerializeField]
    Player player;
    
    public static EnemyNavmesh Instance => _instance != null
        ? _instance
        : throw new InvalidOperationException();

    protected void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    bool IsPositionValid(Vector3Int vec)
    {
        return IsPositionValid(vec.x, vec.y);
    }

    bool IsPositionValid(int x, int y)
    {
        return x >= bounds_.xMin && x < bounds_.xMax
               && y >= bounds_.yMin && y < bounds_.yMax;
    }

    int this[Vector3Int position] => this[position.x, position.y];

    /// <summary>
    /// Gives a row-by-row index; for example, with xMin -5, yMin -2 and width 10, cell (-3,0) gives
    /// 2 + 2*10 = 22. The index falls inside the arrays only for cells within bounds_.
    /// </summary>
    int this[int x, int y] => x - bounds_.xMin
                              + ((y - bounds_.yMin) * bounds_.size.x);

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        tilemap_ = GetComponent<Tilemap>();
        // Bounds and array sizes are fixed here as a snapshot of the tilemap's cell bounds.
        bounds_ = tilemap_.cellBounds;
        sensor_ = new PositionInfo[bounds_.size.x * bounds_.size.y];
        policy_ = new Instruction[bounds_.size.x * bounds_.size.y];
    }

    void Start()
    {
        // The sensor is filled before the first search, and the policy then refreshes
        // indefinitely.
        UpdateSensor();
        StartCoroutine(UpdatePolicy());
    }

    bool Check(Vector3Int position)
    {
        return Physics2D.OverlapCircle(tilemap_.CellToWorld(position) + offset,
                   enemyRadius, enemySolid) != null;
    }

    /// <summary>
    /// Resamples every cell; DoorComp.Unlock calls this after removing a blocker, and the policy
    /// picks up the change at its next pass.
    /// </summary>
    public void UpdateSensor()
    {
        foreach (var position in bounds_.allPositionsWithin)
        {
            var index = this[position];
            sensor_[index].Used = Check(position);
        }
    }

    /// <summary>
    /// For example, an enemy in cell (3,4) whose step is (-1,0) gets (2.5, 4.5). At the player's
    /// own cell, or at an unreached cell, the step is zero and the current cell's coordinates plus
    /// half are returned.
    /// </summary>
    public Vector2 NextGo(Vector3 position)
    {
        var target = tilemap_.WorldToCell(position);
        var instr = policy_[this[target]];
        target += instr.Direction;

        return new Vector2(target.x + 0.5f, target.y + 0.5f);
    }

    /// <summary>
    /// Marks an unvisited in-bounds neighbour with the step back to tile, so following Direction
    /// leads toward the search origin. Used neighbours are marked but not queued, so no path passes
    /// through them, though an enemy standing in one still gets a step out.
    /// </summary>
    void SearchDir(Vector3Int tile, Vector3Int move)
    {
        var newPos = tile + move;
        var index = this[newPos];
        if (!IsPositionValid(newPos) || policy_[index].Visited)
        {
            return;
        }

        policy_[index].Visited = true;
        policy_[index].Direction = tile - newPos;
        if (!sensor_[index].Used)
        {
            queue.Enqueue(newPos);
        }
    }

    IEnumerator UpdatePolicy()
    {
        while (true)
        {
            // While the player is hidden from AI, the previous policy stays in place.
            if (!player.VisibleToAi)
            {
                yield return UpdateInterval;
                continue;
            }
            var start = tilemap_.WorldToCell(player.transform.position);
            if (sensor_[this[start]].Used)
            {
                yield return UpdateInterval;
            }

            // Clears every Visited flag and step before each search.
            for (int i = 0; i < policy_.Length; i++)
            {
                policy_[i] = default;
            }

            queue.Clear();
            policy_[this[start]].Visited = true;
            policy_[this[start]].Direction = Vector3Int.zero;
            queue.Enqueue(start);
            // First-in, first-out order means each cell is first reached along a shortest four-way
            // path. Ties go to the neighbour reached first, in the order +x, -x, +y, -y.
            while (queue.TryDequeue(out var position))
            {
                SearchDir(position, new Vector3Int(1, 0));
                SearchDir(position, new Vector3Int(-1, 0));
                SearchDir(position, new Vector3Int(0, 1));
                SearchDir(position, new Vector3Int(0, -1));
            }

            yield return UpdateInterval;
        }
    }

    /// <summary>
    /// Editor view: used cells are red and free cells green, each with a line along its step.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        foreach (var position in bounds_.allPositionsWithin)
        {
            var index = this[position];
            var center = tilemap_.CellToWorld(position) + Vector3.one * 0.5f;
            Gizmos.color = sensor_[index].Used ? Color.red : Color.green;
            Gizmos.DrawLine(center, center + policy_[index].Direction);
        }
    }
}
