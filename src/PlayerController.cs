using SmartLocalization;
using System.IO;
using UnityEngine;

public class PlayerController : MonoBehaviour {
    public static PlayerData Data;
    public static PlayerController Player;
    public static int SessionCounter = 0;

    public bool canShowDailyBonus = false;

    // Sound effects only; the music plays from GameController's own AudioSource.
    public AudioSource[] sounds;

    private static string SavePath {
        get { return Path.Combine(Application.persistentDataPath, "playerData.json"); }
    }

    void Awake() {
        Player = this;

        // Loaded in Awake, so every other script's Start already sees the saved values.
        if (File.Exists(SavePath)) {
            Data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath));
        } else {
            Data = new PlayerData();
        }

        SessionCounter++;
    }

    void Start() {
        // Same id -> code mapping as MenuController.OnChangeLanguage.
        switch (Data.lang) {
            case 0: LanguageManager.Instance.ChangeLanguage("en"); break;
            case 1: LanguageManager.Instance.ChangeLanguage("de"); break;
            case 2: LanguageManager.Instance.ChangeLanguage("es"); break;
            case 3: LanguageManager.Instance.ChangeLanguage("fr"); break;
            case 4: LanguageManager.Instance.ChangeLanguage("it"); break;
            case 5: LanguageManager.Instance.ChangeLanguage("pt-BR"); break;
        }

        // A win saved before quitting is still pending: resume where it can be taken or gambled.
        // GameController.doOnStart leaves this state alone.
        if (Data.currentWin > 0) {
            GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
        }

        // The daily check waits for the time reply, so it runs on the server's clock when online.
        Dallefen.NetworkTools.i.onTimeReceived = checkDailyReward;
        Dallefen.NetworkTools.i.StartNetworkAndTimeCheck();
    }

    private void checkDailyReward() {
        if (Data.lastDailyRewardTime == 0) {
            // First launch: start the clock, no reward yet.
            Log.l("Daily reward: first launch");
            Data.lastDailyRewardTime = DailyRewards.CurrentTimeMillis;
            Save();
            return;
        }

        float days = DailyRewards.getDaysFrom(Data.lastDailyRewardTime);
        Log.l("Daily reward: days since last " + days);

        if (days < 1) {
            return;
        }

        if (days < 2) {
            // The next day of the streak; after the 15th it starts over.
            Data.daysInRow++;
            if (Data.daysInRow > 15) {
                Data.daysInRow = 1;
            }
        } else {
            // A day was missed.
            Data.daysInRow = 1;
        }

        Log.l("Daily reward: day " + Data.daysInRow);
        canShowDailyBonus = true;
        Data.lastDailyRewardTime = DailyRewards.CurrentTimeMillis;
        Save();
    }

    public static void Save() {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(Data));
    }

    public void increaseBet() {
        // The bet only goes up while the new total bet can still be paid.
        if ((Data.currentBet + 1) * Data.lines <= Data.coins) {
            Data.currentBet++;
        }

        recalculateValues();
        TextController.Texts.reloadCoinsValues();
    }

    public void decreaseBet() {
        if (Data.currentBet > 1) {
            Data.currentBet--;
        }

        recalculateValues();
        TextController.Texts.reloadCoinsValues();
    }

    public void recalculateValues() {
        Data.totalBet = Data.currentBet * Data.lines;
    }

    public void resetPlayerData(bool showTutorial) {
        // A new game's values; music, sounds, language and the daily streak are settings, so they stay.
        PlayerData newGame = new PlayerData();
        Data.coins = newGame.coins;
        Data.currentWin = newGame.currentWin;
        Data.currentBet = newGame.currentBet;
        Data.lines = newGame.lines;
        Data.totalBet = newGame.totalBet;
        GameController.Game.setNumberOfFreeSpins(0);
        Data.showTutorial = showTutorial;

        GameController.Game.gameBarsController.selectActivePaylines();
        TextController.Texts.reloadCoinsValues();
        Save();
    }

    public void disableSounds() {
        foreach (AudioSource sound in sounds) {
            sound.mute = true;
        }
    }

    public void enableSounds() {
        foreach (AudioSource sound in sounds) {
            sound.mute = false;
        }
    }
}
