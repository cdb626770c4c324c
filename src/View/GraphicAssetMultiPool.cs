/*
 * Maps string IDs to fixed-size rings of GameObjects, built lazily from the inspector array on
 * first lookup. Each ring holds the linked view plus clones of it, handed out in turn by GetNext.
 * CreateGraphicAssetByID takes the next ring member as a template, then instantiates, scales and
 * activates a copy of it.
 */
using UnityEngine;
using System.Collections.Generic;
using View;
using Events;
using Gui;

namespace View
{

/// <summary>
/// One Pool for all GameObjects defined by an ID string.
/// </summary>
public class GraphicAssetMultiPool : MonoBehaviour
{
	protected class GameObjectPool
	{
		public int _currentIndex = 0;
		public GameObject[] _gameObjects;
		private int _size = 0;
		/// <summary>
		/// Slot 0 is the source object itself, so a size of 0 fails on that assignment. Clones
		/// share the source's parent, are named source_1, source_2 and so on, and start inactive.
		/// </summary>
		public GameObjectPool(int size, GameObject source)
		{
			_size = size;
			_gameObjects = new GameObject[size];
			_gameObjects[0] = source;
			for (int i = 1; i < size; i++)
			{
				_gameObjects[i] = (GameObject)Instantiate(source);
				_gameObjects[i].transform.parent = source.transform.parent;
				_gameObjects[i].name = source.name + "_" + i;
				_gameObjects[i].SetActive(false);
			}
			_currentIndex = 0;
		}

		public GameObject GetNext()
		{
			GameObject res = _gameObjects[_currentIndex];
			// The ring is handed out round robin: with size 3, calls return slots 0, 1, 2, 0 and
			// so on.
			_currentIndex = (_currentIndex + 1) % _size;
			return res;
		}
	}
	[System.Serializable]
	public class GraphicAssetIDLink
	{
		public string _assetID;
		public GameObject _assetView;
		// maximum simultaneous (sic!) instances of _assetView
		public int _maxInstances = 1;
	}

	public GraphicAssetIDLink[] _graphicAssetIDLink;
	public float _scaleFactor = 1f; // scale factor for *all* graphic assets that are to be copied

	private Dictionary<string, GameObjectPool> _assetPools;
	protected Dictionary<string, GameObjectPool> AssetPools
	{
		get
		{
			if (_assetPools == null)
			{
				CreateAssetPool();
			}
			return _assetPools;
		}
	}

	public List<string> GetKeys()
	{
      	List<string> res = new List<string>(AssetPools.Keys);
      	return res;
	}
	
	private void CreateAssetPool()
	{
		_assetPools = new Dictionary<string, GameObjectPool>();
		foreach (GraphicAssetIDLink gail in _graphicAssetIDLink)
		{
			// Dictionary.Add throws on a repeated _assetID, so every ID in the array must be
			// unique.
			_assetPools.Add(gail._assetID, new GameObjectPool(gail._maxInstances, gail._assetView));
		}
	}
		
	public bool Contains(string symbol)
	{
		return AssetPools.ContainsKey(symbol);
	}

	public GameObject CreateGraphicAssetByID(string symbol)
	{
		GameObject source = GetGraphicAssetByID(symbol);
		GameObject instanceRef = CopyGraphicAsset(source);
		instanceRef.SetActive(true);
		return instanceRef;
	}

	// copy asset from pool
	public GameObject CopyGraphicAsset(GameObject source)
	{
		GameObject instanceGo = (GameObject)Instantiate(source);
		// reset transform
		instanceGo.transform.localPosition = Vector3.zero;
		// Instantiate copies the template's scale, so a template at scale 2 with a factor of 0.5
		// ends at scale 1.
		instanceGo.transform.localScale *= _scaleFactor;
		return instanceGo;
	}

	public GameObject GetGraphicAssetByID(string symbol)
	{
		return AssetPools[symbol].GetNext();
	}
}

}
