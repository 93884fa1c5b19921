// Stands in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer): they keep their values and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Bounds? _localBounds;
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>Size in local space (default a unit box; a SpriteRenderer uses its sprite's bounds). Settable as in Unity.</summary>
        public virtual Bounds localBounds
        {
            get => _localBounds ?? new Bounds(Vector3.zero, Vector3.one);
            set => _localBounds = value;
        }

        protected bool HasLocalBounds => _localBounds.HasValue;

        /// <summary>World box: local bounds placed at the transform and scaled by its lossy scale.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.position + Vector3.Scale(local.center, s), size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public override Bounds localBounds
        {
            get => HasLocalBounds || sprite == null ? base.localBounds : sprite.bounds;
            set => base.localBounds = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear()
        {
        }
    }
}
