/*
 * Ties a dungeon item model to a scene object that shows it on the floor. The constructor builds
 * the view, subscribes to the item's pick-up event and then places the view at the item's grid
 * position; that order matters, because placing reads the view's transform. A pick-up plays an
 * open animation and a sound, then two chained tweens lead to a disappear effect and to
 * DestroyItemView, which destroys the scene object and raises HandleDestroyView so
 * DungeonFloorAdapter.OnItemDestroyView drops this adapter from its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Model.RPG.Items;
using Model.Dungeon;
using View.Items;
using MathExtension;
using Core;

namespace Adapter.Items
{
public class DungeonItemAdapter
{
	public class List : System.Collections.Generic.List<DungeonItemAdapter>
	{
		public List ()
		{
		}

		/// <summary>
		/// Shows count and reserved capacity, such as "3 (4)" for three adapters in a list with
		/// room for four.
		/// </summary>
		public override string ToString ()
		{
			return Count + " (" + Capacity + ")";
		}

	}

	protected Model.Dungeon.DungeonItem _dungeonItem;
	protected View.Items.DungeonItemView _dungeonView;

	/// <summary>
	/// Wraps the item and position in a new DungeonItem and runs the main constructor.
	/// </summary>
	public DungeonItemAdapter (Model.RPG.Items.Item item, int2 position)
		: this (new Model.Dungeon.DungeonItem (item, position))
	{
	}

	public DungeonItemAdapter (Model.Dungeon.DungeonItem dungeonItem)
	{
		_dungeonItem = dungeonItem;

		CreateItemView ();

		// attach events
		GetItem.HandlePickUpItem += OnPickUpItem;
		
		OnPositionChanged ();
	}

	#region properties
	public Model.RPG.Items.Item GetItem { get { return _dungeonItem._item; } }
	public Model.Dungeon.DungeonItem GetDungeonItem { get { return _dungeonItem; } }
	public View.Items.DungeonItemView GetDungeonView { get { return _dungeonView; } }
	public int2 Position { get { return _dungeonItem._position; } }
	#endregion
	#region unhook handlers

	public void UnhookDungeonItemHandles ()
	{
		GetItem.HandlePickUpItem -= OnPickUpItem;
	}
	#endregion
	#region handle events
	/// <summary>
	/// The 0.1 s tween only delays the disappear effect; the 0.4 s tween lets that effect play
	/// before the view is destroyed and the handler unhooked.
	/// </summary>
	void OnPickUpItem (Item item)
	{
		// animated picking up items
		_dungeonView.transform.GetComponentInChildren<Animation> ().Play ("open");
		MasterAudio.PlaySound ("OpenMonsterChest");
		Go.to (_dungeonView.transform, 0.1f, new GoTweenConfig ().onComplete (
			delegate(AbstractGoTween x) {
			
			Core.Game.Instance._visualEffectPool.StartVisualEffect ("Disappear", Position, Position, null); 
			Go.to (_dungeonView.transform, 0.4f, new GoTweenConfig ().onComplete (
			delegate(AbstractGoTween y) {
			DestroyItemView (); 
			UnhookDungeonItemHandles (); 
			}));
		}));
	}
	#endregion
	#region position
	void OnPositionChanged ()
	{
		// Converts the grid position to a local scene position at the depth used for floor icons.
		_dungeonView.transform.localPosition = View.ModelToView.GetVector3 (_dungeonItem._position, Game.DepthPosition.FloorIcons);
	}
	#endregion
	#region view

	/// <summary>
	/// Uses the pooled graphic for the item's AssetID when the pool has one; otherwise falls back
	/// to an icon built by the floor view, made to face the camera with Billboard. Both paths
	/// parent the holder object under FloorRootTransform and give it a DungeonItemView, and the
	/// fallback needs MasterAdapter.FloorAdapter, which the DungeonFloorAdapter constructor sets.
	/// </summary>
	public void CreateItemView ()
	{
		View.GraphicAssetPool assetPool = MasterAdapter.ItemAssetPool;
		GameObject gameObject = new GameObject (GetItem.Name);
		
		if (assetPool.Contains (GetItem.AssetID)) {
			GameObject instance = assetPool.CreateGraphicAssetByID (GetItem.AssetID.ToString ());
			
			instance.transform.parent = gameObject.transform;
			gameObject.transform.localPosition = new Vector3 (0, 0, 0);
			gameObject.transform.parent = MasterAdapter.FloorRootTransform;
			
			
			_dungeonView = gameObject.AddComponent<View.Items.DungeonItemView> ();
			
			instance.transform.localPosition = new Vector3 (0, 0, 0);

		} else {
			gameObject.transform.localPosition = new Vector3 (0, 0, 0);
			gameObject.transform.parent = MasterAdapter.FloorRootTransform;
			
			_dungeonView = gameObject.AddComponent<View.Items.DungeonItemView> ();


			GameObject tempIconView = MasterAdapter.FloorAdapter._dungeonFloorView.CreateItem (GetItem).gameObject;
			
			tempIconView.transform.parent = gameObject.transform;
			tempIconView.AddComponent<View.Camera.Billboard> ();
		}
		
	}

	/// <summary>
	/// Listeners are told only after the view is destroyed and the field is cleared.
	/// </summary>
	public void DestroyItemView ()
	{
		UnityEngine.Object.Destroy (_dungeonView.gameObject);
		_dungeonView = null;

		if (HandleDestroyView != null) {
			HandleDestroyView (this);
		}
	}
	#endregion

	#region events
	public event DungeonItemAdapterEventDelegate HandleDestroyView;

	public delegate void DungeonItemAdapterEventDelegate (DungeonItemAdapter itemAdapter);
	#endregion
	#region update

	/// <summary>
	/// Virtual so derived adapters can decide visibility; this base version turns the renderer on
	/// in every case.
	/// </summary>
	public virtual void UpdateVisibility ()
	{
            GetDungeonView.EnableRenderer (true);
	}
	#endregion
	#region to string

	public override string ToString ()
	{
		return string.Format ("[DungeonItemAdapter:{0} {1}]", GetItem.Name, Position);
	}
	#endregion
}
}
