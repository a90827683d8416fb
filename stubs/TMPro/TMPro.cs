// Stand-in for TextMeshPro (TMPro): a text's string, colour and style, and an input field's text. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum FontStyles { Normal, Bold }

    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Color color;
        public FontStyles fontStyle;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
