/*
 * Shows how many chests have been collected, but only in the equip-training and infinite scene
 * modes; in any other mode it deactivates itself in Awake. Update polls the scene's chest ID list
 * and rewrites the label only when the count changes. It hides its container whenever the mob
 * blood bar's container is active.
 */
using UnityEngine;

public class ChestCounter : MonoBehaviour {
  public GameObject m_Container;
  public UILabel m_Num;
  public MobBloodBar m_MobBloodBar;
  
  private int m_Count = 0;
  
  void Awake() {
    if (RootScene.CurrentSceneMode != SceneMode.eEquipTraining && RootScene.CurrentSceneMode != SceneMode.eInfnite) {
      gameObject.SetActive(false);
    } else {
      SetCount(0);
    }
  }
  
  void Update() {
    int count = SceneManager.Instance.m_ChestIDList.Count;
    if (count != m_Count) {
      SetCount(count);
    }
    
    m_Container.SetActive(! m_MobBloodBar.m_Container.activeSelf);
  }
  
  private void SetCount(int count) {
    m_Count = count;
    m_Num.text = "x" + count;
  }
}
