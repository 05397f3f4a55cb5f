/*
 * Shows a large preview of one property: its icon, frame, grade-coloured name, owned count and
 * description. Assigning GameProp redraws at once, and Start redraws again; a null property blanks
 * every field. Clicking the preview opens the pick page for the property's prototype on the page
 * found among the parents in Awake.
 */
using IxvaZo;
using FendaTix;
using System;
using UnityEngine;

public class PropPreviewCtrl : MonoBehaviour{
    public UISprite m_PreviewTarget;
    public UISprite m_PreviewFrame;
    public UILabel m_PropNameLabel;
    public UILabel m_PropNumberLabel;
    public UILabel m_PropDescLabel;

    /// <summary>
    /// Format string; {0} receives the owned count.
    /// </summary>
    public string m_NumberDescText = "You have {0} copies";

    public IGameProperty GameProp {
        get { return _GameProp; }
        set { 
            _GameProp = value;
            Refresh();
        }
    }
    public bool Dirty {
        get { return m_Dirty; }
        set { m_Dirty |= value; }
    }

    protected void Start(){
        Refresh();
    }

    protected void Awake(){
        m_HoldPage = GetComponentInParent<BasePage>();
    }

    protected void Refresh(){
        if (GameProp != null) {
            m_PreviewTarget.spriteName = GameProp.UISpriteName;
            m_PreviewFrame.spriteName = GameProp.UIFrameName;
            UIDisplayData.Ins.SetLabelColor(m_PropNameLabel, GameProp.ColorGrade);
            m_PropNameLabel.text = GameProp.Name;

            ICountable countable = GameProp as ICountable;
            // Nothing is shown for non-countable properties or for a count of 0.
            if (countable != null && countable.Number > 0){
                m_PropNumberLabel.text = String.Format(m_NumberDescText, countable.Number);
            }
            else{
                m_PropNumberLabel.text = string.Empty;
            }

            // Encoding is turned on so that the colour markup inserted by ColorNumeric is rendered
            // instead of shown as text.
            m_PropDescLabel.supportEncoding = true;
            m_PropDescLabel.text = UIUtilities.ColorNumeric(GameProp.Desc, UIUtilities.UIFontColor.Green);
        }
        else {
            m_PreviewTarget.spriteName = string.Empty;
            m_PreviewFrame.spriteName = "Default";
            m_PropNameLabel.text = string.Empty;
            m_PropNumberLabel.text = string.Empty;
            m_PropDescLabel.text = string.Empty;
        }

        m_Dirty = false;
    }

    private IGameProperty _GameProp;
    private BasePage m_HoldPage;
    private bool m_Dirty = true;

    public void OnPreviewSpriteClicked(){
        if (GameProp == null)
            return;

        // Without a parent page there is nowhere to pop up, so the click is ignored.
        if (m_HoldPage == null)
            return;

        m_HoldPage.PageManager.PopUp(PropPickPage.Ins, new BasePage.PageEvent(GameProp.ProtoID));
    }
}
