/*
 * Opens the current package's leaderboard after connecting to game services, giving up after
 * _timeOut seconds. Reset disables the component when the leaderboard preference is off. On its
 * first frame, Update starts a connection if needed. Once login succeeds it shows the leaderboard
 * and then disables itself.
 */
using UnityEngine;

namespace Gui.PlayerInfo.FinalResult {
	[System.Serializable]
	public class GuiPlayerRanking : MonoBehaviour {
		
		private float _timer;
		public float _timeOut = 5f;
		
		public void Reset() {
			if (GamePrefs.GetInt("LeaderboardOn", 1) != 0) {
				_timer = 0;
			} else {
				// Disabling here stops Update from ever running.
				enabled = false;
			}
		}
		
		void Update() {
			// This state is read before any connect call in the frame, and it feeds the timeout
			// message below.
			UM_ConnectionState connectionState = SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate;
			bool loginSuccess = Core.Game.Instance._gameServiceLogin.GetCurrentState == View.GameServiceLogin.EConnectionStates.Success;
			
			// On the first frame, connecting to game services starts unless login succeeded and the
			// service is connected; the timer then runs toward the timeout.
			if (_timer == 0) {
				if ((loginSuccess && SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) || (!loginSuccess)) {
					Core.Game.Instance.OnConnectToGameServices();
					_timer += Time.deltaTime;
					return;
				}
			}
			
			_timer += Time.deltaTime;
			if (loginSuccess) {
				MasterAudio.PlaySound("QuestionAppear");
				if (SA_Singleton<UM_GameServiceManager>.Instance.player != null) {
					Common.QRDebug.ScreenMessageQueue.LogMessage("player id: " + SA_Singleton<UM_GameServiceManager>.Instance.player.PlayerId);
					Common.QRDebug.ScreenMessageQueue.LogMessage("player name: " + SA_Singleton<UM_GameServiceManager>.Instance.player.Name);
					
					string currentPackageId = Core.Game.Instance._packageWithLeaderboard;
					UM_Leaderboard leaderboard = MasterManager.Leaderboard.GetLeaderboard(currentPackageId);
					
					if (leaderboard != null) {
						SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(leaderboard);
					} else {
						Common.QRDebug.ScreenMessageQueue.LogMessage("leaderboard not found! <" + leaderboard + ">");
					}
				} else {
					Common.QRDebug.ScreenMessageQueue.LogMessage("player not found!");
				}
				// Setting the timer to the timeout makes the check below disable the component
				// this same frame, so the leaderboard opens once.
				_timer = _timeOut;
			}
			
			if (_timer >= _timeOut) {
				if (connectionState != UM_ConnectionState.CONNECTED) {
					Common.QRDebug.ScreenMessageQueue.LogMessage("ranking: couldn't establish connection to play services!");
				}
				this.enabled = false;
			}
		}
	}
}
