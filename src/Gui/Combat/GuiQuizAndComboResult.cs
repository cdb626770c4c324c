/*
 * Collects per-turn quiz outcomes into running damage values for player and enemy and shows them
 * in a quiz-result panel, followed in some cases by a combo panel. Call ResetSequenceValues before
 * a sequence and AccumulateValue once per turn. ShowComboResult then shows the quiz result and
 * schedules the combo panel after the quiz tween when every turn succeeded over more than one
 * turn. It returns the total tween time so callers can wait for both panels.
 */
using Core;
using Model.Quiz;
using UnityEngine;

namespace Gui.Combat
{
public class GuiQuizAndComboResult : AbstractGuiPanel
{
	public GuiComboResult _comboResult;
	public GuiQuizResult _quizResult;

	/// <summary>
	/// Current holds the latest turn's value and Max the running total; ShowQuizResult shows both.
	/// </summary>
	private MathExtension.ValueClampMax _playerDealsDmg = new MathExtension.ValueClampMax(0, 0);
	private MathExtension.ValueClampMax _enemyDealsDmg = new MathExtension.ValueClampMax(0, 0);
	private bool _playerMakesCombo;
	private int _turns;

	public override void ResetView()
	{
		_comboResult.ResetView();
		_quizResult.ResetView();

		gameObject.SetActive(true);
	}

	public void ResetSequenceValues()
	{
		_playerDealsDmg.SetValue(0, 0);
		_enemyDealsDmg.SetValue(0, 0);

		_quizResult.ResetText();

		// Starts true and is cleared by the first turn that AccumulateValue gets as failed.
		_playerMakesCombo = true;
		_turns = 0;
	}

	public void ShowQuizResult()
	{
		gameObject.SetActive(true);
		GuiManager.HidePanel(_comboResult._uiPanel);
		_quizResult.ShowQuizResult(_playerDealsDmg.Current, _playerDealsDmg.Max, _enemyDealsDmg.Current,
			_enemyDealsDmg.Max);
	}

	public float ShowComboResult()
	{
		gameObject.SetActive(true);
		ShowQuizResult();

		float time = _quizResult._tweenRestart.GetMaxDuration;
		// Needs at least two turns, all succeeded: three successful turns give _turns 3 and
		// schedule the combo, while a single successful turn does not.
		if (_playerMakesCombo && _turns > 1)
		{
			StartCoroutine(ShowComboResult(time));
			time += _comboResult._tweenRestart.GetMaxDuration;
		}

		return time;
	}

	private System.Collections.IEnumerator ShowComboResult(float delay)
	{
		// Waits out the quiz tween before the quiz panel is hidden and the combo panel replaces
		// it.
		yield return new WaitForSeconds(delay);
		float comboValue = 0f;
		int playerTotalHitComboMultiplied = (int)(_playerDealsDmg.Max * comboValue);

		GuiManager.HidePanel(_quizResult._uiPanel);
		_comboResult.ShowComboResult(comboValue, _playerDealsDmg.Max, playerTotalHitComboMultiplied, _enemyDealsDmg.Max);
	}

	internal void AccumulateValue(QuizResult quizResult)
	{
		int playerAttackDamage = 0;
		int enemyAttackDamage = 0;

		_playerDealsDmg.SetValue(playerAttackDamage, _playerDealsDmg.Max + playerAttackDamage);
		_enemyDealsDmg.SetValue(enemyAttackDamage, _enemyDealsDmg.Max + enemyAttackDamage);

		_playerMakesCombo &= quizResult.didSucceed;
		_turns++;
	}

	internal void HidePanels()
	{
		gameObject.SetActive(false);
		GuiManager.HidePanel(_quizResult._uiPanel);
		GuiManager.HidePanel(_comboResult._uiPanel);
	}
}
}
