// Stand-in for Unity's Transform: a node of the scene hierarchy with local and world position and rotation
// (scale is always 1).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentNode;
		readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent
		{
			get => parentNode;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				SetParent(value, localPosition, localRotation);
				position = p;
				rotation = r;
			}
		}

		internal void SetParent(Transform newParent, Vector3 localPos, Quaternion localRot)
		{
			parentNode?.children.Remove(this);
			parentNode = newParent;
			newParent?.children.Add(this);
			localPosition = localPos;
			localRotation = localRot;
		}

		public Vector3 position
		{
			get => parentNode == null ? localPosition : parentNode.position + Quaternion.Rotate(parentNode.rotation, localPosition);
			set => localPosition = parentNode == null ? value : parentNode.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentNode == null ? localRotation : parentNode.rotation * localRotation;
			set => localRotation = parentNode == null ? value : Quaternion.Inverse(parentNode.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, Vector3.one);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Rotate(Quaternion.Inverse(rotation), p - position);
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Rotate(Quaternion.Inverse(rotation), d);

		// Finds a descendant by a path of child names, "a/b/c".
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) {
					return null;
				}
			}
			return t;
		}

		// Enumerates a copy of the children, so that they may be re-parented during the loop.
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
