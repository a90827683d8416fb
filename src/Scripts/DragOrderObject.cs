/*
 * Lets a list item be dragged vertically while a shared container records which item is being
 * dragged. Each item finds its nearest ancestor container in Start, so items under one container
 * share one objectBeingDragged value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

public class DragOrderContainer : MonoBehaviour
{
    public GameObject objectBeingDragged { get; set; }

    void Awake()
    {
        this.objectBeingDragged = null;
    }
}

public class DragOrderObject : MonoBehaviour, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    ListController listController;
    DragOrderContainer container;

    GameObject overlayCopy;

    void Start()
    {
        this.listController = GetComponentInParent<ListController>();
        this.container = GetComponentInParent<DragOrderContainer>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        container.objectBeingDragged = this.gameObject;
    }

    public void OnDrag(PointerEventData data)
    {
        // Only the height follows the pointer; x and z keep their current values.
        transform.position = new Vector3(transform.position.x, data.position.y, transform.position.z);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // Clears the record only if it still names this object, so another item's drag is never
        // erased.
        if (container.objectBeingDragged == this.gameObject)
            container.objectBeingDragged = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }
}
