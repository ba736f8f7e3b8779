// Stand-in for UnityEngine.UI and EventSystems. The plain renderer: when a Text's text or a mesh
// effect's colour changes it builds a quad (four vertices) per character at the end of the frame
// and passes them through each enabled BaseMeshEffect on the same object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> _Vertices = new List<UIVertex>();

        public int currentVertCount { get { return _Vertices.Count; } }

        public void AddVert(UIVertex v) { _Vertices.Add(v); }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _Vertices[i]; }

        public void SetUIVertex(UIVertex vertex, int i) { _Vertices[i] = vertex; }

        internal UIVertex[] ToArray() { return _Vertices.ToArray(); }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        private Color _EffectColor = new Color(0f, 0f, 0f, 0.5f);

        /// <summary>Setting it redraws the graphic on the same object, as Unity does.</summary>
        public Color effectColor
        {
            get { return _EffectColor; }
            set
            {
                _EffectColor = value;
                var graphic = GetComponent<Graphic>();
                if (graphic != null)
                {
                    Engine.MarkDirty(graphic);
                }
            }
        }

        /// <summary>Plain: the shadow copy of the vertices is not drawn.</summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }

    public class Graphic : UIBehaviour
    {
        private Color _Color = Color.white;

        public Color color
        {
            get { return _Color; }
            // Setting the colour here only stores it and marks nothing dirty, so renderedVertices
            // keep the old colour until text or an effect colour changes; in Unity, a colour
            // change redraws the vertices.
            set { _Color = value; }
        }

        /// <summary>The vertices the plain renderer drew last (effects applied).</summary>
        public UIVertex[] renderedVertices { get; private set; } = new UIVertex[0];

        protected virtual void Populate(VertexHelper vh) { }

        internal void Rebuild()
        {
            var vh = new VertexHelper();
            Populate(vh);
            foreach (var c in gameObject.components.ToArray())
            {
                var effect = c as BaseMeshEffect;
                if (effect != null)
                {
                    effect.ModifyMesh(vh);
                }
            }
            renderedVertices = vh.ToArray();
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// Stored as given in this stub, unlike Unity, which clamps fillAmount to 0..1, so 1.5
        /// stays 1.5 here.
        /// </summary>
        public float fillAmount { get; set; } = 1f;

        public bool preserveAspect { get; set; }
    }

    public class Text : Graphic
    {
        private string _Text = string.Empty;

        public string text
        {
            get { return _Text; }
            set
            {
                value = value ?? string.Empty;
                if (_Text != value)
                {
                    _Text = value;
                    Engine.MarkDirty(this);
                }
            }
        }

        public Font font { get; set; }

        public TextAnchor alignment { get; set; }

        /// <summary>One unit-square quad per character, left to right: top-left, top-right, bottom-right, bottom-left.</summary>
        protected override void Populate(VertexHelper vh)
        {
            for (int i = 0; i < _Text.Length; i++)
            {
                vh.AddVert(new UIVertex { position = new Vector3(i, 1, 0), color = color });
                vh.AddVert(new UIVertex { position = new Vector3(i + 1, 1, 0), color = color });
                vh.AddVert(new UIVertex { position = new Vector3(i + 1, 0, 0), color = color });
                vh.AddVert(new UIVertex { position = new Vector3(i, 0, 0), color = color });
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual void Select() { }
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        /// <summary>
        /// Stored as given, unlike Unity, which clamps the value to minValue..maxValue and raises
        /// onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class InputField : Selectable
    {
        private string _Text = string.Empty;

        public string text
        {
            get { return _Text; }
            set { _Text = value ?? string.Empty; }
        }
    }
}
