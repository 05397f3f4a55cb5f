/*
 * Static helpers used across the game. They cover component-wise vector math and quaternion
 * normalizing and rotation, plus depth-first hierarchy searches for components, names and tags.
 * Further helpers give layer speed formulas, scene block width and seeds, facing-aware skill range
 * checks through FastPhysics, word wrapping, screenshots, small file helpers and an MD5 digest.
 * Recursive searches visit an object before its children, in child order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.IO;
using System.Security.Cryptography;

public class Utilities
{
    /// <summary>
    /// InSkillCasterRange passes CachedFastbodies to FastPhysics and reads only the first nCount
    /// entries, so each query overwrites the last one's results. CachedCollider2Ds is not used
    /// inside this class.
    /// </summary>
    public static Collider2D[] CachedCollider2Ds = new Collider2D[64];
    public static FastBody[] CachedFastbodies = new FastBody[64];

    public static Vector2 Mul(Vector2 a, Vector2 b)
    {
        return new Vector2(a.x * b.x, a.y * b.y);
    }

    public static Vector3 Mul(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static Vector2 Div(Vector2 a, Vector2 b)
    {
        // Division is per component, so a zero in b gives infinity or NaN in that component by
        // float rules.
        return new Vector2(a.x / b.x, a.y / b.y);
    }

    public static Vector2 Abs(Vector2 a)
    {
        return new Vector2(Mathf.Abs(a.x), Mathf.Abs(a.y));
    }

    public static Vector2 Normalize(Vector2 v)
    {
        // A zero vector divides 0 by 0, which yields NaN components.
        return v / Mathf.Sqrt(Vector2.SqrMagnitude(v));
    }

    public static Quaternion Normalize(Quaternion q)
    {
        float sqr = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        // Divides each component by the 4D length, e.g. (0,0,0,2) becomes (0,0,0,1).
        float rsqr = 1f / Mathf.Sqrt(sqr);
        return new Quaternion(q.x * rsqr, q.y * rsqr, q.z * rsqr, q.w * rsqr);
    }

    public static bool OutofWorld(Vector3 p)
    {
        // Only the lower bounds of x and y are tested, so (-6, 0, 0) is out while any large
        // positive or any z value stays in.
        return (p.x < -5f || p.y < -5f);
    }

    public static float Sign(float f)
    {
        // Values within 1e-6 of zero count as zero, e.g. 5e-7 gives 0 while 2e-6 gives 1.
        return Mathf.Abs(f) < 0.000001f ? 0f : (f > 0f ? 1f : -1f);
    }

    public static Vector2 Min(Vector2 a, Vector2 b)
    {
        return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
    }

    public static Vector2 Max(Vector2 a, Vector2 b)
    {
        return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
    }

    public static Bounds TransformBounds(Transform t, Bounds b)
    {
        // Shifts the centre by the transform's position only; rotation and scale are ignored and
        // the size is unchanged.
        return new Bounds(t.position + b.center, b.size);
    }

    public static bool LayerTest(int layer, int mask)
    {
        // Example: layer 3 is bit value 8, so mask 8 or 12 passes and mask 4 fails.
        return ((1 << layer) & mask) != 0;
    }

    public static string ShortVersion(string version)
    {
        // Returns the text before the second dot, e.g. "1.2.3" gives "1.2". With fewer than two
        // dots, such as "1.2", it returns an empty string.
        char[] chs = version.ToCharArray();
        int cnt = 0;
        for(int i = 0, length = chs.Length; i < length; ++i)
        {
            if(chs[i] == '.')
            {
                cnt++;
                if(cnt == 2)
                    return version.Substring(0, i);
            }
        }

        return string.Empty;
    }

    public static void ValidateList<T>(ref List<T> list, int count, T default_value)
    {
        // A null list is replaced by a new one. It is then padded at the end with default_value or
        // trimmed from the end until it has exactly count items. For reference types every padded
        // slot holds the same object.
        if (list == null)
            list = new List<T>();

        while (list.Count < count)
            list.Add(default_value);

        while (list.Count > count)
            list.RemoveAt(list.Count - 1);
    }

    public static void ValidateList<T>(ref List<T> list, int count) where T : new()
    {
        if (list == null)
            list = new List<T>();

        while (list.Count < count)
            list.Add(default(T) == null ? new T() : default(T));

        while (list.Count > count)
            list.RemoveAt(list.Count - 1);
    }

    public static string GetGenericLevelName(string name)
    {
        // Removes every occurrence of " (Optimized)", so optimized and normal levels map to the
        // same name.
        return name.Replace(" (Optimized)", string.Empty);
    }

	public static float CalcuateLayerDelta(float layer_speed_factor, float obj_speed_factor = 0f)
	{
		return CalcuateLayerVelocity (layer_speed_factor, obj_speed_factor) * Time.deltaTime;
	}

	public static float CalcuateLayerVelocity(float speed_factor, float obj_speed_factor)
	{
		// Example: global speed 2, layer factor 0.5 and object factor 1 give (1 + 1) * 6 = 12.
		// CalcuateLayerDelta turns this into a per-frame distance by multiplying by
		// Time.deltaTime.
		return (SceneManager.Instance.m_GlobalSpeed * speed_factor + obj_speed_factor) * 6.0f;
	}

    public static float CalculateGroundVelocity(float globalSpeed, float speed_factor, float obj_speed_factor)
    {
        // Same formula as CalcuateLayerVelocity, but the global speed comes from the caller
        // instead of SceneManager.
        return (globalSpeed * speed_factor + obj_speed_factor) * 6.0f;
    }

    public static int GetTotalObjectCount(Transform transform)
    {
        int count = 0;
        for(int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            Transform obj = transform.GetChild(i);
            count += GetTotalObjectCount(obj);
        }

        // Counts the root and all descendants, so a lone object gives 1.
        return 1 + count;
    }

    public static int GetHierarchyObjectCount(Transform transform, int levelCount)
    {
        int count = 0;
        // levelCount limits the depth: 0 counts only the root, 1 the root plus its direct
        // children.
        if(levelCount > 0)
        {
            for(int i = 0, childCount = transform.childCount; i < childCount; ++i)
            {
                Transform obj = transform.GetChild(i);
                count += GetHierarchyObjectCount(obj, levelCount - 1);
            }
        }

        return 1 + count;
    }

    public static List<float> CalculateNormalizedWeights(List<float> weights)
    {
        // Returns running totals of the weights divided by their sum, e.g. [1, 1, 2] becomes
        // [0.25, 0.5, 1.0]. An empty input gives an empty list.
        List<float> vals = new List<float>();
        float sum = 0f;
        foreach (float w in weights)
            sum += w;

        float val = 0f;
        foreach (float w in weights)
        {
            float pre_val = val + w / sum;
            vals.Add(pre_val);
            val = pre_val;
        }

        return vals;
    }

    public static string GameCenterID()
    {
        return Social.localUser.id;
    }

    public static string GameCenterUserName()
    {
        return Social.localUser.userName;
    }

    public static bool InSkillCasterRange(SkillCaster caster, float range)
    {
        // A minimum range of 0 accepts any living target within max_range.
        return InSkillCasterRange(caster, 0f, range);
    }

    public static bool InSkillCasterRange(SkillCaster caster, float min_range, float max_range)
    {
        Vector3 caster_pos = caster.transform.position;

        // Candidates come from a circle of max_range around the caster on its target layer. Each
        // one must be alive, at least min_range away in 2D and in front of the caster. The first
        // such target returns true.
        int nCount = FastPhysics.Instance.OverlapCircleNonAlloc(caster_pos, max_range, CachedFastbodies, caster.m_TargetLayer);
        for (int i = 0; i < nCount; ++i)
        {
            FastBody fb = CachedFastbodies[i];
            if (fb.GetComponent<SkillCaster>().IsAlived() && Vector2.Distance(fb.transform.position, caster_pos) >= min_range)
            {
                Vector3 direction = fb.transform.position - caster_pos;
                Vector3 face_negtive = (caster.m_FaceDirection == FaceDirection.Left ? Vector3.left : Vector3.right);

                // The axis matches the facing direction, so a positive dot means the target lies
                // on the side the caster faces; one straight above or below gives 0 and does not
                // count.
                if (Vector3.Dot(direction, face_negtive) > 0.0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool InSkillCasterRange(SkillCaster caster, Bounds bounds)
    {
        Vector3 caster_pos = caster.transform.position;

        // The area is the given bounds as they stand, not shifted to the caster, and there is no
        // minimum distance. The facing test still uses the caster's position.
        int nCount = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, CachedFastbodies, caster.m_TargetLayer);
        for (int i = 0; i < nCount; ++i)
        {
            FastBody fb = CachedFastbodies[i];
            if (fb.GetComponent<SkillCaster>().IsAlived())
            {
                Vector3 direction = fb.transform.position - caster_pos;
                Vector3 face_negtive = (caster.m_FaceDirection == FaceDirection.Left ? Vector3.left : Vector3.right);

                if (Vector3.Dot(direction, face_negtive) > 0.0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void SetLayerAll(GameObject objRoot, int layer)
    {
        // Sets the layer on the root and, recursively, on every descendant.
        objRoot.layer = layer;
        Transform transform = objRoot.transform;
        for (int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            Utilities.SetLayerAll(transform.GetChild(i).gameObject, layer);
        }
    }

    public static bool CheckInScreenSpaceRect(Camera camera, Bounds bounds, Vector2 pos)
    {
        Vector3 minPt = camera.WorldToScreenPoint(bounds.min);
        Vector3 maxPt = camera.WorldToScreenPoint(bounds.max);

        // Only the two projected corners are compared, with strict less-than, so a point exactly
        // on an edge is outside.
        return minPt.x < pos.x && minPt.y < pos.y && pos.x < maxPt.x && pos.y < maxPt.y;
    }

    public static float GetSceneBlockWidth(GameObject obj)
    {
        if (null == obj)
            return 0f;

        Renderer[] renderers = Utilities.GetComponentsInChildren<Renderer>(obj);
        // The empty Bounds starts at the origin, so the origin is always inside. The width taken
        // is the largest x any renderer reaches, not the box's size.
        Bounds bounds = new Bounds();
        foreach (Renderer renderer in renderers)
            bounds.Encapsulate(renderer.bounds);

        float width = bounds.max.x;

        SceneBlock block = obj.GetComponent<SceneBlock>();
        if (null != block)
            width = Mathf.Max(width, block.m_MinWidth);

        // The result is at least the block's m_MinWidth, when a SceneBlock is present, and never
        // below SceneManager.MinBlockWidth; a null object returns 0 before these limits.
        return Mathf.Max(SceneManager.MinBlockWidth, width);
    }

    public static int GetSceneLayerSeed(SceneLevel level, GameObject obj)
    {
        // A seed of 0 means a fresh random seed from 1 to 65535, because the int overload excludes
        // the upper bound.
        if (0 == level.Seed)
            return UnityEngine.Random.Range(1, 65536);

        // XOR with the object's hash code gives different objects under the same level seed their
        // own seeds.
        return level.Seed ^ obj.GetHashCode();
    }

    public static Vector3 Mul(Quaternion rotation, Vector3 point)
    {
        Vector3 transvec;
        // Builds the rotation matrix terms from the quaternion and applies them to the point; the
        // identity quaternion (0,0,0,1) returns the point unchanged.
        float x = rotation.x * 2f;
        float y = rotation.y * 2f;
        float z = rotation.z * 2f;
        float xx = rotation.x * x;
        float yy = rotation.y * y;
        float zz = rotation.z * z;
        float xy = rotation.x * y;
        float xz = rotation.x * z;
        float yz = rotation.y * z;
        float wx = rotation.w * x;
        float wy = rotation.w * y;
        float wz = rotation.w * z;

        transvec.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
        transvec.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
        transvec.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;

        return transvec;
    }
    //平台的名字

    public static string GetRuntimePlatformName()
    {
        var platform = Application.platform;
        // Every platform other than iPhone, including the editor and desktop players, is reported
        // as "Android".
        if (platform == RuntimePlatform.IPhonePlayer)
            return "iOS";
        return "Android";
    }
    // 销毁子节点
    public static void DestoryAllChildren(GameObject go)
    {
        foreach (Transform tf in go.transform)
        {
            // Destroy takes effect at the end of the frame, so the children are still present for
            // the rest of this frame.
            UnityEngine.Object.Destroy(tf.gameObject);
        }
    }

    #region FindGameObject

    public static TType GetComponentInChildren<TType>(GameObject objRoot) where TType : Component
    {
        // Checks the object itself first, then searches each child subtree depth first, returning
        // the first match or null.
        TType comp = objRoot.GetComponent<TType>();
        if (null == comp)
        {
            Transform transform = objRoot.transform;
            int childCount = transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                comp = Utilities.GetComponentInChildren<TType>(transform.GetChild(i).gameObject);
                if (null != comp)
                    break;
            }
        }

        return comp;
    }

    public static TType[] GetComponentsInChildren<TType>(GameObject objRoot) where TType : Component
    {
        List<TType> ret = new List<TType>();
        // Collects matches from the root and every descendant, parents before children.
        Utilities.GetComponentsInChildren<TType>(objRoot, ret);
        return ret.ToArray();
    }

    public static Component[] GetComponentsInChildren(GameObject objRoot, Type type)
    {
        List<Component> ret = new List<Component>();
        Utilities.GetComponentsInChildren(objRoot, type, ret);
        return ret.ToArray();
    }

    public static void GetComponentsInChildren<TType>(GameObject objRoot, List<TType> list) where TType : Component
    {
        TType comp = objRoot.GetComponent<TType>();
        if (comp != null)
            list.Add(comp);

        Transform transform = objRoot.transform;
        for(int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            Utilities.GetComponentsInChildren<TType>(transform.GetChild(i).gameObject, list);
        }
    }

    public static void GetComponentsInChildren(GameObject objRoot, Type type, List<Component> list)
    {
        Component comp = objRoot.GetComponent(type);
        if (comp != null)
            list.Add(comp);

        Transform transform = objRoot.transform;
        for (int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            Utilities.GetComponentsInChildren(transform.GetChild(i).gameObject, type, list);
        }
    }

    public static TType GetComponentInParent<TType>(GameObject objRoot) where TType : Component
    {
        // Walks upward from the object itself through each parent, returning the first match or
        // null after the root.
        TType comp = objRoot.GetComponent<TType>();
        if (null == comp)
        {
            Transform parent = objRoot.transform.parent;
            if (parent != null)
                comp = Utilities.GetComponentInParent<TType>(parent.gameObject);
        }

        return comp;
    }

    public static GameObject FindWithTag(string name)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(name);
        foreach (GameObject obj in objs)
        {
            // Objects with any hide flags set are skipped, and the first visible match wins.
            if (obj.hideFlags == HideFlags.None)
                return obj;
        }
        return null;
    }

    static bool CheckParent(Transform go, Transform parent)
    {
        // Returns true when parent is the object itself or any ancestor; a null parent never
        // matches, since the loop stops when t becomes null.
        if (go == null) return false;

        for (Transform t = go; null != t; t = t.parent)
        {
            if (t == parent)
                return true;
        }

        return false;
    }

    public static GameObject FindWithTag(string name, Transform parent)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(name);
        foreach (GameObject obj in objs)
        {
            if (obj.hideFlags == HideFlags.None && Utilities.CheckParent(obj.transform, parent))
                return obj;
        }

        return null;
    }

    public static GameObject[] FindGameObjectsWithTag(string name)
    {
        List<GameObject> objs = new List<GameObject>();
        GameObject[] childs = GameObject.FindGameObjectsWithTag(name);
        foreach (GameObject o in childs)
        {
            if (o.hideFlags == HideFlags.None)
                objs.Add(o);
        }
        return objs.ToArray();
    }

    public static GameObject FindGameObject(GameObject objRoot, string name)
    {
        if (objRoot.name == name)
            return objRoot;

        Transform transform = objRoot.transform;
        for (int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            GameObject obj = Utilities.FindGameObject(transform.GetChild(i).gameObject, name);
            if (null != obj)
                return obj;
        }

        return null;
    }

    public static void FindGameObjects(GameObject objRoot, string name, List<GameObject> ret)
    {
        // The Contains check keeps an object from being added twice when the same list is reused
        // across calls.
        if (objRoot.name == name && !ret.Contains(objRoot))
            ret.Add(objRoot);

        Transform transform = objRoot.transform;
        for (int i = 0, childCount = transform.childCount; i < childCount; ++i)
        {
            Utilities.FindGameObjects(transform.GetChild(i).gameObject, name, ret);
        }
    }
    #endregion



    public static string BreakLine(string s, int maxCharsInLine)
    {
        // Empty lines are dropped by the split, so blank lines in the input vanish. Each remaining
        // line is wrapped and the lines are joined again with '\n'.
        string[] ss2 = s.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        string ret = string.Empty;
        for (int i = 0; i < ss2.Length; ++i)
        {
            ret += BreakLineNoN(ss2[i], maxCharsInLine);
            if (i != ss2.Length - 1)
                ret += '\n';
        }

        return ret;
    }
    // 分隔字符串
    private static string BreakLineNoN(string s, int maxCharsInLine)
    {
        // Looks back from index maxCharsInLine for a break character, replaces it with a newline
        // and wraps the rest. Example with max 4: "ab cd ef" becomes "ab\ncd\nef".
        if (s.Length <= maxCharsInLine)
            return s;
        var size = maxCharsInLine;
        for (; size > 0 && !IsBreakChar(s[size]); --size) { }
        if (size == 0)
        {
            // With no break character at or before the limit, the first one after it is used. If
            // none exists at all, the rest is returned as one long line.
            size = maxCharsInLine + 1;
            for (; size < s.Length && !IsBreakChar(s[size]); ++size) { }
            if (size == s.Length)
            {
                return s;
            }
        }
        return s.Substring(0, size) + '\n' + BreakLineNoN(s.Substring(size + 1), maxCharsInLine);

    }

    private static bool IsBreakChar(char c)
    {
        // Only space, comma, colon and semicolon can be replaced by a line break.
        return c == ' ' || c == ',' || c == ':' || c == ';';
    }

    #region ScreenShot
    public static Texture2D CaptureShot(Rect rect)
    {
        // Reads the given rectangle from the current render target into a new RGB24 texture
        // without mipmaps; Apply uploads the pixels so the texture can be used.
        var sTex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        sTex.ReadPixels(rect, 0, 0);
        sTex.Apply();
        return sTex;
    }
    #endregion

    /// <summary>
    /// 替换文本中某一行的内容或增加一行
    /// </summary>
    /// <param name="path">替换后文件的路径</param>
    /// <param name="startwith">文本文件中的欲替换行的替换标记</param>
    /// <param name="newline">要替换的内容</param>
    public static void AddOrReplaceLine(string path, string startwith, string newline)
    {
        // Only the first line starting with startwith is replaced, and a new line is appended if
        // none matches. A missing file is created, along with its directory, holding just this
        // line.
        newline = newline.TrimEnd(new char[] { '\n', '\r', ' ' });
        if (System.IO.File.Exists(path))
        {
            string[] fc = System.IO.File.ReadAllLines(path);
            bool find = false;
            for (int i = 0; i < fc.Length; ++i)
            {
                if (fc[i].StartsWith(startwith))
                {
                    fc[i] = newline;
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                Array.Resize<string>(ref fc, fc.Length + 1);
                fc[fc.Length - 1] = newline;
            }

            System.IO.File.WriteAllLines(path, fc);
        }
        else
        {
            WriteAllText(path, newline);
        }
    }

    #region 文件操作

    public static string ReadAllText(string path)
    {
        // A missing file gives an empty string instead of an exception.
        if (System.IO.File.Exists(path))
            return System.IO.File.ReadAllText(path);

        return string.Empty;
    }
    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="path"></param>
    public static void DeleteFile(string path)
    {
        if (System.IO.File.Exists(path))
            System.IO.File.Delete(path);
    }
    /// <summary>
    /// 写指定文本到文件中，如果文件不存在，则创建
    /// </summary>
    /// <param name="path"></param>
    /// <param name="text"></param>
    public static void WriteAllText(string path, string text)
    {
        // Creates the parent directory first, since File.WriteAllText does not create directories.
        string dir = System.IO.Path.GetDirectoryName(path);
        if (!System.IO.Directory.Exists(dir))
            System.IO.Directory.CreateDirectory(dir);

        System.IO.File.WriteAllText(path, text);
    }
    #endregion

    #region MD5

    public static string ComputeMD5(string filepath)
    {
        using (MD5 md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filepath))
            {
                // Hashes the file as a stream and returns 32 lowercase hex characters without
                // dashes.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
            }
        }
    }
    #endregion
}
