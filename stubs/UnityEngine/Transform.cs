// Stand-in for UnityEngine.Transform and RectTransform: a translation-rotation-scale hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 local)
        {
            var p = _localPosition + _localRotation * Vector3.Scale(_localScale, local);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var p = _parent == null ? world : _parent.InverseTransformPoint(world);
            var q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => _parent; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? Engine.RootIndex(this) : _parent.children.IndexOf(this);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var forward = worldPosition - position;
            if (forward.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(forward, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta = new Vector2(100, 100);

        /// <summary>The local x and y, as with an anchor at the parent's pivot.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Only stored in this stub; unlike Unity, it sizes no rect and drives no layout.
        /// </summary>
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
    }
}
