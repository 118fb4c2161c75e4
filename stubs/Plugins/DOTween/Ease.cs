// Stand-in for Demigiant DOTween (DG.Tweening): the easing kinds the game names.
namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear
    }
}
