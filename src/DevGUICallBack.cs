using System;

/// <summary>
/// 可调用方法特性标签
/// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DevGUICallBack : Attribute
    {
        /// <summary>
        /// The fields default to empty, zero or false, which is what a bare attribute carries.
        /// </summary>
        public string Label = string.Empty; //标题
        public float width = 0f, height = 0f; //尺寸
        public float top = 0f, left = 0f; //位置
        public bool visible = false; //初始是否可见

        /// <summary>
        /// DevGUI自动调用标签构造方法
        /// </summary>
        /// <param name="label">标题</param>
        /// <param name="width">宽度设定</param>
        /// <param name="height">高度设定</param>
        /// <param name="top">离上位置</param>
        /// <param name="left">离左位置</param>
        /// <param name="visible">是否默认显示</param>
        public DevGUICallBack(string label = "", float width = 0f, float height = 0f, float top = 0f, float left = 0f, bool visible = false)
        {
            // Values are copied into the fields unchecked, so negative or zero sizes pass straight
            // through.
            this.Label = label;
            this.width = width;
            this.height = height;
            this.top = top;
            this.left = left;
            this.visible = visible;
        }
    }
