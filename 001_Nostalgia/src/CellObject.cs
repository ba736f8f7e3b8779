/*
 * Component on a child GameObject of a Map that stands for one cell, storing the map and cell
 * position and resolving its Cell through Map.GetCell. Create builds a new object and Instantiate
 * clones an existing one; both place it half a unit past the map's local point for the cell, mark
 * it not editable, copy the map's layer and register undo. When the engine destroys the component,
 * OnDestroy makes the map remove the tile, while Destroy sets _Destroyed first so that removal is
 * skipped.
 */
using UnityEngine;

namespace Nostalgia
{
    [DontMove(true)]
    [AddComponentMenu("")]
    public class CellObject : MonoBehaviour
    {
        [SerializeField]
        private Map _Map;

        public Map map
        {
            get { return _Map; }
        }

        [SerializeField]
        private Point2 _Position;

        public Point2 position
        {
            get { return _Position; }
            set { SetPosition(value); }
        }

        public Cell cell
        {
            get { return _Map.GetCell(_Position); }
        }

        /// <summary>
        /// Undo is recorded on the transform, the GameObject and this component before each is
        /// changed; rotation and scale are reset along with the position.
        /// </summary>
        private void SetPosition(Vector2 position)
        {
            const float offset = 0.5f;
            Vector3 p = map.MapPointToLocalPoint(position);
            var pos = new Vector2(p.x + offset, p.y + offset);

            ComponentUtility.RecordObject(transform, "Set Position");

            transform.localPosition = pos;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            // Renames only when the name still matches the default built from the old position,
            // which is why _Position is updated last.
            string formerName = "Cell " + _Position.ToString();
            if (gameObject.name == formerName)
            {
                ComponentUtility.RecordObject(gameObject, "Set Position");

                gameObject.name = "Cell " + ((Point2)position).ToString();
            }

            ComponentUtility.RecordObject(this, "Set Position");

            _Position = position;
        }

        public bool SetTile(Tile tile, int partsID, Point2 tilePos, bool autoTiling, bool changeParts)
        {
            return _Map.PutTile(_Position, tile, partsID, tilePos, autoTiling, changeParts, true);
        }

        private bool _Destroyed = false;

        /// <summary>
        /// _Destroyed is set before RemoveTile, so a Destroy call reached during removal returns at
        /// once.
        /// </summary>
        private void OnDestroy()
        {
            if (_Destroyed)
            {
                return;
            }
            _Destroyed = true;

            if (_Map != null)
            {
                _Map.RemoveTile(_Position, true);
            }
        }

        public static CellObject Create(Map map, Point2 position)
        {
            const float offset = 0.5f;
            Vector3 p = map.MapPointToLocalPoint(position);
            var pos = new Vector2(p.x + offset, p.y + offset);

            var obj = new GameObject("Cell " + position.ToString(), typeof(CellObject));
            obj.transform.hideFlags |= HideFlags.NotEditable;
            obj.transform.SetParent(map.transform);
            obj.transform.localPosition = pos;
            obj.layer = map.gameObject.layer;

            var com = obj.GetComponent<CellObject>();
            com.hideFlags |= HideFlags.NotEditable;
            com._Map = map;
            com._Position = position;

            ComponentUtility.RegisterCreatedObjectUndo(obj, "Create CellObject");

            return com;
        }

        public static CellObject Instantiate(Map map, CellObject source)
        {
            const float offset = 0.5f;
            Vector3 p = map.MapPointToLocalPoint(source.position);
            var pos = new Vector2(p.x + offset, p.y + offset);
            
            // Cloning the GameObject goes through Object.Instantiate; resetting the name drops the
            // "(Clone)" suffix Unity appends.
            var obj = Instantiate(source.gameObject);
            obj.name = source.name;
            obj.transform.hideFlags |= HideFlags.NotEditable;
            obj.transform.SetParent(map.transform);
            obj.transform.localPosition = pos;
            obj.layer = map.gameObject.layer;

            var com = obj.GetComponent<CellObject>();
            com.hideFlags |= HideFlags.NotEditable;
            com._Map = map;
            com._Position = source.position;

            ComponentUtility.RegisterCreatedObjectUndo(obj, "Create CellObject");

            return com;
        }

        /// <summary>
        /// Marking _Destroyed before destroying the GameObject makes the OnDestroy that follows
        /// skip RemoveTile.
        /// </summary>
        public void Destroy()
        {
            if (_Destroyed)
            {
                return;
            }

            _Destroyed = true;

            ComponentUtility.Destroy(gameObject);
        }
    }
}
