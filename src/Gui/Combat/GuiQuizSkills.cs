/*
 * Reuses the dungeon skill row but fills it from the player's question skills only.
 */
using Core;
using UnityEngine;

namespace Gui.Combat
{
public class GuiQuizSkills : GuiDungeonSkills
{
	public override void ResetView()
	{
		ResetView(GetPlayerSkills(false));
	}
}
}
