/*
 * Polls the player's score each frame and rewrites the label only when the score differs from the
 * last shown value, which starts at 0 and is shown at Start.
 */
using UnityEngine;
	using Model.RPG.Characters;
using Adapter;

	public class GuiIngameScore : MonoBehaviour {
		
		public UILabel          _scoreLabel;
		public int _currentScore;
		
		void Start() {
			_currentScore = 0;
			_scoreLabel.text = _currentScore.ToString();
		}
		
		private void LazyUpdateScore() {
				int newScore = ((Model.RPG.Characters.Player)MasterAdapter.FloorAdapter.GetPlayer.GetCharacter).Score;
			if (_currentScore != newScore) {
				_currentScore = newScore;
				_scoreLabel.text = _currentScore.ToString();				
			}
		}
	
		void Update() {
			LazyUpdateScore();
		}
}
