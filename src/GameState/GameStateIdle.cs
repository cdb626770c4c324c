/*
 * State with no behavior beyond the base game state.
 */
using System;

namespace GameState
{
	[System.Serializable]
	public class GameStateIdle : AbstractGameState
	{
		public GameStateIdle()
		{
		}
	}
}
