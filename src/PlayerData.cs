using System;

// Everything that is saved between sessions. The initial values are a new game's.
[Serializable]
public class PlayerData {
    public int coins = 1000;
    public int currentWin = 0;
    public int currentBet = 1;
    public int totalBet = 9;
    public int lines = 9;
    public int numberOfFreeSpins = 0;
    public int lang = 0;
    public int daysInRow = 0;

    public bool music = true;
    public bool sounds = true;
    public bool showTutorial = true;

    // DailyRewards' milliseconds; 0 means no daily check has run yet.
    public long lastDailyRewardTime = 0;
}
