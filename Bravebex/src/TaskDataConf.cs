/*
 * Loads the activity and task CSV assets into the TaskHub singleton on the first Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using QsLogic = IxvaZo;
using IxvaZo;

public class TaskDataConf : MonoBehaviour
{
    public DynamicTextAsset m_Activities;
    public DynamicTextAsset m_Tasks;

    static bool Initialized = false;
    void Awake()
    {
        // The static flag stops later instances from adding the same ids again, which AddTask
        // would reject.
        if (Initialized) return;
        List<TaskData> activities = IxvaZo.TaskHub.LoadFromCsv(m_Activities.text);
        foreach (TaskData task in activities)
        {
            TaskHub.Ins.AddTask(task);
        }
        List<TaskData> tasks = IxvaZo.TaskHub.LoadFromCsv(m_Tasks.text);
        foreach (TaskData task in tasks)
        {
            TaskHub.Ins.AddTask(task);
        }
        Initialized = true;
    }

}
