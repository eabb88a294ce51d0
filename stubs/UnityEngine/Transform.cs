// Stand-in for UnityEngine (engine core): Transform, the place of an object in the hierarchy and in space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		protected internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value); }
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }

		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies the scales axis by axis up the parent chain. Unity derives lossyScale from
		/// the world rotation and scale, so the two differ under a rotated parent with uneven
		/// scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentValue == null ? local : parentValue.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			return localToWorldMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public void LookAt(Vector3 worldPosition)
		{
			if (worldPosition != position)
				rotation = Quaternion.LookRotation(worldPosition - position);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			SetParentRaw(parent);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			if (wasActive != gameObject.activeInHierarchy)
				PlayerLoop.ActivationChanged(gameObject, !wasActive);
		}

		static float Divide(float a, float b)
		{
			return b == 0 ? a : a / b;
		}

		internal void SetParentRaw(Transform parent)
		{
			if (parentValue != null)
				parentValue.children.Remove(this);
			else
				GameObject.roots.Remove(gameObject);
			parentValue = parent;
			if (parent != null)
				parent.children.Add(this);
			else
				GameObject.roots.Add(gameObject);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public int GetSiblingIndex()
		{
			return parentValue == null ? GameObject.roots.IndexOf(gameObject) : parentValue.children.IndexOf(this);
		}

		/// <summary>
		/// On a root transform, parentValue is null, so this throws in this stub. Unity instead
		/// reorders the root objects of the scene.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = parentValue.children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		/// <summary>
		/// On a root, this and SetAsFirstSibling do nothing in this stub, while Unity moves the
		/// object within the scene's root order.
		/// </summary>
		public void SetAsLastSibling()
		{
			if (parentValue != null)
				SetSiblingIndex(parentValue.children.Count);
		}

		public void SetAsFirstSibling()
		{
			if (parentValue != null)
				SetSiblingIndex(0);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentValue)
				if (t == parent)
					return true;
			return false;
		}

		// Finds a child by name or by a path of names below this transform, active or not.
		public Transform Find(string name)
		{
			Transform current = this;
			if (name == "")
				return this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
					if (child.name == part)
					{
						next = child;
						break;
					}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
