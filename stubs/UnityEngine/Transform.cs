// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world values, UI rectangle (pivot in the centre).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();

        public virtual Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return parentValue; } set { SetParent(value); } }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition); }
            set { localPosition = parentValue == null ? value : Unscale(Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), parentValue.lossyScale); }
        }

        static Vector3 Unscale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        /// <summary>
        /// Keeps the local position, rotation and scale, so the world position follows the new
        /// parent. Unity's SetParent(p) and its parent setter keep the world position instead and
        /// change the local values.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            Player.RefreshTree(gameObject);
        }

        public void SetAsFirstSibling()
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Insert(0, this);
            }
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        internal virtual void CopyLocal(Transform src)
        {
            localPosition = src.localPosition;
            localRotation = src.localRotation;
            localScale = src.localScale;
        }

        internal RectTransform ToRect()
        {
            RectTransform rt = new RectTransform { gameObject = gameObject, parentValue = parentValue, children = children };
            rt.CopyLocal(this);
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(this)] = rt;
            }
            foreach (Transform child in children)
            {
                child.parentValue = rt;
            }
            gameObject.components[gameObject.components.IndexOf(this)] = rt;
            gameObject.transform = rt;
            destroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get; set; }
        float z;

        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = parentValue as RectTransform;
                return p == null ? Vector2.zero : new Vector2(((anchorMin.x + anchorMax.x) / 2 - 0.5f) * p.sizeDelta.x, ((anchorMin.y + anchorMax.y) / 2 - 0.5f) * p.sizeDelta.y);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 v = anchoredPosition + AnchorReference; return new Vector3(v.x, v.y, z); }
            set { anchoredPosition = new Vector2(value.x, value.y) - AnchorReference; z = value.z; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - sizeDelta / 2; }
            set { SetOffsets(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + sizeDelta / 2; }
            set { SetOffsets(offsetMin, value); }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = (min + max) / 2;
        }

        internal override void CopyLocal(Transform src)
        {
            base.CopyLocal(src);
            RectTransform r = src as RectTransform;
            if (r != null)
            {
                sizeDelta = r.sizeDelta;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                anchoredPosition = r.anchoredPosition;
            }
        }
    }
}
