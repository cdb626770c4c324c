using UnityEngine;
using System.Collections;
using Common.QRDebug;

namespace Gui.PlayerInfo.FinalResult {

/// <summary>
/// Submits the final score to the current package's leaderboard once, then shows that leaderboard.
/// </summary>
public class GuiPlayerSubmitScore : MonoBehaviour {

	private bool _submit;
	private float _timer;
	/// <summary>
	/// Overwritten from the login timeout when enabled.
	/// </summary>
	private float _timeOut = 10f;

	private IEnumerator ScoreSubmittedCoroutine(UM_Leaderboard leaderboard) {
		 Core.Game.Instance._contentManager._serverMessage.ShowPopupMessage(Localization.Get("ui.gameservice.scoresubmitted"), Color.green);
		 Core.Game.Instance.WasGameScoreSent = true;
		 yield return new WaitForSeconds(2);
		
		 SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(leaderboard);
	}	
	
    void OnEnable() {
		// if there is no leaderboard, don't let the score be submitted (so we don't show the 'score submitted' popup)
        if (Core.Game.Instance._packageWithLeaderboard != string.Empty && GamePrefs.GetInt("LeaderboardOn", 1) != 0) {
            _timer = 0;
            _timeOut = Core.Game.Instance._gameServiceLogin._timeOut;
            // A score already sent for this game is not sent again.
            _submit = Core.Game.Instance.WasGameScoreSent;
        } else {
            // Without a leaderboard the timer starts at the timeout and _submit blocks any
            // submission.
            _timer = Core.Game.Instance._gameServiceLogin._timeOut;
            _submit = true;
        }
    }
	
    void Update() {
		// don't submit score if there is no leaderboard (so we don't show the 'score submitted' popup)
		if (_submit) {
			return;
		}

        bool loginSuccess = Core.Game.Instance._gameServiceLogin.GetCurrentState == View.GameServiceLogin.EConnectionStates.Success;
        // On the first frame, connecting starts unless login succeeded and the service is
        // connected; the timer then runs toward the timeout.
        if (_timer == 0) {
            if ((loginSuccess && SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) || (!loginSuccess)) {
				Core.Game.Instance.OnConnectToGameServices();
                _timer += Time.deltaTime;
                return;
            }
        }
		
        _timer += Time.deltaTime;
        if (loginSuccess) {
				MasterAudio.PlaySound("QuestionCorrect");
                if (SA_Singleton<UM_GameServiceManager>.Instance.player != null) {
                    ScreenMessageQueue.LogMessage("player id: " + SA_Singleton<UM_GameServiceManager>.Instance.player.PlayerId);
                    ScreenMessageQueue.LogMessage("player name: " + SA_Singleton<UM_GameServiceManager>.Instance.player.Name);
                } else {
                    ScreenMessageQueue.LogMessage("player not found!");
                }
                Model.RPG.Characters.Player player = (Model.RPG.Characters.Player) Core.Game.Instance.GetDungeonFloor.GetLocalPlayer._character;
                string currentPackageId = Core.Game.Instance._packageWithLeaderboard;
                UM_Leaderboard leaderboard = MasterManager.Leaderboard.GetLeaderboard(currentPackageId);
				if (leaderboard != null) {
					SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(leaderboard, ((long) player.Score));
					StartCoroutine(ScoreSubmittedCoroutine(leaderboard));

					ScreenMessageQueue.LogMessage("player score " + player.Score + " submitted!");
				} else {
					ScreenMessageQueue.LogMessage("player score not submitted! leaderboard missing <" + leaderboard + ">");
				}
				// Setting _submit stops every later Update step, including the timeout popup and
				// the Escape check.
				_submit = true;
        }
		
        // Failure popup only if nothing was submitted before the timeout.
        if (_timer > _timeOut) {
			// check whether score was already submitted
			if (!_submit) {
				Core.Game.Instance._contentManager._serverMessage.ShowPopupMessage(Localization.Get("ui.gameservice.scoresubmissionfailed"), Color.red);
				ScreenMessageQueue.LogMessage("submit: couldn't establish connection to play services!");
			}
			_submit = true;
        }

        // Escape finishes the game only while _submit is still false.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Core.Game.Instance.OnFinishCurrentGame();
        }
	}	
}
}
