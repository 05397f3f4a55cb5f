/*
 * Gives animation-event receivers a base class whose handlers Unity calls by name from animation
 * clips. Every handler except the effect handler does nothing unless a subclass overrides it. The
 * effect handler spawns the prefab passed in the event from the pool, at this object's position
 * and rotation.
 */
using UnityEngine;

public class AnimEventBehaviour : MonoBehaviour
{
    public virtual void OnAttack(AnimationEvent e)
    {
    }

    public virtual void OnComboCheck(AnimationEvent e)
    {
    }

    public virtual void OnSlowMotion(AnimationEvent e)
    {
    }

    public virtual void OnSpeech(AnimationEvent e)
    {
    }

    public virtual void OnSound(AnimationEvent e)
    {
    }

    public virtual void OnEffect(AnimationEvent e)
    {
        // The cast yields null when the event carries no object or a non-GameObject asset, and
        // nothing is spawned then.
        GameObject effectObject = e.objectReferenceParameter as GameObject;
        if (effectObject != null)
        {
            PoolSpawner.Spawn(effectObject, transform.position, transform.rotation);
        }
    }

    public virtual void OnDoRepel(AnimationEvent e)
    {
    }

    public virtual void OnDamage(AnimationEvent e)
    {
    }

    public virtual void OnPlayEffect(AnimationEvent e)
    {
    }
}
