/*
 * Serializable data for one distance-bar checkpoint: its distance, sprite size, and lit and unlit
 * sprite names.
 */
using UnityEngine;

[System.Serializable]
public class DistanceBarCheckPoint {
  public float m_Distance;
  public int m_SpriteSize;
  public string m_LitSpriteName;
  public string m_UnlitSpriteName;
}
