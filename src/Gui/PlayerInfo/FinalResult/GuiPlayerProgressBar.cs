/*
 * Shows progress as a bar and an "n/pool" label, growing from empty up to the stored fraction over
 * _duration seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gui.PlayerInfo.FinalResult {
	public class GuiPlayerProgressBar : GuiPlayerProgressAbstract {
		public UILabel			_results;
		public UIProgressBar	_progressBar;

		public float			_duration			= 2f;

		private float			_pool;
		private int				_poolCount;

		protected override void SetProgress(float percentOfPool, int poolCount, List<Model.Quiz.QuizSelection.QuizcardStats> qcstats) {
			_poolCount			= poolCount;
			
			SetPorgressData(percentOfPool);
		}

		private void SetPorgressData(float pool)
		{
			_pool = pool;
		}

		protected override void UpdateResults(float t) {
			float countPool		= Mathf.Min(t, _pool);
			// Example: pool 40, fraction 0.25 and t 0.5 give countPool 0.25 and the label 10/40.
			int cp				= Mathf.CeilToInt(_poolCount * countPool);
			
			if (_results != null) {
				_results.text		= cp + "/" + _poolCount;
			}
			
			if (_progressBar != null) {
				_progressBar.value	= countPool;
			}
		}
		
		void Update() {
			if (_time <= _duration) {
				_time += Time.deltaTime;
				// A duration of zero or less jumps t to 1, so the final value shows at once.
				float t	= (_duration <= 0f ? 1 : (_time / _duration));

				UpdateResults(t);
			}
		}
	}
}
