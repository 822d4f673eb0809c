// Stand-in for the Unity engine's UI types (UnityEngine.UI): they hold their state; a row layout for HorizontalLayoutGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public Image image => GetComponent<Image>();
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        internal List<Action> onClick = new List<Action>();
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float normalizedValue => maxValue == minValue ? 0f : (value - minValue) / (maxValue - minValue);
    }

    public class ScrollRect : MonoBehaviour { }

    public class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; } = new RectOffset();
    }

    /// <summary>Places the children in a row 225 units apart, starting from the content's anchored x (0 = screen centre).</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        internal const float Spacing = 225f;

        void LateUpdate() => Layout();

        internal void Layout()
        {
            var rt = (RectTransform)transform;
            int i = 0;
            foreach (Transform child in rt)
            {
                if (!child.gameObject.activeSelf) continue;
                // Padding, child sizes and alignment are ignored here, unlike Unity's
                // HorizontalLayoutGroup, which uses them to place the children.
                child.position = new Vector3(Screen.width / 2f + rt.anchoredPosition.x + i * Spacing, rt.position.y, rt.position.z);
                i++;
            }
        }
    }
}
