/*
 * Runs a game-service sign-in as a small state machine that advances once per frame in Update and
 * switches itself off when it is done. OnEnable picks the starting state from the saved
 * leaderboard setting. Update then moves from Start to Connecting, Connected and Success, while a
 * shared timeout forces Failed. OnShowAllLeaderboards opens the leaderboard UI only after Success;
 * otherwise it re-enables the component to retry and shows a notice.
 */
using UnityEngine;
using SA.GameServices;
using Core;
using Gui;

namespace View
{
public class GameServiceLogin : MonoBehaviour
{
    public float _timeOut = 20f;
    private float _timer;

    private float _stateTimer;
    private EConnectionStates __connectionStates;
    /// <summary>
    /// Every assignment, even of the same state, zeroes _stateTimer, so it measures the time spent
    /// in the current state.
    /// </summary>
    private EConnectionStates _connectionStates
    {
        get
        {
            return __connectionStates;
        }
        set
        {
            _stateTimer = 0f;
            __connectionStates = value;
        }
    }

    public EConnectionStates GetCurrentState
    {
        get
        {
            return _connectionStates;
        }
    }

    public void OnShowAllLeaderboards()
    {
        if (_connectionStates == EConnectionStates.Success)
        {
            SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
        }
        else
        {
            // Turning the component back on makes Unity call OnEnable, which restarts the attempt
            // at Start unless leaderboards are switched off.
            enabled = true;

            string text = Localization.Get("ui.gameservice.noconnection");
            Game.Instance._contentManager._serverMessage.ShowPopupMessage(text, Color.red, 1);
        }
    }

    private void OnEnable()
    {
        if (GamePrefs.GetInt("LeaderboardOn", 1) != 0)
        {
            _timer = 0f;
            _stateTimer = 0f;
            _connectionStates = EConnectionStates.Start;
        }
        else
        {
            // Starting the timer at the timeout makes the attempt count as expired at once, and
            // the next Update disables the component.
            _timer = _timeOut;
            _connectionStates = EConnectionStates.Failed;
        }
    }
    private void Update()
    {
        _stateTimer += Time.deltaTime;
        _timer += Time.deltaTime;

        if (_timer > _timeOut)
        {
            _connectionStates = EConnectionStates.Failed;
        }

        switch (_connectionStates)
        {
            case EConnectionStates.Start:
                SA_Singleton<UM_GameServiceManager>.Instance.Connect();
                _connectionStates = EConnectionStates.Connecting;
                break;
            case EConnectionStates.Connecting:
                if (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
                {
                    _connectionStates = EConnectionStates.Connected;
                }
                break;
            case EConnectionStates.Connected:
                if (_stateTimer > 0.2f)//wait a very short time until cliek can be accepted
                {
                    _connectionStates = EConnectionStates.Success;
                }
                break;
            case EConnectionStates.Failed:
            case EConnectionStates.Success:
                enabled = false;
                break;
        }
    }

    public enum EConnectionStates
    {
        Start, Connecting, Connected, Failed, Success
    }
}


} // namespace View
