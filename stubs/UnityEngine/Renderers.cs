// Stands in for UnityEngine's Renderer, SpriteRenderer and ParticleSystem.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;
        [System.NonSerialized] bool own;
        public Material sharedMaterial { get => mat; set { mat = value; own = false; } }
        public Material material
        {
            get { if (!own && mat) { mat = Instantiate(mat); own = true; } return mat; }
            set { mat = value; own = false; }
        }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop have empty bodies here, so no particles are ever simulated.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}
