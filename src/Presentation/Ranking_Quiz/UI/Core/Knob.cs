using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Extensions
{
    /// <summary>
    /// A knob of the scaled ranking: a drag moves an unfrozen knob up or down to the pointer, kept between
    /// the positions of the ranks that its neighbours leave it.
    /// </summary>
    public class Knob : MonoBehaviour, IDragHandler
    {
        public float rank;

        bool freeze;
        ScaledRankingController controller;
        float maxRank = 0f;
        float minRank = 1f;

        public void Init(bool freeze, GameObject linkedObject, ScaledRankingController controller)
        {
            this.freeze = freeze;
            this.controller = controller;
        }

        public void SetMinMaxRank(float maxRank, float minRank)
        {
            this.maxRank = maxRank;
            this.minRank = minRank;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this.freeze)
                return;
            float top = this.controller.GetLocationFromRank(this.maxRank).y;
            float bottom = this.controller.GetLocationFromRank(this.minRank).y;
            this.transform.position = new Vector3(this.transform.position.x, Mathf.Clamp(eventData.position.y, bottom, top));
        }
    }
}
