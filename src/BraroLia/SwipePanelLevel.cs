using UnityEngine;

namespace BraroLia
{
    /// <summary>
    /// The swipe of the level panel. MenuManager turns it on past 8 levels and sets how far left
    /// the panel may be swiped.
    /// </summary>
    public class SwipePanelLevel : MonoBehaviour
    {
        public float leftBorderX;
    }
}
