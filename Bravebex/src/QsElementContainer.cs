/*
 * Element that passes enter, exit and tween-override calls down to the QsElements it manages. The
 * managed list is built once, in Awake or on first use. It is found by walking the transform tree
 * from this object and stopping at the first QsElement on each branch, so only the nearest
 * elements are managed and each of them handles its own children. Entering notifies this container
 * first and then its children; exiting notifies the children first and then this container.
 * m_InfoChildrenEvents switches all forwarding off.
 */
using System.Collections.Generic;
using UnityEngine;

public class QsElementContainer : QsElementWithTweener
{
    // 管理 QsElement 运行
    private List<QsElement> _Elements;
    /// <summary>
    /// Built lazily so access before Awake still works; the list is not rebuilt if children change
    /// later.
    /// </summary>
    protected List<QsElement> m_Elements {
        get 
        {
            if(_Elements == null)
            {
                _Elements = GetQsElementsInChildren(gameObject);
            }
            return _Elements; 
        }
    }
    
    public bool     m_InfoChildrenEvents = true;  // 是否通知子元素，跟随父页面进入退出

    /// <summary>
    /// Sets the one-shot tween override on this container and passes the same value to each managed
    /// child that supports tweens.
    /// </summary>
    public override bool TweenNextTrigger
    {
        set 
        {
            m_OverrideTweenEnabled = true;
            m_NextTweenEnabled = value;

            if(m_InfoChildrenEvents)
            {
                foreach(var element in m_Elements)
                {
                    var scriptElement = element as QsElementWithTweener;
                    // A plain QsElement child gives null here and is skipped.
                    if (scriptElement != null)
                        scriptElement.TweenNextTrigger = value;
                }
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        if(_Elements == null)
        {
            _Elements = GetQsElementsInChildren(gameObject);
        }
    }

    /// <summary>
    /// True only when this container is InActive and, with forwarding on, every managed child also
    /// reports InActive; with forwarding off, only this container counts.
    /// </summary>
    protected bool InActiveIncludeChildren
    {
        get
        {
            // 判断所有元素都是 InActive， 避免 TriggerExit 共用子元素报错
            bool allInActive = true;

            if (m_InfoChildrenEvents)
            {
                foreach (var element in m_Elements)
                {
                    if (element.Status != State.InActive)
                    {
                        allInActive = false;
                        break;
                    }
                }
            }

            return allInActive && m_State == State.InActive;
        }
    }

    public override void TriggerEnter()
    {
        // 开始触发页面进入
        base.TriggerEnter();
        // 通知子元素进入
        if (m_InfoChildrenEvents && m_Elements != null)
        {
            foreach (var element in m_Elements)
            {
                // Skips this object if it is in its own list, so it is not entered twice.
                if(element == this)
                {

                }
                else
                {
                    element.TriggerEnter();
                }
            }
        }
    }

    /// <summary>
    /// Children start exiting before this container's own exit, the reverse of the order in
    /// TriggerEnter.
    /// </summary>
    public override void TriggerExit()
    {
        // 页面执行退出事件
        if (m_InfoChildrenEvents && m_Elements != null)
        {
            foreach (var element in m_Elements)
            {
                if (element == this)
                {

                }
                else
                {
                    element.TriggerExit();
                }
            }
        }

        base.TriggerExit();
    }

    /// <summary>
    /// By default the root is left out and the search stops at each element found. Example: root
    /// &gt; A (no element) &gt; B (element) &gt; C (element) returns [B]; with direct_child false
    /// it returns [B, C].
    /// </summary>
    public static List<QsElement> GetQsElementsInChildren(GameObject objRoot,  bool include_root = false, bool direct_child = true)
    {
        List<QsElement> returnValue = new List<QsElement>();
        GetQsElementsInChildren(objRoot, returnValue, include_root, direct_child, true);

        return returnValue;
    }

    public static void GetQsElementsInChildren(GameObject objRoot, List<QsElement> list, bool include_root, bool direct_child, bool root_obj)
    {
        var element = objRoot.GetComponent<QsElement>();
        if (element != null)
        {
            bool continue_next = false;
            // The starting object is added only with include_root; when it is left out, its
            // children are still searched.
            if (include_root || !root_obj)
            {
                list.Add(element);
                continue_next = true;
            }

            if (!(continue_next && direct_child))
            {
                var selfTransform = objRoot.transform;

                int count = selfTransform.childCount;

                for (int i = 0; i < count; ++i)
                {
                    GetQsElementsInChildren(selfTransform.GetChild(i).gameObject, list, include_root, direct_child, false);
                }
            }
        }
        else
        {
            // Objects without an element are passed through, so elements nested under plain
            // objects are still found.
            var selfTransform = objRoot.transform;

            int count = selfTransform.childCount;

            for (int i = 0; i < count; ++i)
            {
                GetQsElementsInChildren(selfTransform.GetChild(i).gameObject, list, include_root, direct_child, false);
            }
        }
    }
}
