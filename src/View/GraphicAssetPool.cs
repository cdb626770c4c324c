/*
 * Maps string IDs to single template GameObjects, built lazily from the inspector array on first
 * access. CreateGraphicAssetByID instantiates a fresh copy of the template for an ID, scales it by
 * _scaleFactor, sets its local position to zero and activates it. The template itself is left as
 * it is.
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
public class GraphicAssetPool : MonoBehaviour
{
	[System.Serializable]
	public class GraphicAssetIDLink
	{
		public string _assetID;
		public GameObject _assetView;
	}

	public GraphicAssetIDLink[] _graphicAssetIDLink;
	public float _scaleFactor = 1f; // scale factor for *all* graphic assets that are to be copied

	private Dictionary<string, GameObject> _assetPools;
	protected Dictionary<string, GameObject> AssetPools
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
		_assetPools = new Dictionary<string, GameObject>();
		foreach (GraphicAssetIDLink gail in _graphicAssetIDLink)
		{
			// A repeated _assetID makes Dictionary.Add throw. The map is built only once, so later
			// edits to the array are not picked up.
			_assetPools.Add(gail._assetID, gail._assetView);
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
		instanceGo.transform.localScale *= _scaleFactor;
		return instanceGo;
	}

	public GameObject GetGraphicAssetByID(string symbol)
	{
		// An ID that is not present throws KeyNotFoundException, so check it with Contains first.
		return AssetPools[symbol];
	}
}

}
