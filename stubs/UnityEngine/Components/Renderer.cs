// Stands in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer): they keep their values and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        // Size in local space: a unit box; a SpriteRenderer uses its sprite's bounds.
        internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.one);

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

        internal override Bounds localBounds => sprite == null ? base.localBounds : sprite.bounds;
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
