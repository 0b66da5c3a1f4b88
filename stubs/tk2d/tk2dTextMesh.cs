// Stand-in for 2D Toolkit's text mesh and UI mask (not the add-on): tk2dTextMesh keeps its text and formats it (word wrap counted in characters, as no glyph metrics exist here); tk2dUIMask builds a quad of its size. Rendering is inert.
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    public int maxChars = 16;
    /// <summary>Line width for word wrap, in characters here; 0 or less means no wrap.</summary>
    public int wordWrapWidth;
    public Color color = Color.white;

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    /// <summary>The text as shown: wrapped at spaces to wordWrapWidth characters and cut to maxChars.</summary>
    public string FormatText(string unformattedString)
    {
        var s = unformattedString ?? "";
        if (wordWrapWidth > 0)
        {
            var result = new StringBuilder();
            int lineStart = 0, lastSpace = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                result.Append(c);
                if (c == '\n') { lineStart = result.Length; lastSpace = -1; continue; }
                if (c == ' ') lastSpace = result.Length - 1;
                if (result.Length - lineStart > wordWrapWidth && lastSpace > lineStart)
                {
                    result[lastSpace] = '\n';
                    lineStart = lastSpace + 1;
                    lastSpace = -1;
                }
            }
            s = result.ToString();
        }
        return maxChars > 0 && s.Length > maxChars ? s.Substring(0, maxChars) : s;
    }
}

[RequireComponent(typeof(MeshFilter))]
public class tk2dUIMask : MonoBehaviour
{
    public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
    public Vector2 size = new Vector2(1f, 1f);
    public float depth = 1f;

    /// <summary>Rebuilds the mask quad (size, placed by anchor) in the MeshFilter.</summary>
    public void Build()
    {
        var filter = GetComponent<MeshFilter>();
        if (filter == null) return;
        var mesh = filter.sharedMesh;
        if (mesh == null) filter.sharedMesh = mesh = new Mesh { name = "tk2dUIMask" };
        int a = (int)anchor;
        var origin = new Vector2(-size.x * (a % 3) * 0.5f, -size.y * (a / 3) * 0.5f);
        mesh.vertices = new[] {
            new Vector3(origin.x, origin.y, depth), new Vector3(origin.x + size.x, origin.y, depth),
            new Vector3(origin.x, origin.y + size.y, depth), new Vector3(origin.x + size.x, origin.y + size.y, depth) };
        mesh.triangles = new[] { 0, 3, 1, 2, 3, 0 };
        mesh.RecalculateBounds();
    }
}
