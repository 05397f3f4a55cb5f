/*
 * A developer overlay that works only while dev mode is on. Every frame it counts frames and
 * recomputes FPS once at least 0.5 s of real time has passed. A one-finger tap in the top-right
 * 100-pixel corner or the P key toggles the panel. While shown, the first child is active and its
 * label lists screen size, FPS, global distance, the pool's reserved count and the player's
 * grounded and jump state.
 */
using UnityEngine;
using System.Text;

public class DebugInfoUI : MonoBehaviour {
  public GameObject DebugInfo;
  private float f_UpdateInterval = 0.5f;
  private float f_LastInterval = 0f;
  private int i_Frames = 0;
  private float f_Fps;
  private UILabel infoText;
  private bool show = false;
  
  private StringBuilder sb = new StringBuilder();
  
  void Start() {
    if (null == infoText) { infoText = Utilities.GetComponentInChildren<UILabel>(DebugInfo); }
  }
  
  void Update() {
    if (RuntimeGlobalVariables.IsDevModeEnable == false) {
      return;
    }
    
    ++i_Frames;

    if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval) {
      // For example, 30 frames counted over 0.5 real seconds gives 60 FPS.
      f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
      i_Frames = 0;
      f_LastInterval = Time.realtimeSinceStartup;
    }
    
    if (Input.touchCount == 1) {
      Touch touch = Input.GetTouch(0);

      if (touch.phase == TouchPhase.Began) {
        // Touch positions start at the bottom-left corner, so these two checks select the
        // top-right corner of the screen.
        if (touch.position.x > Screen.width - 100) {
          if (touch.position.y > Screen.height - 100) {
            show = !show;
          }
        }
      }
    } else if (Input.GetKeyDown(KeyCode.P)) {
      show = !show;
    }
    
    if (show) { 
      string playerStates = "None";
      playerStates = CharacterController2D.Instance.IsGrounded().ToString() + "(" + ((int)CharacterController2D.Instance.GetJumpState()).ToString() + ")";
      
      // The builder is cleared and reused each frame instead of making a new one.
      sb.Length = 0;
      sb.Append(Screen.width); sb.Append(","); sb.Append(Screen.height); sb.Append("\n");
      sb.Append((int)f_Fps); sb.Append("\n");
      
      sb.Append((int)SceneManager.Instance.m_GlobalDistance); sb.Append("\n");
      sb.Append(PoolSpawner.ReservedCount); sb.Append("\n");
      sb.Append(playerStates);
      
      UpdateText(sb.ToString());
      
      transform.GetChild(0).gameObject.SetActive(true);
    } else {
      transform.GetChild(0).gameObject.SetActive(false);
    }
  }
  
  private void UpdateText(string info) {
    if (null == infoText) {
      return;
    }
    
    infoText.text = info;
  }
  
  void OnApplicationPause(bool pause) {
    if (false == pause) {
      // On resume the counters restart, so the paused time is not averaged into the FPS.
      f_LastInterval = Time.realtimeSinceStartup;
      i_Frames = 0;
    }
  }
}
