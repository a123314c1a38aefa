/*
 * Turns UI drag gestures into a normalized direction and broadcasts it through a static event.
 * Every instance shares that one event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LormeRel.Input
{
    public class VirtualJoystick : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public Vector2 OnSwipeStart;
        public Vector2 OnSwipeEnd;
        public Vector2 OnSwipe;

        public delegate void InputMovement(Vector2 value);
        public static event InputMovement SendMovement;

        private Vector2 _lastPosition = Vector2.zero;
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Set only when a drag begins, so each drag direction is measured from the touch-down
            // point, not from the previous frame.
            _lastPosition = eventData.position;
            OnSwipeStart = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnSwipeEnd = eventData.position;
            // Sends zero so listeners stop moving when the finger lifts.
            SendMovement.Invoke(Vector2.zero);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 movement =  eventData.position - _lastPosition;
            // Normalizing drops the distance and keeps only the direction. A zero offset stays
            // zero.
            OnSwipe = movement.normalized;
            SendMovement.Invoke(OnSwipe);
        }
    }
}
