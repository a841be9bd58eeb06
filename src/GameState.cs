// IDLE comes first: it is the value a static GameState field starts with.
public enum GameState {
    IDLE,
    SPINNING,
    SPINNING_FINISHED,
    SPINNING_FINISHED_TAKEWIN,
    SPINNING_FINISHED_TIPCARD,
    SPINNING_FINISHED_CHESTS,
    PAYTABLE,
    MENU
}
