/*
 * Holds serializable settings for a spot animation: objects attached to named bones, a
 * HOTween-eased path with its duration and rotation lock, and a blob flag.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

[Serializable]
public class SpotAttachment
{
	public GameObject attachment;
	public string boneName = "RightHand";
}

[Serializable]
public class SpotPath
{
	public EaseType easeType;
	public bool orientToPath;
	public float duration = 1.0f;
	public Axis lockRotationAxis = Axis.X;
}

[Serializable]
public class SpotAnimation
{
	public SpotAttachment[] attachments;
	public SpotPath path;
	public bool hasBlob = true;
}
