/*
 * Pairs a tk2d sprite collection with a sprite index, and resolves the sprite definition and its
 * material on every access.
 */
using System;
using UnityEngine;

[Serializable]
public class GSSpriteData
{
	[SerializeField]
	public tk2dSpriteCollectionData collection;

	[SerializeField]
	public int id;

	/// <summary>
	/// True whenever a collection is assigned; id is not checked against spriteDefinitions here.
	/// </summary>
	public bool isValid
	{
		get
		{
			if (collection != null)
			{
				return true;
			}
			return false;
		}
	}

	public Material material
	{
		get
		{
			return collection.spriteDefinitions[id].material;
		}
	}

	public tk2dSpriteDefinition definition
	{
		get
		{
			return collection.spriteDefinitions[id];
		}
	}

	public GSSpriteData(tk2dSpriteCollectionData collection, int id)
	{
		this.collection = collection;
		this.id = id;
	}
}
