// Stand-in for Unity's KeyCode (UnityEngine): the keys the game reads (Escape is Android's back button).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32
    }
}
