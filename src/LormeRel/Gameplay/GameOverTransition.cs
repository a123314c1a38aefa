/*
 * Waits transitionTime seconds after StartTransition, records a session, then switches to the
 * summary state that matches the current game mode.
 */
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class GameOverTransition : MonoBehaviour
    {
        public float transitionTime = 3f;

        public void StartTransition()
        {
            // Invoke is called by method name, so renaming Transition would silently stop the call
            // from ever firing.
            Invoke("Transition", transitionTime);
        }

        void Transition()
        {
            // Game modes with no case below still record the session but change no state.
            SaveManager.instance.SetSessionsCount(1);

            switch (GameplayManager.instance.gameMode)
            {
                case GameMode.Battle:
                    StateManager.instance.ChangeState(AppState.GameSummaryBattle);
                    break;
                case GameMode.Classic:
                    StateManager.instance.ChangeState(AppState.GameSummaryClassic);
                    break;
                case GameMode.Solo:
                    StateManager.instance.ChangeState(AppState.GameSummarySolo);
                    break;
            }
        }
    }
}
