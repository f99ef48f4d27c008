/*
 * Unity asset object that holds an animation-event callback and an EfaLoader reference.
 */
using UnityEngine;
using System;
using EvdaFen.Efa;

public class AnimationFSM : ScriptableObject{
	public Action<AnimationEvent> EndAction;
	public EfaLoader theObject;
}
