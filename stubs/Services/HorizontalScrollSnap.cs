/*
 * Small working replacement for the UI extensions' horizontal scroll snap, the pager of the
 * character list. On Start it goes to StartingScreen; ChangePage goes to a page. Both raise the
 * page-change events (which the scene wires, as the inspector would) with the page index.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
        public UnityEvent<int> OnSelectionPageChangedEvent = new UnityEvent<int>();
        public UnityEvent<int> OnSelectionChangeEndEvent = new UnityEvent<int>();

        void Start()
        {
            ChangePage(StartingScreen);
        }

        public void ChangePage(int page)
        {
            OnSelectionPageChangedEvent.Invoke(page);
            OnSelectionChangeEndEvent.Invoke(page);
        }
    }
}
