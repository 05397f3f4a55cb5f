/*
 * Prefab-side settings for a batched coin that has no GameObject of its own per instance: pickup
 * radius, score, drop physics and pickup effects. CreateSimpleCoinInstance builds a lightweight
 * SimpleCoinInstance tied to this prefab, taking the mesh, material and layer from its children
 * for batched drawing.
 */
using System;
using UnityEngine;

public class SimpleCoin : MonoBehaviour
{
    [Serializable]
    public class Params
    {
        public int score;
        public float raidus = 0.5f;
        public Vector2 dropSpeedMin = new Vector2(10f, 5f);
        public Vector2 dropSpeedMax = new Vector2(20f, 10f);
        public float dropTorque = 1000f;
        public float dropAttractDelayTime = 1f;
        public float dropGravity = 20f;
        public float linearDamping = 1f;
        public float angularDamping = 1f;
        public float friction = 0.2f;
        public float bounceDamping = 0.7f;
        public float bounceThreshold = 0.2f;
        public float bounceRotationTransfer = 0.5f;
    }

    public Params m_Params;
    public GameObject m_UsageEffect;
    public float m_UsageEffectMinInterval;

    public AudioItem m_DevouredSoundFX;

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = Color.green;
            // Drawn only outside play mode, showing the radius that SimpleCoinManager adds to the
            // picker's radii.
            Gizmos.DrawWireSphere(transform.position, m_Params.raidus);
        }
    }

    public SimpleCoinInstance CreateSimpleCoinInstance()
    {
        SimpleCoinInstance instance = new SimpleCoinInstance();
        instance.coin = this;
        instance.InitializeRenderData();
        return instance;
    }
}
