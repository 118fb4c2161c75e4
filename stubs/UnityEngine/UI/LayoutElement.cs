// Stand-in for Unity UI's LayoutElement (UnityEngine.UI): marks an element's size wishes for a layout; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
    }
}
