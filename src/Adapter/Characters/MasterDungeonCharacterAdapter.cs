/*
 * Shared static template and asset pool read by character adapters, which must be assigned before
 * any adapter is built.
 */
using Model.Dungeon;
using Model.RPG.Characters;
using Model;
using Core;
using UnityEngine;
using MathExtension;
using Adapter.Floors;
using View;
using View.Dungeon;

namespace Adapter.Characters
{
	public class MasterDungeonCharacterAdapter
	{
		public static GameObject TemplateCharacterStatusBar;
		public static GraphicAssetPool CharacterAssetPool;
	}
}
