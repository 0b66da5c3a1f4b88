// Stand-in for the Unity engine's UI graphics (not the engine): Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper; plain state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Collects a graphic's vertices; nothing is rendered from it.</summary>
    public class VertexHelper
    {
        public int currentVertCount { get; private set; }

        public void Clear() => currentVertCount = 0;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;

        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The material set on the graphic, else the shared default UI material.</summary>
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set => m_Material = value;
        }

        public virtual Material defaultMaterial =>
            defaultGraphicMaterial != null ? defaultGraphicMaterial
                : (defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });

        public virtual Texture mainTexture => null;

        public RectTransform rectTransform => transform as RectTransform;

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override Texture mainTexture => sprite != null ? sprite.texture : null;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture => texture;
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
}
