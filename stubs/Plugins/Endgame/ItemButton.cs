// Stand-in for Endgame's ListView for Unity (Endgame): the component on a list row's button, created from the list's ItemButtonPrefab.
using UnityEngine;

namespace Endgame
{
    public class ItemButton : MonoBehaviour
    {
        /// <summary>The item this button shows; set by the ListView when it creates the button.</summary>
        public ListViewItem Item { get; internal set; }

        protected virtual void Awake()
        {
        }
    }
}
