/// <summary>
/// The game's run states: running, paused or stopped.
/// </summary>
public enum GameState {
	RUN, PAUSE, STOP
}
