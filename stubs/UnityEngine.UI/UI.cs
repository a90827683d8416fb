// Stand-in for Unity's UI components (UnityEngine.UI): a button's interactable state and onClick, an image's
// colour, a slider whose onValueChanged is raised when its value changes, and a scroll rect. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField]
        float sliderValue;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return sliderValue; }
            set
            {
                if (sliderValue == value)
                    return;
                sliderValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
    }
}
