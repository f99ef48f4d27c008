/*
 * Forwards adding and removing console commands to the DevConsole on the same GameObject;
 * RequireComponent makes Unity add that console alongside this component.
 */
using UnityEngine;

[RequireComponent(typeof(DevConsole))]
public class ExtendCommand : MonoBehaviour
{

    /// <summary>
    /// 添加Command
    /// </summary>
    /// <param name="_name">指令名称</param>
    /// <param name="_description">指令描述</param>
    /// <param name="_callback">回调</param>
    /// <returns>返回是否添加成功</returns>
    public bool AddCommand(string _name, string _description, TheCommand _callback)
    {
        // The console is looked up on every call rather than cached.
        DevConsole dex = GetComponent<DevConsole>();
        // Returns false instead of throwing when no console is found; otherwise the console's own
        // result is passed through.
        if (dex == null) { return false; }
        return dex.AddCommand(_name, _description, _callback);
    }

    /// <summary>
    /// 删除Command
    /// </summary>
    /// <param name="_name">指令名称</param>
    /// <returns>返回是否删除成功</returns>
    public bool DelCommand(string _name)
    {
        DevConsole dex = GetComponent<DevConsole>();
        if (dex == null) { return false; }
        return dex.DelCommand(_name);
    }

	void Start ()
    {
	
	}
}
