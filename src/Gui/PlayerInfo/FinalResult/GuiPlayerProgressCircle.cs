/*
 * Draws three ring sprites and a three-line localized label: the pool share reached, the average
 * correct rate, and the share of cards answered flawlessly. SetProgress reduces the stats to these
 * fractions. Update then animates them, with each ring starting _delay seconds after the previous
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gui.PlayerInfo.FinalResult {
	public class GuiPlayerProgressCircle : GuiPlayerProgressAbstract {
		public UILabel			_results;

		public UISprite			_spritePool;
		public UISprite			_spriteCorrect;
		public UISprite			_spriteBest;

		public float			_delay				= 1f;
		public float			_duration			= 3f;

		private float			_pool;
		private float			_correct;
		private float			_best;

		protected override void SetProgress(float percentOfPool, int poolCount, List<Model.Quiz.QuizSelection.QuizcardStats> qcstats) {
			int progress	= 0;
			float correct	= 0;
			float best		= 0;
			// Cached mode gives no stats, so only the pool ring fills.
			if (qcstats == null) {
				qcstats = new List<Model.Quiz.QuizSelection.QuizcardStats>();
			}
			// Only tested cards add to the sums, but both averages divide by the full list count,
			// so untested cards count as zero. Example: cards with 3 of 4 correct and 2 of 2
			// correct (correctRun 2) give correct 0.875 and best 0.5.
			foreach (Model.Quiz.QuizSelection.QuizcardStats stat in qcstats) {
				if (stat.tested > 0) {
					progress	+= stat.tested;
					correct		+= ((float)stat.correct / (float)stat.tested);
					best		+= (stat.correctRun == stat.tested ? 1 : 0);
				}
			}
			if (progress == 0) { progress = 1; }
			if (qcstats.Count > 0) {
				correct			/= qcstats.Count;
				best			/= qcstats.Count;
			}
			SetPorgressData(percentOfPool, correct, best);
		}

		private void SetPorgressData(float pool, float correct, float best)
		{
			_pool = pool;
			_correct = correct;
			_best = best;
		}

		protected override void UpdateResults(float t) {
			// The delay is the start offset as a fraction of _duration. With _delay 1 and
			// _duration 3, the correct ring starts at t = 1/3 and the flawless ring at t = 2/3.
			float delay			= (_duration <= 0f ? 0f : (_delay / _duration));
			float countPool		= Mathf.Min(t, _pool);
			float countCorrect	= Mathf.Min(Mathf.Max(0, t - 1 * delay), _correct);
			float countBest		= Mathf.Min(Mathf.Max(0, t - 2 * delay), _best);
			
			int cp				= Mathf.CeilToInt(100 * countPool);
			int cc				= Mathf.CeilToInt(100 * countCorrect);
			int cb				= Mathf.CeilToInt(100 * countBest);
			
			_results.text		= cp + "% " + Localization.Get("ui.finaladvanced.current") + "\n" 
								+ cc + "% " + Localization.Get("ui.finaladvanced.correct") + "\n"
								+ cb + "% " + Localization.Get("ui.finaladvanced.flawless"); 
			
			_spritePool.fillAmount		= countPool;
			// The inner rings are scaled by the pool fill.
			_spriteCorrect.fillAmount	= countPool*countCorrect;
			_spriteBest.fillAmount		= countPool*countBest;
		}
		
		void Update() {
			// The timer runs two delays past _duration so the last, late-starting ring can still
			// reach its value.
			if (_time <= (_duration + 2 * _delay)) {
				_time += Time.deltaTime;
				float t	= (_duration <= 0f ? 1 : (_time / _duration));

				UpdateResults(t);
			}
		}
	}
}
