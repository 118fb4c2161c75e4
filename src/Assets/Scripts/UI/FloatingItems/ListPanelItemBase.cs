/*
 * Base for list rows: subclasses receive their data through SetData and redraw in Refresh. Every
 * enabled row also refreshes whenever the user's cash changes.
 */
using UnityEngine;

public abstract class ListPanelItemBase : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        BaseGameController.instance.user.userData.onCashChanged += OnCashChanged;
    }

    protected virtual void OnDisable()
    {
        // Unsubscribing is skipped when BaseGameController.instance is null, since there is then
        // no user data to reach.
        if (BaseGameController.instance != null)
        {
            BaseGameController.instance.user.userData.onCashChanged -= OnCashChanged;
        }
    }

    public abstract void SetData<T>(T data);

    public abstract void Refresh();

    private void OnCashChanged(UserData user, double value)
    {
        Refresh();
    }
}
