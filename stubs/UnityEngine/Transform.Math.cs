// Stand-in for the Unity engine: the Transform's pose (local and world position, rotation, scale).
namespace UnityEngine
{
    public partial class Transform
    {
        Vector3 localPositionValue;
        Quaternion localRotationValue;
        Vector3 localScaleValue;

        // The world pose held across a parent change.
        Vector3 keptPosition;
        Quaternion keptRotation;
        Vector3 keptScale;

        partial void InitPose()
        {
            localPositionValue = Vector3.zero;
            localRotationValue = Quaternion.identity;
            localScaleValue = Vector3.one;
        }

        partial void KeepWorldPose()
        {
            keptPosition = position;
            keptRotation = rotation;
            keptScale = lossyScale;
        }

        partial void RestoreWorldPose()
        {
            position = keptPosition;
            rotation = keptRotation;
            Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
            localScaleValue = new Vector3(Divide(keptScale.x, parentScale.x), Divide(keptScale.y, parentScale.y), Divide(keptScale.z, parentScale.z));
        }

        // Copies the local pose, or (for the root of a copied tree) the world position and rotation.
        partial void CopyPoseFrom(Transform source, bool world)
        {
            localPositionValue = world ? source.position : source.localPositionValue;
            localRotationValue = world ? source.rotation : source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parent == null ? localPositionValue : parent.TransformPoint(localPositionValue); }
            set { localPositionValue = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotationValue : parent.rotation * localRotationValue; }
            set { localRotationValue = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        internal Vector3 lossyScale
        {
            // The world scale here is the product of the scales along the chain, axis by axis,
            // with each level's rotation ignored. Under a rotated parent with non-uniform scale,
            // this differs from Unity's lossyScale, which accounts for that rotation.
            // RestoreWorldPose divides by this value, so a child kept in place across a parent
            // change gets a local scale that differs from Unity's.
            get { return parent == null ? localScaleValue : Vector3.Scale(parent.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localRotationValue * Vector3.Scale(localScaleValue, position) + localPositionValue;
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parent == null ? position : parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return new Vector3(Divide(p.x, localScaleValue.x), Divide(p.y, localScaleValue.y), Divide(p.z, localScaleValue.z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f)
                rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        // Turns the transform by angle degrees about the world axis through point.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }
}
