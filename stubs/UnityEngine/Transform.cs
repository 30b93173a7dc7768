// A plain stand-in for the Unity engine's Transform (not the engine): the hierarchy and the
// local and world poses, with the parent's scale applied per axis.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[System.NonSerialized] private Transform parentTransform;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
		public Transform Find(string n) => children.Find(c => c.name == n);
		public bool IsChildOf(Transform p) => this == p || parentTransform != null && parentTransform.IsChildOf(p);
		public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			var ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Translate(Vector3 translation, Space relativeTo)
			=> position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}
		public void DetachChildren()
		{
			foreach (var c in new List<Transform>(children)) c.SetParent(null);
		}
	}
}
