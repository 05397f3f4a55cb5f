/*
 * Declares the battle UI operations the game calls: floating damage, buff and speech text;
 * game-over, summary and pause windows; showing and hiding the game UI; mob and player blood bars;
 * a special-skill button; and a countdown that can run a completion callback.
 */
using UnityEngine;


/// <summary>
/// 战斗UI操作接口.
/// </summary>
public interface IUIInterface
{
	//显示伤害字体.
	void ShowDamageText( Vector3 pos, DamageResult dmage);
    //显示Buffer文字.
    void ShowBuffText(string text);

    void ShowSpeechText(Bravebex.BattleSystem.Model.GroundLiveObject caster, string text, float time);

    //显示游戏结束.
    void ShowGameOverWindow();
    
    void ShowSummaryWindow();

    void ShowPauseWindow();
    
    void ShowTimesUp(bool husongMode);
    //显示游戏UI.
    void EnableGameUI(bool enable);

    void ShowSpecialSkillButton(string spriteName);
    //游戏UI.
    bool IsGameUIEnabled();

    void ShowGameUI(bool show);

    void ShowMobBlood(SkillCaster mob);

    void HideMobBlood(SkillCaster mob);

    void ShowCountDown(float time, EventDelegate.Callback OnComplete = null);

    void HideCountDown();

    float GetCountDown();

    void DirtyPlayerBloodBar();

    void OnEntranceComplete();

    bool IsSummaryWindowShow();
}
