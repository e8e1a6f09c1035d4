// Stand-in for TextMesh Pro's 3D text (an outside package; nothing is drawn here), written from the
// callers here: the text and its sizing settings.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text = string.Empty;
        public float fontSize = 36f;
        public float fontSizeMax = 72f;
        public bool enableAutoSizing;
        public float lineSpacing;
        public Color color = Color.white;
    }
}
