/*
 * Makes a UI element follow drag input. Each drag event starts a 0.02 s position tween that moves
 * the target RectTransform, or this object's own, by the pointer's delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;  
using uTools;  

namespace uTools
{
    [AddComponentMenu("uTools/Internal/Drag Object(uTools)")]

    public class uDragObject : MonoBehaviour, IDragHandler
    {
        public RectTransform target;

        //--- Properties ------------------------------------
        private RectTransform cacheTarget
        {
            get
            {
                // Fills target with this object's RectTransform on first use when none is
                // assigned; later calls reuse it.
                if (target == null) target = GetComponent<RectTransform>();
                return target;
            }
        }

        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 pos = cacheTarget.localPosition;

            // Only the pointer delta's x and y are added; the local z stays as it was.
            var to = pos + new Vector3(eventData.delta.x, eventData.delta.y, 0);
            // Each drag event starts a new tween from the current position.
            uTweenPosition.Begin(cacheTarget.gameObject, pos, to, 0.02f, 0);
        }
    }

}  
