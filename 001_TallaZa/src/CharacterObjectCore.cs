/*
 * When destroyed, removes its game object from the character object manager, but only if Start has
 * already cached it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterObjectCore : MonoBehaviour
{
	private CharacterObjectManager manager;

	void Start()
	{
		manager = CharacterObjectManager.Instance;
	}

	void OnDestroy()
	{
		if (manager != null)
		{
			manager.Remove(gameObject);
		}
	}
}
