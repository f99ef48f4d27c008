/*
 * Holds a character's Animator and parents objects onto its humanoid bones by bone name, recording
 * each one in the attachments dictionary for later lookup. Init sets the animator and its
 * controller. It must run before AttachGameObject unless the animator field was set in the
 * inspector. Awake takes the grid from StructureGrid when that singleton exists.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;
using RAIN.Core;
using System;

namespace LanteFen.Controllers
{
    public class AnimatorController : MonoBehaviour
    {

        public RAIN.Core.AIRig aiRig;
        public Animator animator;
        public GFGrid grid;

        private Transform _cachedTransform;

        FingerGestures.Finger _draggingFinger;
        GestureRecognizer _gestureRecognizer;

        public int originalMaxSpeed = 1;
        public bool allowDragging = true;

        private bool _dragging;
        public bool Dragging
        {
            get { return _dragging; }
            private set
            {
                if (_dragging != value)
                {
                    _dragging = value;
                }
            }
        }

        private bool _isIntersect;
        public bool IsIntersect
        {
            get { return _isIntersect; }
            private set
            {
                if (_isIntersect != value)
                {
                    _isIntersect = value;
                }
            }
        }

        /// <summary>
        /// Not serialized by Unity, so these values are not saved with the component.
        /// </summary>
        [System.NonSerialized]
        public Vector3 lastPosition;
        [System.NonSerialized]
        public Vector3 lastRotation;
        [System.NonSerialized]
        public Vector3 lastScale;

        public Dictionary<string, GameObject> attachments = new Dictionary<string, GameObject>();

        void Awake()
        {
            _cachedTransform = transform;
            if (StructureGrid.Instance != null)
            {
                grid = StructureGrid.Instance.Grid;
            }
        }

        public void Init(RuntimeAnimatorController controller)
        {
            animator = GetComponent<Animator>();
            animator.runtimeAnimatorController = controller;
        }

        public bool AttachGameObject(GameObject go, string boneName)
        {
            // The name must exactly match a HumanBodyBones member, since the string check is
            // case-sensitive; otherwise the method returns false and changes nothing.
            if (Enum.IsDefined(typeof(HumanBodyBones), boneName))
            {
                HumanBodyBones bone = (HumanBodyBones)Enum.Parse(typeof(HumanBodyBones), boneName);
                if (go != null)
                {
                    Transform boneTransform = animator.GetBoneTransform(bone);
                    // Null when the avatar is not humanoid or the bone is not mapped, and in that
                    // case the method also returns false.
                    if (boneTransform != null)
                    {
                        go.transform.parent = boneTransform;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localEulerAngles = Vector3.zero;
                        if (boneName.StartsWith("Left"))
                        {
                            // A negative z scale mirrors objects attached to left-side bones.
                            go.transform.localScale = new Vector3(1f, 1f, -1f);
                        }
                        // A second attach to the same bone replaces the dictionary entry but
                        // leaves the earlier object parented to the bone.
                        attachments[boneName] = go;
                        return true;
                    }
                }
            }
            return false;
        }

        public GameObject FindGameObjectAttachedToBone(string boneName)
        {
            if (attachments.ContainsKey(boneName))
            {
                return attachments[boneName];
            }
            return null;
        }

    }
}
