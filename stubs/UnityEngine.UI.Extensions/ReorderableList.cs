// Stand-in for the reorderable list of Unity UI Extensions (UnityEngine.UI.Extensions). The list's elements
// lie top-down, one slot every SlotHeight units below the content's position, so a pointer position names a slot; dragging an element moves it among the content's children to the slot under the
// pointer, and dropping it raises OnElementDropped. Nothing moves while the list is not IsDraggable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public struct ReorderableListEventStruct
    {
        public GameObject DroppedObject;
    }

    public class ReorderableList : MonoBehaviour
    {
        public bool IsDraggable = true;
        public UnityEvent<ReorderableListEventStruct> OnElementDropped = new UnityEvent<ReorderableListEventStruct>();
    }

    public class ReorderableListElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public const float SlotHeight = 100f;

        int indexBeforeDrag = -1;

        ReorderableList List => GetComponentInParent<ReorderableList>();

        void Update()
        {
            transform.localPosition = new Vector3(0f, -transform.GetSiblingIndex() * SlotHeight);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (List.IsDraggable)
                indexBeforeDrag = transform.GetSiblingIndex();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (indexBeforeDrag < 0)
                return;
            Transform content = transform.parent;
            int slot = Mathf.RoundToInt((content.position.y - eventData.position.y) / SlotHeight);
            transform.SetSiblingIndex(Mathf.Clamp(slot, 0, content.childCount - 1));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (indexBeforeDrag < 0)
                return;
            OnDrag(eventData);
            indexBeforeDrag = -1;
            List.OnElementDropped.Invoke(new ReorderableListEventStruct { DroppedObject = gameObject });
        }

        // Puts an element that is still being dragged back where it was.
        public void MaybeCancelDrag()
        {
            if (indexBeforeDrag < 0)
                return;
            transform.SetSiblingIndex(indexBeforeDrag);
            indexBeforeDrag = -1;
        }
    }
}
