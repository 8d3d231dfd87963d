// Stand-in for the Unity engine: Transform keeps local values exactly as set; world values come from the parent chain.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        private Transform _Parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform()
        {
        }

        internal void SetParentLocal(Transform inParent)
        {
            _Parent?.Children.Remove(this);
            _Parent = inParent;
            inParent?.Children.Add(this);
        }

        /// <summary>
        /// Keeps the world pose, as Unity's setter does.
        /// </summary>
        public Transform parent
        {
            get { return _Parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                SetParentLocal(value);
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        public Transform root
        {
            get { return _Parent == null ? this : _Parent.root; }
        }

        /// <summary>
        /// An index outside the children throws ArgumentOutOfRangeException from the list in this
        /// stub, while Unity throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int inIndex)
        {
            return Children[inIndex];
        }

        public Transform Find(string inName)
        {
            Transform current = this;
            foreach (string part in inName.Split('/'))
            {
                current = current?.Children.FirstOrDefault(c => c.name == part);
            }
            return current;
        }

        public Vector3 position
        {
            get { return _Parent == null ? localPosition : _Parent.TransformPoint(localPosition); }
            set { localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? localRotation : _Parent.rotation * localRotation; }
            set { localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _Parent == null ? localScale : Vector3.Scale(_Parent.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 inPoint)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, inPoint);
            return _Parent == null ? inParent : _Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 inPoint)
        {
            Vector3 inParent = _Parent == null ? inPoint : _Parent.InverseTransformPoint(inPoint);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void Rotate(Vector3 inEulers)
        {
            Rotate(inEulers, Space.Self);
        }

        public void Rotate(Vector3 inEulers, Space inSpace)
        {
            Quaternion turn = Quaternion.Euler(inEulers);
            if (inSpace == Space.Self)
            {
                localRotation = localRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }

        public void Rotate(float inX, float inY, float inZ)
        {
            Rotate(new Vector3(inX, inY, inZ), Space.Self);
        }

        public void Rotate(float inX, float inY, float inZ, Space inSpace)
        {
            Rotate(new Vector3(inX, inY, inZ), inSpace);
        }

        public void Rotate(Vector3 inAxis, float inAngle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(inAngle, inAxis);
        }

        public void LookAt(Transform inTarget)
        {
            LookAt(inTarget.position);
        }

        public void LookAt(Vector3 inWorldPosition)
        {
            Vector3 direction = inWorldPosition - position;
            if (direction.sqrMagnitude > 0)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
    }
}
