// Stand-in for Unity's UnityEngine.UI components: Image, Text, Button, GraphicRaycaster, CanvasScaler, ScrollRect.
using UnityEngine;

namespace UnityEngine.UI {
    public sealed class Image : Behaviour {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public sealed class Text : Behaviour {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class Button : Behaviour {
        public bool interactable { get; set; } = true;
    }

    public sealed class GraphicRaycaster : Behaviour { }

    public sealed class CanvasScaler : Behaviour {
        public float matchWidthOrHeight { get; set; }
    }

    public sealed class ScrollRect : Behaviour {
        public float verticalNormalizedPosition { get; set; }
    }
}
