// Stand-in for the maker's Alpha library: a pool of GameObjects by prefab name, made with what the
// host registers for that name, and the bounds of an object's renderers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
	public static class GOPool
	{
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly List<GameObject> abandoned = new List<GameObject>();

		/// <summary>
		/// The host's way of handing in what the prefab of that name holds.
		/// </summary>
		public static void Register(string name, Func<GameObject> create)
		{
			prefabs[name] = create;
		}

		/// <summary>
		/// Takes an abandoned object of that name, or makes a new one; activates and parents it.
		/// </summary>
		public static T GetItem<T>(string name, Transform parent) where T : class
		{
			GameObject item = abandoned.Find(go => go.name == name);
			if (item != null)
			{
				abandoned.Remove(item);
			}
			else
			{
				item = prefabs[name]();
				item.name = name;
			}
			item.SetActive(true);
			item.transform.parent = parent;
			return item.GetComponent<T>();
		}

		/// <summary>
		/// An object abandoned twice is still held once.
		/// </summary>
		public static void Abandon(GameObject go)
		{
			if (!abandoned.Contains(go))
				abandoned.Add(go);
		}
	}

	public static class Scene
	{
		/// <summary>
		/// Encloses the Renderers of the object and of its active children.
		/// </summary>
		public static Bounds GetBound(GameObject go)
		{
			Bounds? bound = null;
			Enclose(go.transform, ref bound);
			return bound ?? new Bounds(go.transform.position, new Vector3());
		}

		static void Enclose(Transform transform, ref Bounds? bound)
		{
			Renderer renderer = transform.GetComponent<Renderer>();
			if (renderer != null)
			{
				Bounds own = renderer.bounds;
				if (bound.HasValue)
					own.Encapsulate(bound.Value);
				bound = own;
			}
			foreach (Transform child in transform.children)
			{
				if (child.gameObject.activeSelf)
					Enclose(child, ref bound);
			}
		}
	}
}
