using UnityEngine;

/// <summary>
/// 单例组件：场景中已有则取之，否则新建一个常驻对象挂上
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // This finds only active objects. An instance found in the scene is not marked
                // DontDestroyOnLoad; once a scene change destroys it, it compares equal to null
                // and the next access searches or creates again.
                instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    Object.DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
