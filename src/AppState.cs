/// <summary>
/// The screens and phases of the app. None is the start value and is never entered.
/// </summary>
public enum AppState
{
    None,
    MainMenu,
    SkinStore,
    GameLobby,
    GameLoading,
    Countdown,
    GamePlay,
    GameOver,
    GameSummaryClassic,
    GameSummaryBattle,
    GameSummarySolo
}
