/*
 * Picks a list of per-card quiz stats when the object is enabled, chosen by the display mode, and
 * turns its count into a fraction of the card pool. It hands that fraction to a subclass through
 * SetProgress, then draws frame zero with UpdateResults(0). Subclasses animate from there using
 * the shared _time, which is reset to zero on each enable.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gui.PlayerInfo.FinalResult {
	public abstract class GuiPlayerProgressAbstract : MonoBehaviour {

		public enum DisplayProgress {
			Total,
			Current,
			Last,
			Cached
		}
		public DisplayProgress _current = DisplayProgress.Total;

		protected float _time;

		protected abstract void SetProgress(float percentOfPool, int poolCount, List<Model.Quiz.QuizSelection.QuizcardStats> qcstats);
		
		public void OnEnable() {
			_time = 0;

			List<Model.Quiz.QuizSelection.QuizcardStats> qcstats = null;
			int poolCount	= MasterManager.Quiz.CurrentPackage.Cards.Count;
			int progress	= 0;
			switch (_current) {
			case DisplayProgress.Total:
				qcstats = MasterManager.Quiz.GetQuizcardStatsList();
				break;
			case DisplayProgress.Current:
				qcstats = Core.Game.GetScoreData.GetQuizcardStatsList();
				break;
			case DisplayProgress.Last:
				// Last mode keeps only the cards from the total list whose cardIndex appears
				// nowhere in the current game's list.
				List<Model.Quiz.QuizSelection.QuizcardStats> statsTotal = MasterManager.Quiz.GetQuizcardStatsList();
				List<Model.Quiz.QuizSelection.QuizcardStats> statsCurrent = Core.Game.GetScoreData.GetQuizcardStatsList();
				qcstats = new List<Model.Quiz.QuizSelection.QuizcardStats>();
				foreach (Model.Quiz.QuizSelection.QuizcardStats statT in statsTotal) {
					bool missingFromCurrent = true;
					foreach (Model.Quiz.QuizSelection.QuizcardStats statC in statsCurrent) {
						if (statC.cardIndex == statT.cardIndex) {
							missingFromCurrent = false;
							break;
						}
					}
					if (missingFromCurrent) {
						qcstats.Add(statT);
					}
				}
				break;
			// Cached mode reads progress and pool size from the last pressed package button's
			// package and leaves qcstats null, so SetProgress must accept a null list.
			case DisplayProgress.Cached:
				progress = MasterManager.Packages.GetPackageProgress(Menu.Package.GuiPackageButton._last._packageId);
				poolCount = MasterManager.Packages.GetPackageNumCards(Menu.Package.GuiPackageButton._last._packageId);
				break;
			}
			if (qcstats != null) {
				progress	= qcstats.Count;
			}
			// A zero pool falls back to the preloaded card count, and a zero result still gives 0
			// instead of dividing. Example: 10 stats out of 40 cards gives 0.25.
			if (poolCount == 0) {
				poolCount = MasterManager.Quiz.CardCountPreloaded;
			}
			float percentOfPool = ((progress == 0 || poolCount == 0) ? 0 : ((float)progress) / ((float)poolCount));

			SetProgress(percentOfPool, poolCount, qcstats);
			UpdateResults(0);
		}

		protected abstract void UpdateResults(float t);
	}
}
