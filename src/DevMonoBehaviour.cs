using UnityEngine;

/// <summary>
/// DevTask MonoBehaviour
/// 自动写入DEV系统之中
/// 代码占位
/// </summary>
public class DevMonoBehaviour : MonoBehaviour 
{
    #region 生命阶段

    /// <summary>
    /// 生命阶段函数
    /// 这里在该对象OnEnable时
    /// 自动Register到DevManager中进行调度
    /// 需要OnEnable的话请Override此方法
    /// </summary>
    public virtual void OnEnable()
    {
        // Overrides must call base.OnEnable, or this object never registers.
        this.Register();
    }

    /// <summary>
    /// 这里在该对象OnDisable时
    /// 将自动删除对应的Task
    /// 需要OnDisable的话请Override此方法
    /// </summary>
    public virtual void OnDisable()
    {
        // Overrides must call base.OnDisable, or its tasks stay registered after the object is
        // disabled.
        this.UnRegister();
    }

    /// <summary>
    /// 手动进入DevSingleTon<DevManager>
    /// </summary>
    public void Register()
    {
        // Instance is null when no active DevManager exists, and then registering is silently
        // skipped.
        if (!object.ReferenceEquals(null, DevSingleTon<DevManager>.Instance))
        {
            DevSingleTon<DevManager>.Instance.Register(this);
        }
    }

    /// <summary>
    /// 手动删除DevSingleTon<DevManager>
    /// </summary>
    public void UnRegister()
    {
        if (!object.ReferenceEquals(null, DevSingleTon<DevManager>.Instance))
        {
            DevSingleTon<DevManager>.Instance.UnRegister(this);
        }
    }

    #endregion

    #region GUI回调

    /// <summary>
    /// Dev系统调度到自定义方法
    /// 其中DevGUICallBack特性标注的将在DevWindow中呈现
    /// 未标注的位Window装饰用方法
    /// </summary>
    [DevGUICallBack("", 0f, 0f, 0f, 0f, false)]
    public virtual void HandleDebugGUI() { }

    #endregion
}
