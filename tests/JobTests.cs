/*
 * Drives the game scene end to end through a SceneFixture that each test builds in a using block,
 * so it is disposed when the test ends. Tests feed it typed commands through Run, such as tap,
 * wait, drag, release, type, click and mouse, then check the app state, on-screen text and saved
 * values. Text giving null is read as that element not being shown. The SaveManager singleton is
 * read through Save, and f.Start restarts the scene over the same save, which is how persistence
 * is checked. Round lengths and spawn times are lowered before Play, so the waits and WaitFor
 * limits fit them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LormeRel.AI;
using LormeRel.City;
using LormeRel.Gameplay;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One test a job, through the example's scene and typed commands.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Read on each use, so after f.Start or a new fixture it gives whatever
        /// SaveManager.instance is at that moment.
        /// </summary>
        static SaveManager Save => SaveManager.instance;

        /// <summary>
        /// Walks from the menu to the store and the lobby and back. Each screen's text must appear
        /// only in its own state, and the logo's play flag must be on only while the menu is up.
        /// </summary>
        [Fact]
        public void StartUpEntersTheMenuAndScreensFollowTheState()
        {
            using SceneFixture f = new SceneFixture();
            // Fetched once while the menu is up and kept, because the same Animator is checked in
            // later states and destroyed at the end.
            Animator logo = SceneFixture.Find<Animator>("Logo");
            Assert.Equal(AppState.MainMenu, f.State);
            Assert.Equal("1", f.Text("SummonerLevelText"));

            f.Run("tap StoreButton", "wait 0.5");
            Assert.Equal(AppState.SkinStore, f.State);
            Assert.Equal("Skins", f.Text("StoreTitle"));
            Assert.Null(f.Text("SummonerLevelText"));
            Assert.False(logo.GetBool("play"));

            f.Run("tap BackButton", "wait 0.5");
            Assert.Equal(AppState.MainMenu, f.State);
            Assert.Null(f.Text("StoreTitle"));
            Assert.Equal("1", f.Text("SummonerLevelText"));
            Assert.True(logo.GetBool("play"));

            f.Run("tap PlayButton", "wait 0.5");
            Assert.Equal("Power-ups", f.Text("LobbyTitle"));
            f.Run("tap BackButton", "wait 0.5");
            Assert.Equal(AppState.MainMenu, f.State);
            Assert.Null(f.Text("LobbyTitle"));

            // Left again during its fade-in delay, a screen stays hidden.
            SceneFixture.Find<UITransition>("StoreScreen").delayStart = 0.5f;
            f.Run("tap StoreButton");
            // Called straight after the tap with no wait, so the store is left while its 0.5 s
            // start delay is still running. The wait of 1 outlasts that delay, and the title must
            // still be absent.
            StateManager.instance.ChangeState(AppState.MainMenu);
            f.Run("wait 1");
            Assert.Null(f.Text("StoreTitle"));

            // Destroyed screens, animations and listeners are let go by the state events.
            Object.Destroy(logo.gameObject);
            Object.Destroy(SceneFixture.Find<UITransition>("StoreScreen").gameObject);
            Object.Destroy(SceneFixture.Find<StateListener>("MainMenuLogic").gameObject);
            f.Run("tap PlayButton", "wait 0.5");
            // After the destroys, a state change through PlayButton must still go through. No
            // handler left in StateHandlers may target a destroyed object; `!o` is Unity's test
            // for a destroyed Object.
            Assert.DoesNotContain(SceneFixture.StateHandlers(), d => d.Target is Object o && !o);
        }

        [Fact]
        public void ModeChoiceIsSavedAndRestoredAfterARestart()
        {
            using SceneFixture f = new SceneFixture();
            // Captured before the tap, because choosing Solo must paint ModePanel with the Solo
            // button's own colour.
            Color solo = f.Scene.soloButton.GetComponent<Image>().color;
            f.Run("tap SoloButton");
            Assert.Equal(GameMode.Solo, f.Scene.gameplayManager.gameMode);
            Assert.Equal(solo, SceneFixture.Find<Image>("ModePanel").color);

            // Restarts the scene over the same save, so the mode and the play button's colour must
            // come back from stored data.
            f.Start();
            Assert.Equal(GameMode.Solo, f.Scene.gameplayManager.gameMode);
            Assert.Equal(solo, f.Scene.playButton.GetComponent<Image>().color);
            f.Run("tap PlayButton", "wait 0.5", "tap StartButton", "wait 0.5");
            Assert.Equal("Solo Mode", f.Text("ModeTitle"));
        }

        /// <summary>
        /// From 30 stars the asserts trace the prices: speed takes 10 (30 to 20) and size takes 15
        /// (20 to 5). Invincibility is then refused at 5 stars.
        /// </summary>
        [Fact]
        public void LobbyPowerUpsAreBoughtWithStarsAndRefusedWithout()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            Save.SetCurrentStars(30);
            f.Run("tap PlayButton", "wait 0.5");
            float speed = player.speed;

            f.Run("tap SpeedPowerup");
            Assert.Equal(20, Save.GetCurrentStars());
            Assert.Equal(speed * 2f, player.speed);
            Assert.False(f.Scene.speedPowerup.interactable);
            // The button is no longer interactable, so this second tap must not charge again.
            f.Run("tap SpeedPowerup");
            Assert.Equal(20, Save.GetCurrentStars());

            f.Run("tap SizePowerup");
            Assert.Equal(5, Save.GetCurrentStars());
            Assert.Equal(2, player.currentLevel);

            // With 5 stars left the purchase is refused: nothing is taken, canBeEaten stays true
            // and the button stays usable.
            f.Run("tap InvincibilityPowerup");
            Assert.Equal(5, Save.GetCurrentStars());
            Assert.True(player.canBeEaten);
            Assert.True(f.Scene.invincibilityPowerup.interactable);
            Assert.Equal("5", f.Text("StarCount"));
        }

        [Fact]
        public void QueuedPowerUpsAreHandedOutFreeInTheNextLobbyOnly()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            float speed = player.speed;
            // Queued with no stars in the save. The asserts show that index 0 doubles speed and
            // index 2 clears canBeEaten, while the size button stays open and the level stays at
            // 1.
            f.Scene.gameplayManager.QueueUpPowerUp(0);
            f.Scene.gameplayManager.QueueUpPowerUp(2);

            f.Run("tap PlayButton", "wait 0.5");
            Assert.Equal(speed * 2f, player.speed);
            Assert.False(player.canBeEaten);
            Assert.Equal(1, player.currentLevel);
            Assert.Equal(0, Save.GetCurrentStars());
            Assert.False(f.Scene.speedPowerup.interactable);
            Assert.False(f.Scene.invincibilityPowerup.interactable);
            Assert.True(f.Scene.sizePowerup.interactable);
            // The free counts are back to zero, so the grants were used up on this lobby entry.
            Assert.Equal(0, Save.GetFreeBoostSpeedCount() + Save.GetFreeInvisibilityCount());

            // Leaving and entering the lobby again shows that the effects and the disabled buttons
            // last for that one visit only.
            f.Run("tap BackButton", "wait 0.5", "tap PlayButton", "wait 0.5");
            Assert.Equal(speed, player.speed);
            Assert.True(player.canBeEaten);
            Assert.True(f.Scene.speedPowerup.interactable && f.Scene.invincibilityPowerup.interactable);
        }

        [Fact]
        public void LoadingAndCountdownLeadIntoPlay()
        {
            using SceneFixture f = new SceneFixture();
            // BattleButton picks the mode on the menu before PlayButton, and StartButton in the
            // lobby leads to GameLoading.
            f.Run("tap BattleButton", "tap PlayButton", "wait 0.5", "tap StartButton", "wait 0.5");
            Assert.Equal(AppState.GameLoading, f.State);
            Assert.Equal("Battle Mode", f.Text("ModeTitle"));
            Assert.Equal("Be the last player standing", f.Text("ModeObjective"));

            // Loading gets up to 6 seconds to reach Countdown, and the player must still be
            // inactive then.
            f.WaitFor(AppState.Countdown, 6);
            Assert.False(f.Scene.player.active);
            List<string> seen = new List<string>();
            // Samples every 0.1 s, at most 60 times, for as long as Countdown lasts. Each shown
            // text is kept once in the order first seen, so exactly 3, 2, 1, GO! must appear, with
            // nothing else between.
            for (int i = 0; i < 60 && f.State == AppState.Countdown; i++)
            {
                // ?? prefers the number label and falls back to the GO! label.
                string shown = f.Text("CountdownNumber") ?? f.Text("GoText");
                if (shown != null && !seen.Contains(shown))
                {
                    seen.Add(shown);
                }
                f.Run("wait 0.1");
            }
            Assert.Equal(new[] { "3", "2", "1", "GO!" }, seen);
            Assert.Equal(AppState.GamePlay, f.State);
            Assert.True(f.Scene.player.active);
            Assert.All(f.Scene.bots, b => Assert.True(b.active));
            f.Run("wait 0.5");
            // Half a second into play, the round timer already reads 1:59 in minutes and seconds.
            Assert.Equal("1:59", f.Text("TimerText"));
        }

        [Fact]
        public void AClassicRoundMovesEatsLevelsUpAndPaysItsStars()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // Set before Play, so the round lasts 20 seconds and ends within the WaitFor below.
            f.Scene.gameplayManager.classicTime = 20f;
            f.Play("Classic");
            Vector3 start = player.transform.position;

            // Holds a drag to the right for 3 seconds. The player must move more than 5 units in x
            // and level up from what it ate.
            f.Run("drag 100 0", "wait 3", "release");
            Assert.True(player.transform.position.x > start.x + 5f);
            Assert.True(player.currentExp > 0);
            Assert.True(player.currentLevel > 1);

            f.WaitFor(AppState.GameOver, 20);
            Assert.Equal("GAME OVER", f.Text("GameOverText"));
            Assert.Contains(Amplitude.Events, e => e.name == "End_Game_Classic");
            f.WaitFor(AppState.GameSummaryClassic, 5);
            int rank = f.Scene.gameplayManager.entitiesInPlay[0].entityRanking;
            // The reward is looked up by rank with a zero-based index, so rank 1 reads
            // rewardLevels[0].
            int stars = f.Scene.gameplayManager.rewardLevels[rank - 1];
            Assert.Equal("+ " + stars, f.Text("ClassicStars"));
            Assert.StartsWith(rank.ToString(), f.Text("ClassicRank"));

            // The wallet counts up over time. After 2 seconds the whole reward is saved, and
            // because a new fixture starts with 0 stars, the total equals the reward.
            f.Run("wait 2");
            Assert.Equal(stars, Save.GetCurrentStars());
            Assert.Equal(stars.ToString(), f.Text("StarCount"));
            Assert.Equal(1, Save.GetSessionCount());

            // A credit that comes while another still counts up adds to the whole total.
            f.Scene.wallet.IncrementCounter(500);
            f.Run("wait 0.5");
            // Arrives while the first 500 is still counting. For a reward of 20, both the save and
            // StarCount must then reach 1020.
            f.Scene.wallet.IncrementCounter(500);
            f.Run("wait 4");
            Assert.Equal(stars + 1000, Save.GetCurrentStars());
            Assert.Equal((stars + 1000).ToString(), f.Text("StarCount"));
        }
        [Fact]
        public void ABattleRoundPutsBotsOutOneByOneUntilVictory()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // A dino eater swallows at once (a gulpie one holds its prey through its eat animation).
            f.Run("tap StoreButton", "wait 0.5", "tap GreenSkin", "tap BackButton", "wait 0.5");
            f.Play("Battle");
            // The later check adds 1 for the player to the active bots, so seven players here
            // means six bots start in play.
            Assert.Equal("Players left: 7", f.Text("KillsText"));
            // Five SizeBoosts grow the player past every bot, so each contact below ends in a
            // meal.
            for (int i = 0; i < 5; i++)
            {
                player.SizeBoost();
            }

            // ToList fixes the set of bots active at the start. Each bot is checked again because
            // the loop moves the player and waits, and a bot may leave play before its turn.
            foreach (Bot bot in f.Scene.bots.Where(b => b.gameObject.activeSelf).ToList())
            {
                if (!bot.gameObject.activeSelf)
                {
                    continue;
                }
                // Putting the player on the bot and waiting 1 s must be enough for the dino eater
                // to finish it.
                player.transform.position = bot.transform.position;
                f.Run("wait 1");
                Assert.False(bot.gameObject.activeSelf);
                // Checked only while still in GamePlay, because eating the last bot ends the
                // round.
                if (f.State == AppState.GamePlay)
                {
                    Assert.Equal("Players left: " + (f.Scene.bots.Count(b => b.gameObject.activeSelf) + 1), f.Text("KillsText"));
                }
            }

            Assert.Equal(AppState.GameOver, f.State);
            f.WaitFor(AppState.GameSummaryBattle, 5);
            f.Run("wait 2");
            Assert.Equal("VICTORY!", f.Text("BattleResult"));
            Assert.Equal("1st", f.Text("BattleRank"));
            // First place in battle pays 30 stars, starting from a save with none.
            Assert.Equal(30, Save.GetCurrentStars());
        }

        [Fact]
        public void ASoloRoundShowsCompletionAndKeepsTheBestScore()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // Fifteen seconds keeps the round inside the 15 s WaitFor, and it still applies to the
            // second round on this fixture.
            f.Scene.gameplayManager.soloTime = 15f;
            f.Play("Solo");
            Assert.Null(f.Text("KillsText"));
            Assert.All(f.Scene.bots, b => Assert.False(b.gameObject.activeSelf));

            f.Run("drag 0 100", "wait 3", "drag 100 100", "wait 3", "release");
            f.WaitFor(AppState.GameSummarySolo, 15);
            // Completion is a percentage of the city's total bounty: for example, 50 exp out of a
            // 1000 bounty gives 5. The saved high score must match it to 3 decimal places.
            float completion = player.currentExp * 100f / f.Scene.blockManager.TotalCityBounty();
            Assert.True(completion > 0f);
            Assert.Equal(completion, Save.GetHighScore(), 3);
            f.Run("wait 5");
            // The 0% format multiplies by 100, hence the division: a completion of 5 becomes 0.05
            // and shows as "5%".
            Assert.Equal(string.Format("{0:0%}", completion / 100f), f.Text("ProgressPercent"));
            // The save started with no stars, so the current count is the reward itself.
            int reward = Save.GetCurrentStars();
            Assert.Equal("+" + reward, f.Text("SoloStarReward"));
            f.Run("tap DoubleStarsButton", "wait 3");
            Assert.Equal((2 * reward).ToString(), f.Text("StarCount"));
            // Checks that the doubled total reached save.json on disk. The trailing comma pins the
            // whole number, so a longer value cannot match.
            Assert.Contains("\"currentStars\":" + 2 * reward + ",", File.ReadAllText(Path.Combine(f.DataDir, "save.json")));

            // A second round standing still scores lower; the best is kept.
            f.Run("tap MenuButton", "wait 0.5");
            f.Play("Solo");
            // The int cast truncates, so a best of 12.7 shows as "Best: 12%".
            Assert.Equal("Best: " + (int)completion + "%", f.Text("KillsText"));
            f.WaitFor(AppState.GameSummarySolo, 20);
            Assert.True(f.Scene.gameplayManager.GetSoloCompletion() < completion);
            // The second round stands still and scores lower, so the stored best keeps the first
            // value.
            Assert.Equal(completion, Save.GetHighScore(), 3);
        }

        [Fact]
        public void BotsEatTheCityAndThePlayerAndComeBackAfterBeingEaten()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // Sixty seconds outlasts all the waits below, so the round is still in play at the
            // end.
            f.Scene.gameplayManager.classicTime = 60f;
            f.Play("Classic");
            Bot prey = f.Scene.bots[0];
            Bot hunter = f.Scene.bots[1];
            Vector3 from = prey.transform.position;
            f.Run("wait 1");
            Assert.NotEqual(from, prey.transform.position);
            Assert.True(prey.currentExp > 0);
            // The animator's Motion parameter is above zero while the bot moves.
            Assert.True(prey.animator.GetFloat("Motion") > 0f);

            // The player, a level above, eats a bot: it is hidden, then back in the city.
            player.SizeBoost();
            // Lowered to level 1 so the boosted player ranks above it, whatever it ate in the
            // first second.
            prey.currentLevel = 1;
            player.transform.position = prey.transform.position;
            f.Run("wait 0.1");
            // One tenth of a second after contact, the prey records the player, named "You", as
            // its eater.
            Assert.Equal("You", prey.eatenBy);
            // The gulpie player swallows it when its eat animation ends, with no building to bite.
            f.Run("wait 1.5");
            Assert.False(prey.entityRenderers[0].enabled);
            // Out of the other bots' reach, so its return is seen.
            prey.canBeEaten = false;
            // The player drags away for 3 s. By 1.6 s after release the prey is back, active and
            // visible, with eatenBy cleared.
            f.Run("drag 100 0", "wait 3", "release", "wait 1.6");
            Assert.Equal("", prey.eatenBy);
            Assert.True(prey.active && prey.entityRenderers[0].enabled);
            f.Run("wait 0.1");
            // Every bot in play, the one back from being eaten too, has its arrow.
            Assert.Equal(f.Scene.bots.Count(b => b.eatenBy == "" && b.gameObject.activeSelf), f.Scene.gameplayManager.uiPointers.Count(p => p.inUse));

            // A bot three levels up eats the player: the eaten screen, then a respawn. The other
            // bots leave first, and a meal already under way ends.
            f.Scene.bots.Where(b => b != hunter).ToList().ForEach(b => b.gameObject.SetActive(false));
            f.Run("wait 6");
            int deaths = player.deaths;
            for (int i = 0; i < 4; i++)
            {
                hunter.SizeBoost();
            }
            // Placed on the player. Four seconds later the eaten screen names the hunter, the
            // death count has gone up by one and the player is hidden.
            hunter.transform.position = player.transform.position;
            f.Run("wait 4");
            Assert.Equal(hunter.entityName + " ate you!", f.Text("EatenByText"));
            Assert.Equal(deaths + 1, player.deaths);
            Assert.False(player.entityRenderers[0].enabled);
            // Moved far off so it cannot eat the respawned player. Five seconds later the eaten
            // text is gone and the player shows again.
            hunter.transform.position = new Vector3(100f, 0f, 100f);
            f.Run("wait 5");
            Assert.Null(f.Text("EatenByText"));
            Assert.True(player.entityRenderers[0].enabled);
        }

        [Fact]
        public void EatingThePowerUpCarWinsAChestQueuedAtTheEndOfTheRound()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            f.Scene.gameplayManager.classicTime = 10f;
            // With a 1 s spawn time, at least one car carries a power-up by 1.2 s, and each such
            // car has a pointer in use.
            f.Scene.gameplayManager.powerUpSpawnTime = 1f;
            f.Play("Classic");
            f.Run("wait 1.2");
            List<VehicleEntity> cars = f.Scene.blockManager.spawnedVehicles.Select(v => v.GetComponent<VehicleEntity>()).Where(v => v.hasPowerUp).ToList();
            Assert.NotEmpty(cars);
            Assert.Equal(cars.Count, f.Scene.gameplayManager.powerupUIPointers.Count(p => p.inUse));

            player.transform.position = cars[0].transform.position;
            // Run returns the log written during its commands, so the eat message can be searched
            // for.
            string log = f.Run("wait 0.2");
            Assert.True(cars[0].eaten);
            Assert.Contains("Player Ate Power Up", log);
            Assert.Equal("Power-up chest!", f.Text("ChestText"));

            // The chest notice clears once the round is over. Exactly one free power-up is then
            // saved, but the test leaves open which kind.
            f.WaitFor(AppState.GameOver, 10);
            f.Run("wait 0.2");
            Assert.Null(f.Text("ChestText"));
            Assert.Equal(1, Save.GetFreeBoostSpeedCount() + Save.GetFreeBoostSizeCount() + Save.GetFreeInvisibilityCount());
        }

        [Fact]
        public void TheSkinStoreSellsEquipsAndKeepsSkinsAfterARestart()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // With 120 stars, Tiger costs 100 (120 to 20). It is then marked Owned, put on the
            // player and shown as selected.
            Save.SetCurrentStars(120);
            f.Run("tap StoreButton", "wait 0.5", "tap TigerSkin");
            Assert.Equal(20, Save.GetCurrentStars());
            Assert.Equal("Owned", SceneFixture.Find<UISkinButton>("TigerSkin").priceText.text);
            Assert.Equal("Tiger", player.entityRenderers[0].material.name);
            Assert.True(SceneFixture.Find<UISkinButton>("TigerSkin").selectedMark.activeSelf);

            // Panda costs 150, more than the 20 left, so nothing is charged and the saved skin
            // stays Tiger.
            f.Run("tap PandaSkin");
            Assert.Equal(20, Save.GetCurrentStars());
            Assert.Equal("150", SceneFixture.Find<UISkinButton>("PandaSkin").priceText.text);
            Assert.Equal("Tiger", Save.GetSkinName());

            f.Run("tap GreenSkin");
            // Green costs nothing here. The numbers show that Green is character 1 and Tiger is
            // character 0.
            Assert.Equal(1, player.selectedCharacterNum);
            Assert.Equal("Green", player.entityRenderers[0].material.name);
            Assert.False(SceneFixture.Find<UISkinButton>("TigerSkin").selectedMark.activeSelf);
            // Tiger is already owned, so it is equipped again for free and becomes the selection
            // saved before the restart.
            f.Run("tap TigerSkin");
            Assert.Equal(20, Save.GetCurrentStars());

            f.Start();
            // Fetched again after Start, which may give a new player object.
            player = f.Scene.player;
            f.Run("tap StoreButton", "wait 0.5");
            Assert.Equal("Owned", SceneFixture.Find<UISkinButton>("TigerSkin").priceText.text);
            Assert.Equal("150", SceneFixture.Find<UISkinButton>("PandaSkin").priceText.text);
            Assert.True(SceneFixture.Find<UISkinButton>("TigerSkin").selectedMark.activeSelf);
            Assert.Equal(0, player.selectedCharacterNum);
            Assert.Equal("Tiger", player.entityRenderers[0].material.name);
        }

        [Fact]
        public void SaveDataIsKeptAcrossARestart()
        {
            // Data written in one fixture survives f.Start. A new fixture, though, gets a new user
            // id and no stars, so each fixture starts from an empty save of its own.
            string id;
            using (SceneFixture f = new SceneFixture())
            {
                id = Save.GetUserID();
                Assert.False(string.IsNullOrEmpty(id));
                Save.SetCurrentStars(42);
                Save.SetSessionsCount(3);
                Save.SetHighScore(12.5f);

                f.Start();
                Assert.Equal(id, Save.GetUserID());
                Assert.Equal("42", f.Text("StarCount"));
                // Three sessions show as summoner level 2, where a fresh save showed 1.
                Assert.Equal("2", f.Text("SummonerLevelText"));
                Assert.Equal(12.5f, Save.GetHighScore());
            }
            using (SceneFixture g = new SceneFixture())
            {
                Assert.NotEqual(id, Save.GetUserID());
                Assert.Equal("0", g.Text("StarCount"));
            }
        }

        [Fact]
        public void NotificationsAreScheduledForTheWeekAhead()
        {
            using SceneFixture f = new SceneFixture();
            // The list is read once and checked again after Start, so rescheduling must refill
            // this same list object.
            List<AndroidNotificationIntentData> scheduled = AndroidNotificationCenter.Scheduled;
            Assert.Equal(7, scheduled.Count);
            Assert.All(scheduled, n => Assert.Equal("1", n.Channel));
            Assert.Equal("Wow You're a superstar Gulper! Come back and play more", scheduled[0].Notification.Text);
            // The notification for day d sits at index d-1 and fires on today's date plus d days.
            // Only the date is compared, not the time.
            for (int day = 1; day <= 7; day++)
            {
                Assert.Equal(System.DateTime.Now.AddDays(day).Date, scheduled[day - 1].Notification.FireTime.Date);
            }
            Assert.DoesNotContain(Amplitude.Events, e => e.name == "Android Notification Tapped");

            // Back after a round, opened from a notification: seven others replace them.
            Save.SetSessionsCount(1);
            // Setting LastIntent makes the restart look like the app was opened from the first
            // notification.
            AndroidNotificationCenter.LastIntent = scheduled[0];
            f.Start();
            Assert.Equal(7, scheduled.Count);
            Assert.Equal("Gulp your way to victory", scheduled[0].Notification.Text);
            Assert.Contains(Amplitude.Events, e => e.name == "Android Notification Tapped");
        }

        [Fact]
        public void SubscriptionCheckAndRegionOfferAskTheServers()
        {
            using Servers servers = new Servers();
            using SceneFixture f = new SceneFixture(servers.SubscriptionUrl, servers.CountryUrl);
            string user = Save.GetUserID();
            // The region comes from the country server at start-up.
            Assert.Equal(WebviewManager.Region.PT, f.Scene.webviewManager.currentRegion);
            File.WriteAllLines(servers.SubscribersFile, new[] { "alice smith" });

            // type fills the input, space included, and 0.1 s is left for the server's answer.
            f.Run("type UsernameInput alice smith", "tap CheckButton", "wait 0.1");
            Assert.Equal("Subscribed :D", f.Scene.subscription.outputText.text);
            f.Run("type UsernameInput bob", "tap CheckButton", "wait 0.1");
            Assert.Equal("Not subscribed", f.Scene.subscription.outputText.text);

            f.Run("tap OfferButton", "wait 0.1");
            WebViewObject view = SceneFixture.Find<WebViewObject>("WebViewObject");
            // The offer URL carries the region in lower case and the user id from the save.
            Assert.Equal(servers.SubscriptionUrl + "offer/pt?customUserId=" + user, view.Url);
            Assert.True(f.Scene.webviewManager.webviewBackground.activeSelf);
            // No event is sent while the offer is only open.
            Assert.Empty(AppsFlyer.Events);

            // Paid once the offer can be closed: the next check (every 10 s) closes it.
            f.Run("wait 8");
            // At 8 s the close button is up. The id is added to the subscribers file only now, so
            // the 10 s check, reached with 2.5 s more (10.5 s), sees it.
            Assert.True(f.Scene.webviewManager.closeButton.IsActive());
            File.AppendAllLines(servers.SubscribersFile, new[] { user });
            f.Run("wait 2.5");
            Assert.False(f.Scene.webviewManager.webviewBackground.activeSelf);
            // The event carries the placement and the country, and the saved file records the
            // subscription.
            Assert.Contains(AppsFlyer.Events, e => e.values["placement"] == "offer" && e.values["country"] == "PT");
            Assert.Contains("\"isSubscribed\":true", File.ReadAllText(Path.Combine(f.DataDir, "save.json")));
            // A later tap still opens the webview, as its log line shows.
            Assert.Contains("Starting webview", f.Run("tap OfferButton", "wait 0.1"));
        }

        [Fact]
        public void TheDemoSceneScriptsAnswerTheirButtons()
        {
            using SceneFixture f = new SceneFixture(demo: true);
            // Output holds the log. The closing colour tag shows that the state log is written
            // with rich-text markup.
            Assert.Contains("Enter State :: </color>MainMenu", f.Output.ToString());
            GameObject[] bodies = SceneFixture.Find<Swapper>("Characters").character;
            Assert.True(bodies[0].activeSelf && !bodies[1].activeSelf);
            // click takes screen pixels; this point must hit the control that swaps to the second
            // body.
            f.Run("click 1030 50");
            Assert.True(bodies[1].activeSelf && !bodies[0].activeSelf);

            // On a device whose numbers take a decimal comma too.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // The culture is changed only around SetFloatButton and set back straight after.
            // Motion must still come out as 0.5 under a culture that uses a decimal comma.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            f.Run("tap SetFloatButton");
            System.Globalization.CultureInfo.CurrentCulture = culture;
            f.Run("tap SetIntButton", "tap SetBoolButton", "tap SetTriggerButton", "tap SwapVisibilityButton");
            Animator animator = bodies[2].GetComponent<Animator>();
            Assert.Equal(0.5f, animator.GetFloat("Motion"));
            Assert.Equal(2, animator.GetInteger("Level"));
            Assert.True(animator.GetBool("Hello") && animator.GetBool("Eat"));
            Assert.False(SceneFixture.Find<Transform>("Ball").gameObject.activeSelf);

            Image sound = SceneFixture.Find<Image>("SoundToggleImage");
            f.Run("tap SoundToggle");
            Assert.Equal("SoundOff", sound.sprite.name);
            f.Run("tap SoundToggle");
            Assert.Equal("SoundOn", sound.sprite.name);

            CanvasGroup panel = SceneFixture.Find<CanvasGroup>("FadePanel");
            // Two seconds let each fade finish, leaving alpha at exactly 1 and then 0.
            f.Run("tap FadeInButton", "wait 2");
            Assert.Equal(1f, panel.alpha);
            f.Run("tap FadeOutButton", "wait 2");
            Assert.Equal(0f, panel.alpha);

            Transform camera = SceneFixture.Find<Transform>("OrbitCamera");
            Vector3 before = camera.position;
            // Moving the pointer sideways must orbit the camera while keeping it within 4 units of
            // its target.
            f.Run("mouse 1 0");
            Assert.NotEqual(before, camera.position);
            Assert.True(Vector3.Distance(camera.position, SceneFixture.Find<Transform>("OrbitTarget").position) < 4f);

            // Left alone for 5 s, the demo scene changes to GameLobby by itself.
            f.Run("wait 5");
            Assert.Equal(AppState.GameLobby, f.State);
            f.Run("tap StateChangeButton");
            Assert.Equal(AppState.SkinStore, f.State);

            // Once destroyed, the state example hears no more changes.
            Object.Destroy(SceneFixture.Find<Transform>("ExampleClassUsingStates").gameObject);
            // The wait lets the destroy take effect. The output length then marks where new log
            // lines begin, so only those are searched.
            f.Run("wait 0.1");
            int logged = f.Output.ToString().Length;
            StateManager.instance.ChangeState(AppState.MainMenu);
            Assert.DoesNotContain("Enter State", f.Output.ToString().Substring(logged));
        }
    }
}
