/*
 * Fades the sprite alpha as 1 minus the curve value over time seconds from Start; outside that
 * window the colour keeps its last value.
 */
using UnityEngine;

public class FadeOpacity : MonoBehaviour
{
    public float time;
    public AnimationCurve transparency;

    private SpriteRenderer sprite;
    private float timeStart;

    void Awake()
    {
        if(sprite == null)
        {
            sprite = GetComponent<SpriteRenderer>();
        }
    }

	void Start ()
    {
        timeStart = Time.time;
	}
	
	void Update ()
    {
        // A zero or negative time, or an empty curve, disables the fade.
        if (time > 0 && transparency.length > 0)
        {
            float t = (Time.time - timeStart)/time;

            if (0 <= t && t <= 1)
            {
                float value = transparency.Evaluate(t);

                if (sprite != null)
                {
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - value);
                }
            }
        }
	}
}
