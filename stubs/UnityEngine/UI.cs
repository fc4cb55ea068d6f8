// A plain stand-in for Unity's UI, TextMeshPro, events and event system, not the engine: only the
// members that the scripts and the start call; it draws nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        internal override Component Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => SceneManager.Components<EventSystem>().FirstOrDefault();

        /// <summary>
        /// Unity asks the event system's raycasters; this stub tests the point directly against
        /// graphics, so any active Image or text counts even with no Canvas.
        /// </summary>
        public bool IsPointerOverGameObject() => IsOverGraphic(Input.mousePosition);
        public bool IsPointerOverGameObject(int pointerId) => Input.touches.Any(t => t.fingerId == pointerId && IsOverGraphic(t.position));

        // Over an active Image or text whose RectTransform holds the point.
        private static bool IsOverGraphic(Vector2 point) => SceneManager.Components<Graphic>()
            .Any(g => g.gameObject.activeInHierarchy && g.transform is RectTransform rt && RectTransformUtility.RectangleContainsScreenPoint(rt, point));
    }
}
