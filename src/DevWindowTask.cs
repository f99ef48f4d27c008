/*
 * Holds one debug window: its ID, label, rects, scroll offset and a list of draw tasks, plus a
 * visibility flag whose changes raise OnShow. UpdateGUI is meant to be called from a window
 * function with that window's ID. It draws only when the ID matches and the window is visible,
 * wrapping every task in one scroll view and then making the whole window draggable. Tasks whose
 * target has become null are dropped while drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// DevWindow的装载单元
/// 每个DevTask组成DevWindow
/// 每个DevTask单元都有自己的WindowID 这是最终建立GUILayout.*的必要条件
/// </summary>
public class DevWindowTask
{
    public bool allowDrag = true; //窗口拖动支持

    public Rect defaultPos; public Rect position;//默认位置

    public bool autoFullScreen;//窗口尺寸是否始终跟随Camera大小

    #region 显隐自动回调

    private bool _visible;//显隐


    /// <summary>
    /// Backing delegate for OnShow; the accessors lock on this instance while combining or removing
    /// handlers.
    /// </summary>
    private event Action<bool> aot = null;
    public event Action<bool> OnShow
    {
        add
        {
            lock (this)
                aot += value;
        }
        remove
        {
            lock (this)
                aot -= value;
        }
    }

    #endregion

    private Vector2 scrollPos = Vector2.zero; //自动滚动
    public List<DevDrawTask> drawTask = new List<DevDrawTask>(); //功能列表 这些都基本不会动的

    public DevWindowTask(int _windowID,Rect _defaultPos,DevDrawTask _firstTask,bool _visible = false)
    {
        this.windowID = _windowID;
        this.label = _firstTask.label;
        // Rect is a struct, so position starts as a copy of defaultPos and later changes to
        // position leave defaultPos unchanged.
        this.position = this.defaultPos = _defaultPos;//加个false体验比较好
        // Assigning through the property would raise OnShow, but no handler can be attached yet
        // inside the constructor.
        this.visible = _visible;

        // Reversing around Add inserts the task at the front; on the still-empty list this gives
        // the same result as a plain Add.
        this.drawTask.Reverse();
        this.drawTask.Add(_firstTask);
        this.drawTask.Reverse();
        this.scrollPos = Vector2.zero;
    }

    /// <summary>
    /// 窗口唯一标识码
    /// 该属性非空时将在DevGUILayout中进行调度
    /// 为空时则仅仅存储调试信息
    /// </summary>
    public int windowID { get; private set; }
    public string label { get; private set; }

    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            // Handlers run only on a real change, so assigning the same value twice raises
            // nothing.
            bool change = !(_visible == value);
            _visible = value;
            if (change && aot!=null)
            {
                aot(_visible);
            }
        }
    }

    /// <summary>
    /// 检测DevWindowTask自身情况
    /// 是否存在调度任务
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            return drawTask.Count == 0;
        }
    }
    
    /// <summary>
    /// 当GUI被调用时
    /// 接受绘制信息
    /// </summary>
    /// <param name="_id">_winId即该window regin ID号</param>
    public void UpdateGUI(int _id)
    {
        if (_id != windowID || !visible)
            return;

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        DrawAllTasks();
        GUILayout.EndScrollView();

        if (allowDrag)
        {
            // The drag rect is in window-local coordinates and covers the whole window, and it is
            // set after the tasks are drawn.
            GUI.DragWindow(new Rect(0, 0, position.width, position.height));
        }
    }

    /// <summary>
    /// 唯一调度作用
    /// 将会调度 DevDrawTask 享元
    /// 从后进先出原则调用效果比较好
    /// 调试过程中可能会删除 DevDrawTask 的情况
    /// </summary>
    private void DrawAllTasks()
    {
        // Walking backwards means RemoveAt does not shift the tasks still to be visited, and it
        // draws the list from last to first.
        for (int i = drawTask.Count - 1; i >= 0; i--)
        {
            if (object.ReferenceEquals(null, drawTask[i].target))
            {
                Debug.LogWarning("something is wrong, target not exist.");
                drawTask.RemoveAt(i);
            }
            else
            {
                drawTask[i].OnGUI();
            }
        }
    }
}
