/*
 * Static references shared by adapters: the current floor adapter (set in its constructor), item
 * asset pool, package server and floor root transform.
 */
using UnityEngine;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using View.Dungeon;
using Adapter.Characters;
using Adapter.Server;

namespace Adapter
{
public class MasterAdapter {
	public MasterAdapter ()
	{
	}
	
	public static DungeonFloorAdapter FloorAdapter;
	public static View.GraphicAssetPool ItemAssetPool;

    public static PackageServerAdapter PackageServer = new PackageServerAdapter();
	
	public static Transform FloorRootTransform;
}
}
