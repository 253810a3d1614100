using System;
using System.Collections;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Camera pan and zoom over the island, and taps on it (island.input). A press that moves
    /// less than DragDistance pixels before its release is a tap: the tile on the cell under it
    /// gets a click through its Clickable. A press that moves further drags the camera. Presses
    /// start only while ShouldProcessInput holds, and a tap needs it again at the release. While
    /// the builder places a building or lays roads, a press works on that instead (Place).
    /// </summary>
    public class IslandInput : MonoBehaviour
    {
        /// <summary>
        /// How far, in screen pixels, a press may move and still be a tap.
        /// </summary>
        private const float DragDistance = 10f;

        /// <summary>
        /// How long an animated CenterViewOn takes, in seconds.
        /// </summary>
        private const float CenterDuration = 0.5f;

        private bool _pressed;
        private bool _dragging;
        private Vector3 _pressPosition;
        private Vector3 _lastPosition;
        private Coroutine _centering;

        /// <summary>
        /// The cell the press laid its last road piece on, invalid at the start of a press.
        /// </summary>
        private GridIndex _lastRoadCell = GridIndex.invalid;

        /// <summary>
        /// Sets the island camera's zoom and position from GetInitialCameraPPI and
        /// GetInitialCameraPosition.
        /// </summary>
        private void Start()
        {
            Camera camera = IsometricIsland.Current(this).islandCamera;
            if (camera == null)
            {
                return;
            }
            // PPI world units show on each inch of the screen.
            camera.orthographicSize = GetInitialCameraPPI() * Screen.height / Screen.dpi / 2f;
            Vector2 position = GetInitialCameraPosition();
            MoveCamera(camera, new Vector3(position.x, position.y, camera.transform.position.z));
        }

        /// <summary>
        /// After the Updates, so that NGUI has told InputManager whether the press is game input.
        /// </summary>
        private void LateUpdate()
        {
            Camera camera = IsometricIsland.Current(this).islandCamera;
            if (camera == null)
            {
                return;
            }
            Vector3 pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = ShouldProcessInput();
                _dragging = false;
                _pressPosition = _lastPosition = pointer;
                _lastRoadCell = GridIndex.invalid;
            }
            if (!_pressed)
            {
                return;
            }
            Builder builder = IsometricIsland.Current(this).builder;
            if (builder.isBuilding || builder.isBuildingRoad)
            {
                Place(builder, CellAt(camera.ScreenToWorldPoint(pointer)));
                _pressed = !Input.GetMouseButtonUp(0);
                return;
            }
            float dx = pointer.x - _pressPosition.x;
            float dy = pointer.y - _pressPosition.y;
            if (!_dragging && dx * dx + dy * dy > DragDistance * DragDistance)
            {
                _dragging = true;
            }
            if (_dragging)
            {
                // The world point under the pointer stays under it.
                Vector3 from = camera.ScreenToWorldPoint(_lastPosition);
                Vector3 to = camera.ScreenToWorldPoint(pointer);
                Vector3 position = camera.transform.position;
                MoveCamera(camera, new Vector3(position.x + from.x - to.x, position.y + from.y - to.y, position.z));
            }
            _lastPosition = pointer;
            if (Input.GetMouseButtonUp(0))
            {
                _pressed = false;
                if (!_dragging && ShouldProcessInput())
                {
                    Tap(camera.ScreenToWorldPoint(pointer));
                }
            }
        }

        /// <summary>
        /// The cell at the world point, or invalid off the grid.
        /// </summary>
        private GridIndex CellAt(Vector3 world)
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            Vector3 origin = grid.transform.position;
            GridIndex index = new GridIndex(grid.GetGridPointForPosition(new Vector2(world.x - origin.x, world.y - origin.y)));
            return grid[index] != null ? index : GridIndex.invalid;
        }

        /// <summary>
        /// While a building is placed it follows the finger; while roads are laid, each cell the
        /// finger reaches gets a piece, and so does each cell on the way from the press's last
        /// one, first along u and then along v.
        /// </summary>
        private void Place(Builder builder, GridIndex cell)
        {
            if (cell.isInvalid)
            {
                return;
            }
            if (builder.isBuilding)
            {
                builder.UpdateBuild(cell);
                return;
            }
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            GridIndex step = _lastRoadCell.isInvalid ? cell : _lastRoadCell;
            _lastRoadCell = cell;
            while (true)
            {
                if (grid[step].Tile == null)
                {
                    builder.UpdateRoad(step);
                }
                if (step == cell)
                {
                    return;
                }
                if (step.u != cell.u)
                {
                    step.u += Math.Sign(cell.u - step.u);
                }
                else
                {
                    step.v += Math.Sign(cell.v - step.v);
                }
            }
        }

        /// <summary>
        /// Clicks the tile on the cell at the world point: the last shown Clickable on the tile's
        /// object or its children (e.g. a construction overlay over the hidden building); in
        /// demolition mode the tile is selected instead. What lies loose on the cell comes first:
        /// a chest left by a buy sign, a balloon over a vehicle.
        /// </summary>
        private void Tap(Vector3 world)
        {
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            GridIndex cell = CellAt(world);
            if (cell.isInvalid)
            {
                return;
            }
            GridTile tile = grid[cell].Tile;
            if (tile != null && island.destroyer.isDestroying)
            {
                island.destroyer.Select(tile);
                return;
            }
            Clickable[] clickables = Array.FindAll(grid.GetComponentsInChildren<Clickable>(), loose => loose.GetComponentInParent<GridTile>() == null && CellAt(loose.transform.position) == cell);
            if (clickables.Length == 0 && tile != null)
            {
                clickables = tile.GetComponentsInChildren<Clickable>();
            }
            for (int i = clickables.Length - 1; i >= 0; --i)
            {
                Renderer renderer = clickables[i].GetComponent<Renderer>();
                Collider2D collider = clickables[i].GetComponent<Collider2D>();
                if ((renderer == null || renderer.enabled) && (collider == null || collider.enabled))
                {
                    clickables[i].OnClick(clickables[i].gameObject);
                    return;
                }
            }
        }

        /// <summary>
        /// Moves the camera so the object is in the middle of the view.
        /// </summary>
        public void CenterViewOn(GameObject target, bool animated)
        {
            Camera camera = IsometricIsland.Current(this).islandCamera;
            if (target == null || camera == null)
            {
                return;
            }
            if (_centering != null)
            {
                StopCoroutine(_centering);
                _centering = null;
            }
            Vector3 to = new Vector3(target.transform.position.x, target.transform.position.y, camera.transform.position.z);
            if (animated)
            {
                _centering = StartCoroutine(Center(camera, to));
            }
            else
            {
                MoveCamera(camera, to);
            }
        }

        private IEnumerator Center(Camera camera, Vector3 to)
        {
            Vector3 from = camera.transform.position;
            for (float t = 0f; t < CenterDuration; t += Time.unscaledDeltaTime)
            {
                MoveCamera(camera, Vector3.Lerp(from, to, t / CenterDuration));
                yield return null;
            }
            MoveCamera(camera, to);
            _centering = null;
        }

        /// <summary>
        /// Places the camera, kept inside the island's world bounds when those are set.
        /// </summary>
        private void MoveCamera(Camera camera, Vector3 position)
        {
            Bounds bounds = IsometricIsland.Current(this).islandWorldBounds;
            if (bounds.size.x > 0f && bounds.size.y > 0f)
            {
                position.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
                position.y = Mathf.Clamp(position.y, bounds.min.y, bounds.max.y);
            }
            camera.transform.position = position;
        }

        /// <summary>
        /// Whether input reaches the island now.
        /// </summary>
        protected virtual bool ShouldProcessInput()
        {
            return true;
        }

        /// <summary>
        /// The camera's zoom at start: world units shown per inch of screen. Here one world unit
        /// per screen pixel.
        /// </summary>
        protected virtual float GetInitialCameraPPI()
        {
            return Screen.dpi;
        }

        /// <summary>
        /// The camera's world position at start: above the middle of the grid.
        /// </summary>
        protected virtual Vector2 GetInitialCameraPosition()
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            Vector2 middle = grid.GetPositionForGridPoint(new GridPoint(grid.Size.u / 2f, grid.Size.v / 2f));
            return (Vector2)grid.transform.position + middle;
        }
    }
}
