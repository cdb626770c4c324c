/*
 * Startup timer that counts frame time from the last ResetView. Once _startupFinishTime is
 * reached, _startupFinished runs on every later frame. The game-service connect runs a single time
 * when its time is reached, and it is skipped entirely if that time is zero or less, which Awake
 * warns about.
 */
using UnityEngine;

namespace Gui.Menu
{
	public class GuiStartup : AbstractGuiPanel
	{
		public float _startupFinishTime;
		public EventDelegate _startupFinished;
		public float _startToConnectTime;
		public EventDelegate _connectToGameService;
		private float _timer;

		public GuiStartup()
		{
		}

		private void Awake()
		{
			if (_startToConnectTime <= 0)
			{
				Debug.LogWarning("Start to connect (to game services) not set!\n");
			}
		}

		public override void ResetView()
		{
			_timer = 0.0f;
		}

		private void Update()
		{
			_timer				+= Time.deltaTime;
			if (_timer >= _startupFinishTime)
			{
				_startupFinished.Execute();
			}
			if ((_timer >= _startToConnectTime) && (_startToConnectTime > 0))
			{
				// Zeroing the time makes the check fail from then on, so the connect is not
				// repeated.
				_startToConnectTime	= 0.0f;
				_connectToGameService.Execute();
			}
		}
	}
}
