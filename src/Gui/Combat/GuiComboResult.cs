/*
 * Shows the outcome of a combo. ShowComboResult makes the panel visible and starts a coroutine.
 * The coroutine writes the multiplier, the player's base hits and the enemy's hits, and turns off
 * every tween on the enemy label. After 0.8 seconds it replaces the player figure with the
 * multiplied total. ResetView restarts the panel's tweens.
 */
using System.Collections;
using Core;
using NGUIExtension;
using UnityEngine;

namespace Gui.Combat
{
    public class GuiComboResult : AbstractGuiPanel
    {
        public UILabel _playerTotalHit;
        public UILabel _enemyTotalHit;
        public UILabel _comboValue;

        public UIExTweenRestart _tweenRestart;
        
        public override void ResetView()
        {
            _tweenRestart.Restart();
        }

        public void ShowComboResult(float comboValue, int playerTotalHit, int playerTotalHitComboMultiplied, int enemyTotalHit)
        {
            GuiManager.ShowPanel(_uiPanel);
            StartCoroutine(ShowComboResultCoroutine(comboValue, playerTotalHit, playerTotalHitComboMultiplied, enemyTotalHit));
        }
        
        private IEnumerator ShowComboResultCoroutine(float comboValue, int playerTotalHit, int playerTotalHitComboMultiplied, int enemyTotalHit)
        {
            _comboValue.text = "x" + comboValue;
            _playerTotalHit.text = "+" + playerTotalHit;
            _enemyTotalHit.text = "-" + enemyTotalHit;

            // Disable all UITweens on the enemy hit label.
            UITweener[] ts = _enemyTotalHit.GetComponents<UITweener>();
            foreach (UITweener t in ts)
            {
                t.enabled = false;
            }

            // The base hits are shown first. For example, with 10 hits and a total of 15, the
            // label reads "+10" and then "+15" after the wait.
            yield return new WaitForSeconds(0.8f);

            _playerTotalHit.text = "+" + playerTotalHitComboMultiplied;

            yield return null;
        }
    }
}
