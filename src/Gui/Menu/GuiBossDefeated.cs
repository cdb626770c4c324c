/*
 * Stops the music and plays the boss-defeated sound, then restarts the Explore playlist after 1.5
 * seconds. It pops the game state once _startupFinishTime has passed in total, plus one frame.
 */
using System.Collections;
using Core;
using UnityEngine;

namespace Gui.Menu
{
public class GuiBossDefeated : AbstractGuiPanel
{
	public float _startupFinishTime;

	public override void ResetView()
	{
		Game.Instance._musicController.StopPlaylist(false);
		MasterAudio.PlaySound("BossDefeated");

		StartCoroutine(WaitAndStartPlaylist());
	}

	private IEnumerator WaitAndStartPlaylist()
	{
		yield return new WaitForSeconds(1.50f);
		Game.Instance._musicController.StartPlaylist("Explore");
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(_startupFinishTime - 1.50f);
		Game.GetGameStateStack.PopState();
	}
}
}
