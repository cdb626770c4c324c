/*
 * Shows per-turn and total hit values for player and enemy, with player values prefixed by a plus
 * and enemy values by a minus. The turn values appear first and the totals 0.8 seconds later.
 */
using System.Collections;
using UnityEngine;

namespace Gui.Combat
{
public class GuiQuizResult : AbstractGuiPanel
{
	public UILabel _playerTotalHit;
	public UILabel _playerHit;
	public UILabel _enemyTotalHit;
	public UILabel _enemyHit;
	public NGUIExtension.UIExTweenRestart _tweenRestart;

	public override void ResetView()
	{
		_tweenRestart.Restart();
	}

	public void ResetText()
	{
		_playerTotalHit.text = "0";
		_enemyTotalHit.text = "0";
	}

	public void ShowQuizResult(int playerHit, int playerTotalHit, int enemyHit, int enemyTotalHit)
	{
		// ShowPanel resets any AbstractGuiPanel on the panel before the coroutine writes the
		// texts.
		Gui.GuiManager.ShowPanel(_uiPanel);
		StartCoroutine(ShowQuizResultCoroutine(playerHit, playerTotalHit, enemyHit, enemyTotalHit));
	}

	private IEnumerator ShowQuizResultCoroutine(int playerHit, int playerTotalHit, int enemyHit, int enemyTotalHit)
	{
		_playerHit.text = "+" + playerHit;
		_enemyHit.text = "-" + enemyHit;

		yield return new WaitForSeconds(.8f);

		_playerTotalHit.text = "+" + playerTotalHit;
		_enemyTotalHit.text = "-" + enemyTotalHit;

		yield return null;
	}
}
}
