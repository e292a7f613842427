// Stand-in for Unity's Transform and Space: position, rotation and scale in a parent-child hierarchy.
// Reparenting can change whether an object is active, with the same messages as SetActive.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>
	/// Only part of Unity's Transform is here: it has no forward, right, Translate, Find,
	/// childCount or GetChild.
	/// </summary>
	public class Transform : Component
	{
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		bool isRoot
		{
			get { return ReferenceEquals(parentTransform, null); }
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return isRoot ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = isRoot ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return isRoot ? localRot : parentTransform.rotation * localRot; }
			set { localRot = isRoot ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// This is internal here, while Unity's lossyScale is public and read-only.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return isRoot ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; !ReferenceEquals(t, null); t = t.parentTransform)
			{
				if (ReferenceEquals(t, this))
				{
					return;
				}
			}
			if (ReferenceEquals(p, parentTransform))
			{
				return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			Siblings.Remove(this);
			parentTransform = p;
			Siblings.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				localScl = isRoot ? worldScale : Divide(worldScale, p.lossyScale);
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				EngineHost.ActiveChanged(gameObject, !wasActive);
			}
		}

		internal List<Transform> Siblings
		{
			get { return isRoot ? EngineHost.roots : parentTransform.children; }
		}

		public int GetSiblingIndex()
		{
			return Siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings;
			siblings.Remove(this);
			siblings.Insert(index < 0 ? 0 : (index > siblings.Count ? siblings.Count : index), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(Siblings.Count);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, p);
			return isRoot ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = isRoot ? p : parentTransform.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (inParent - localPos), localScl);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRot = localRot * Quaternion.Euler(eulers);
			}
			else
			{
				rotation = Quaternion.Euler(eulers) * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		static Vector3 Divide(Vector3 v, Vector3 by)
		{
			return new Vector3(by.x != 0f ? v.x / by.x : 0f, by.y != 0f ? v.y / by.y : 0f, by.z != 0f ? v.z / by.z : 0f);
		}

		// Takes over another transform's place: its values, parent, place among siblings and children.
		internal Transform Replace(Transform old)
		{
			CopyFrom(old);
			parentTransform = old.parentTransform;
			List<Transform> siblings = old.Siblings;
			siblings[siblings.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform child in children)
			{
				child.parentTransform = this;
			}
			GameObject go = old.gameObject;
			go.components[go.components.IndexOf(old)] = this;
			gameObject = go;
			go.transform = this;
			old.destroyed = true;
			return this;
		}

		internal virtual void CopyFrom(Transform other)
		{
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
		}
	}
}
