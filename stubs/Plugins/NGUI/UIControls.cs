// Stand-in for NGUI's controls (UIButton, UIProgressBar, UISlider, UIToggle, UIGrid, UIScrollView, UIButtonMessage, TypewriterEffect): values are held and clicks run their handlers.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;

	// A bound command, run on a click after the onClick list.
	[field: System.NonSerialized] public System.Windows.Input.ICommand Command { get; set; }

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// Sent by UICamera when the button's object is clicked.
	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
			if (Command != null && Command.CanExecute(null))
				Command.Execute(null);
		}
		finally
		{
			current = null;
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float before = mValue;
			mValue = Mathf.Clamp01(value);
			if (before != mValue && current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = null;
				}
			}
		}
	}
}

public class UISlider : UIProgressBar
{
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value)
				return;
			mIsActive = value;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}

	protected virtual void OnClick()
	{
		if (enabled)
			value = !value;
	}
}

// Lays its active children out in one row, cellWidth apart.
public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public Transform GetChild(int index)
	{
		int found = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			if (found++ == index)
				return child;
		}
		return null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null)
			return;
		trans.parent = transform;
		Reposition();
	}

	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = new Vector3(cellWidth * index, 0f, child.localPosition.z);
			++index;
		}
	}
}

// Scrolling moves the view's object and shifts its panel's clipping the other way.
public class UIScrollView : MonoBehaviour
{
	public float scrollWheelFactor = 0.25f;

	Vector3 mStartPosition;
	bool mStarted;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	void Remember()
	{
		if (mStarted)
			return;
		mStarted = true;
		mStartPosition = transform.localPosition;
	}

	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
			p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void ResetPosition()
	{
		Remember();
		MoveRelative(mStartPosition - transform.localPosition);
	}

	public void Scroll(float delta)
	{
		MoveRelative(new Vector3(0f, -delta * scrollWheelFactor * 100f, 0f));
	}

	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}

// Sends functionName to target (or to its own object) when clicked.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class TypewriterEffect : MonoBehaviour
{
}
