/*
 * Raycasts from a screen point through the main camera to find what the pointer is over.
 */
using UnityEngine;

namespace Utils
{
    public static class ColliderFinder
    {
        public static T FindCollidedControl<T>(
            Vector2 touchPos) where T : Component
        {
            Ray rayPos = Camera.main.ScreenPointToRay(touchPos);
            RaycastHit focusHit;
            // Passes every hit along an unbounded ray; the nearest hit carrying T wins.
            return FindCollidedControl<T>(
                Physics.RaycastAll(rayPos, float.PositiveInfinity),
                out focusHit);
        }

        public static T FindCollidedControl<T>(
            RaycastHit[] hits, out RaycastHit focusHit) where T : Component
        {
            // If no hit carries T, focusHit stays a default hit and the result is default(T),
            // which is null for components.
            focusHit = new RaycastHit();

            var selectedButton = default(T);
            var minDistance = float.PositiveInfinity;

            for (var i = 0; i < hits.Length; i++)
            {
                var curHit = hits[i];
                var curButton = curHit.collider.transform.GetComponent<T>();
                // RaycastAll gives no guaranteed order, so the distance comparison picks the
                // nearest hit with T.
                if (curButton != null && minDistance > curHit.distance)
                {
                    selectedButton = curButton;
                    minDistance = curHit.distance;
                    focusHit = curHit;
                }
            }

            return selectedButton;
        }

        /// <summary>
        /// Returns the first tagged object in RaycastAll's array order, which may not be the
        /// nearest one.
        /// </summary>
        public static GameObject FindCollidedObjectByTag(
            Vector2 touchPos, string tag)
        {
            var rayPos = Camera.main.ScreenPointToRay(touchPos);
            var hits = Physics.RaycastAll(rayPos, float.PositiveInfinity);

            for (int i = 0; i < hits.Length; i++)
            {
                var curHit = hits[i];
                if (curHit.collider.CompareTag(tag))
                {
                    return curHit.collider.gameObject;
                }
            }

            // No hit had the tag.
            return null;
        }
    }
}
