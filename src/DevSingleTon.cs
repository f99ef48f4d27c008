/*
 * Generic singleton base for MonoBehaviour types. Instance returns a cached static reference and
 * fills it on first access by searching the loaded objects for a T. Awake claims the slot for the
 * first instance, and any later distinct instance only logs a warning.
 */
using UnityEngine;

/// <summary>
/// DEV系统中原始单例类
/// 泛型继承用必
/// </summary>
/// <typeparam name="T">必须继承MonoBehaviour</typeparam>
public class DevSingleTon<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// 在有必要的特殊情况进行初始化处理
    /// </summary>
    static DevSingleTon()
    {
    }

    /// <summary>
    /// 单例属性
    /// 当从内存里面获取不到时会从全局找
    /// </summary>
    public static T Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed cached object as null, so the search runs
            // again after the instance is destroyed.
            if (DevSingleTon<T>.instance == null)
            {
                // FindObjectOfType returns null when no active T exists, so Instance can still
                // return null.
                DevSingleTon<T>.instance = FindObjectOfType(typeof(T)) as T;
            }

            return DevSingleTon<T>.instance;
        }
    }

    /// <summary>
    /// DevSingleTon初始化方法 
    /// 查看重复 warning
    /// </summary>
    public virtual void Awake()
    {
        if (DevSingleTon<T>.instance != null && DevSingleTon<T>.instance.GetInstanceID() != GetInstanceID())
        {
            Debug.LogWarning("Mutiple instances of singleton " + this.name, this);
        }
        else
        {
            // The as-cast stores null when this component is not actually a T.
            DevSingleTon<T>.instance = this as T;
        }
    }
}
