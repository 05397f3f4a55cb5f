/*
 * Confirmation popup: its continue button first closes the page through GoBack and then runs the
 * OnContinueClicked delegate a caller stored beforehand.
 */
using UnityEngine;

public class BattleConfirmPage : BasePage
{
    public static BattleConfirmPage Ins;

    [HideInInspector]
    public EventDelegate OnContinueClicked;

    public void OnButtonContinue()
    {
        PageManager.GoBack(null);
        if (OnContinueClicked != null)
        {
            OnContinueClicked.Execute();
        }
    }

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }
}
