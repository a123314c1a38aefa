/*
 * Each test builds its own SceneFixture, starts a game mode, then mixes direct calls on scene
 * objects with scripted steps such as wait, tap and drag passed to Run, checking the state and the
 * on-screen text that result. SceneFixture.Call invokes a member by name, which lets the tests
 * feed one meal or one kill at a time without waiting for collisions. The helpers keep those calls
 * predictable: Isolated parks a freshly reset player far from the city, Buildings picks targets by
 * level, and Vibrations counts haptic calls in the captured output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LormeRel.AI;
using LormeRel.City;
using LormeRel.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on, related cases grouped.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Lies well outside the city bounds asserted later (-25 to 15 on x and z), so a player
        /// placed here touches no building or bot.
        /// </summary>
        static readonly Vector3 Away = new Vector3(100f, 0f, 100f);

        /// <summary>
        /// Gathers buildings from every block's children in hierarchy order, keeping only uneaten
        /// ones of the given level; index 0 is therefore the first uneaten building in that order,
        /// and it moves on as buildings are eaten.
        /// </summary>
        static List<BuildingEntity> Buildings(SceneFixture f, int level)
        {
            return f.Scene.blockManager.cityBlocks.SelectMany(b => b.GetComponentsInChildren<BuildingEntity>())
                .Where(b => b.buildingLvl == level && !b.eaten).ToList();
        }

        static int Vibrations(SceneFixture f)
        {
            // Splitting on the marker yields one more piece than there are occurrences, so output
            // with two vibrate lines gives 3 pieces and a count of 2, and output with none gives 1
            // piece and 0.
            return f.Output.ToString().Split("Handheld.Vibrate").Length - 1;
        }

        /// <summary>
        /// Into play, then the player alone out of the city at level 1, so only the test feeds it.
        /// </summary>
        static Player Isolated(SceneFixture f, string mode)
        {
            f.Play(mode);
            Player player = f.Scene.player;
            // The player is moved away before the short wait, so the frames that pass cannot bring
            // it into contact with the city.
            player.transform.position = Away;
            f.Run("wait 0.1");
            // Resetting after that wait clears whatever happened in the first frames of play,
            // leaving exp 0, level 1 and target 5, the values the first test checks after
            // ResetEntity. Unlocking follows because a locked player cannot eat.
            player.ResetEntity();
            player.UnlockPlayer();
            return player;
        }

        [Fact]
        public void ExpFromBuildingsRaisesLevelsUpToTheLast()
        {
            using SceneFixture f = new SceneFixture();
            Player player = Isolated(f, "Solo");
            // Read before any level-up, so the 10% raise and the restore after reset can both be
            // compared with it.
            float speed = player.speed;
            List<BuildingEntity> small = Buildings(f, 1);

            // The output keeps growing during the test, so vibrations are counted against this
            // baseline rather than from zero.
            int vibrations = Vibrations(f);
            SceneFixture.Call(player, "EatBuilding", small[0]);
            SceneFixture.Call(player, "EatBuilding", small[1]);
            // Each small building is worth 2 XP. Two meals give 4, which is still below the target
            // of 5, so the level stays at 1 and nothing vibrates.
            Assert.Equal((4, 1), (player.currentExp, player.currentLevel));
            Assert.Equal("+2 XP", f.Scene.hud.xpText.textDisplay.text);
            Assert.Equal(vibrations, Vibrations(f));

            SceneFixture.Call(player, "EatBuilding", small[2]);
            // The third meal brings exp to 6, which meets the target of 5. The level becomes 2,
            // the next target is 15, and the level's span is 15 - 5 = 10.
            Assert.Equal((6, 2, 15), (player.currentExp, player.currentLevel, player.targetExp));
            Assert.Equal((5, 10), (player.lastLevelExp, player.levelExp));
            Assert.Equal(speed * 1.1f, player.speed, 4);
            Assert.Equal(vibrations + 1, Vibrations(f));
            Assert.Equal("Level Up!", f.Scene.hud.levelUpText.textDisplay.text);

            // One big gain crosses several thresholds at once, and stops at the last level.
            player.currentExp = 78;
            // Exp 78 plus 2 gives 80, enough to jump straight to level 6. Exp 500 and a size boost
            // both leave the level at 6, the last level.
            SceneFixture.Call(player, "EatBuilding", small[3]);
            Assert.Equal(6, player.currentLevel);
            player.currentExp = 500;
            SceneFixture.Call(player, "EatBuilding", small[4]);
            Assert.Equal(6, player.currentLevel);
            player.SizeBoost();
            Assert.Equal(6, player.currentLevel);

            player.ResetEntity();
            // ResetEntity restores the starting exp, level and target, and the speed exactly as it
            // was before the level-up raised it.
            Assert.Equal((0, 1, 5), (player.currentExp, player.currentLevel, player.targetExp));
            Assert.Equal(speed, player.speed);
        }

        [Fact]
        public void WhatCanBeEatenDependsOnLevelsInvincibilityAndActivity()
        {
            using SceneFixture f = new SceneFixture();
            Player player = Isolated(f, "Classic");
            BuildingEntity big = Buildings(f, 2)[0];
            BuildingEntity small = Buildings(f, 1)[0];

            // A level-1 player cannot eat a level-2 building, and a locked player cannot eat even
            // a building of its own level.
            SceneFixture.Call(player, "EatBuilding", big);
            Assert.False(big.eaten);
            player.TogglePlayerLock(true);
            SceneFixture.Call(player, "EatBuilding", small);
            Assert.False(small.eaten);
            player.TogglePlayerLock(false);
            SceneFixture.Call(player, "EatBuilding", small);
            Assert.True(small.eaten);
            // The exp gained equals the building's bounty, because the player started this test at
            // 0 exp.
            Assert.Equal(small.buildingBounty, player.currentExp);

            Bot bot = f.Scene.bots[0];
            // A bot at the player's own level is not eaten. After SizeBoost raises the player, the
            // bot's canBeEaten flag alone still blocks the meal.
            bot.currentLevel = 1;
            SceneFixture.Call(player, "EatEntity", bot);
            Assert.Equal("", bot.eatenBy);
            player.SizeBoost();
            bot.canBeEaten = false;
            SceneFixture.Call(player, "EatEntity", bot);
            Assert.Equal("", bot.eatenBy);
            bot.canBeEaten = true;
            SceneFixture.Call(player, "EatEntity", bot);
            Assert.Equal("You", bot.eatenBy);
            Assert.Equal(1, player.kills);
            // A kill sets eatenBy to "You" on the eaten bot and updates both the kill counter and
            // the KillsText label.
            Assert.Equal("Kills: 1", f.Text("KillsText"));

            // A bot needs a higher level and to be active, and the player not invincible.
            Bot hunter = f.Scene.bots[1];
            // At level 2 the hunter only matches the boosted player, so the meal is refused. At
            // level 3 it is still refused while the hunter is inactive, and again while the
            // player's invincibility runs.
            hunter.currentLevel = 2;
            SceneFixture.Call(hunter, "EatEntity", player);
            Assert.Equal("", player.eatenBy);
            hunter.currentLevel = 3;
            hunter.active = false;
            SceneFixture.Call(hunter, "EatEntity", player);
            Assert.Equal("", player.eatenBy);
            hunter.active = true;
            player.InvincibilityBoost(10f);
            SceneFixture.Call(hunter, "EatEntity", player);
            Assert.Equal("", player.eatenBy);

            // A building whose eater is eaten mid-meal is hidden; after its respawn the same eater
            // holds it again, and it does not vanish at once.
            f.Run("wait 3");
            // canBeEaten is set by hand here because the 10-second invincibility started above is
            // still running after the 3-second wait.
            player.canBeEaten = true;
            // The building eaten earlier is now excluded, so this picks the next uneaten level-1
            // building.
            BuildingEntity next = Buildings(f, 1)[0];
            SceneFixture.Call(player, "EatBuilding", next);
            SceneFixture.Call(hunter, "EatEntity", player);
            f.Run("wait 0.1");
            Assert.False(next.meshRenderers[0].enabled);
            // After the 8-second wait the eaten player is active again, so it can take part in the
            // second meal on the respawned building.
            f.Run("wait 8");
            Assert.True(player.active);
            SceneFixture.Call(next, "Respawn");
            SceneFixture.Call(player, "EatBuilding", next);
            f.Run("wait 0.1");
            Assert.True(next.meshRenderers[0].enabled);
        }

        [Fact]
        public void KillStreaksNameEachKillInTheWindowThenStartAgain()
        {
            using SceneFixture f = new SceneFixture();
            Player player = Isolated(f, "Classic");
            // A dino eater swallows at once; short pop-ups, so none is dropped.
            player.SelectCharacter(1);
            // Pop-ups that float for only 0.1 s have cleared before the next kill, so each kill's
            // text can be read right after that kill.
            f.Scene.hud.killingSpreeText.floatTime = 0.1f;
            f.Scene.hud.killText.floatTime = 0.1f;
            // Five boosts take the player from level 1 to level 6, above every bot set to level 1
            // below.
            for (int i = 0; i < 5; i++)
            {
                player.SizeBoost();
            }

            List<string> shown = new List<string>();
            foreach (Bot bot in f.Scene.bots)
            {
                bot.currentLevel = 1;
                SceneFixture.Call(player, "EatEntity", bot);
                shown.Add(f.Scene.hud.killingSpreeText.textDisplay.text);
                Assert.Equal("You killed: " + bot.entityName, f.Scene.hud.killText.textDisplay.text);
                // Each kill restarts the 5 s window, so the streak outlasts the first window.
                f.Run("wait 1.2");
            }
            Assert.Equal(new[] { "First Blood!", "Double Kill!", "Triple Kill!", "Quadra Kill!", "PENTA Kill!", "Legendary Kill!" }, shown);

            // Past the window (and the bots back in the city): no second first blood.
            f.Run("wait 5.1");
            Bot first = f.Scene.bots[0], second = f.Scene.bots[1];
            Assert.Equal("", first.eatenBy);
            first.currentLevel = 1;
            SceneFixture.Call(player, "EatEntity", first);
            // The first kill after the window shows no streak text at all, while a second kill 0.2
            // s later shows "Double Kill!". The total of 8 is the 6 earlier kills plus these 2.
            Assert.Equal("", f.Scene.hud.killingSpreeText.textDisplay.text);
            f.Run("wait 0.2");
            second.currentLevel = 1;
            SceneFixture.Call(player, "EatEntity", second);
            Assert.Equal("Double Kill!", f.Scene.hud.killingSpreeText.textDisplay.text);
            Assert.Equal("Kills: 8", f.Text("KillsText"));
        }

        [Fact]
        public void RanksTakeTheirSuffixAndStarsFromTheRewardTable()
        {
            using SceneFixture f = new SceneFixture();
            f.Play("Classic");
            GameplayManager game = f.Scene.gameplayManager;
            UIClassicSummary summary = SceneFixture.Find<UIClassicSummary>("ClassicSummary");
            UIStarController stars = summary.GetComponent<UIStarController>();
            string[] suffixes = { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th" };
            for (int rank = 1; rank <= 7; rank++)
            {
                for (int i = 0; i < 6; i++)
                {
                    // The bots hold exp of 100, 90, 80, 70, 60 and 50.
                    f.Scene.bots[i].currentExp = 100 - 10 * i;
                }
                // The player's exp is placed between bot values so that it lands at the wanted
                // rank. For rank 3 it is 115 - 30 = 85: below 100 and 90, above the rest. For rank
                // 1 it is 100, tying the top bot, and the checks show the player taking first
                // place in that tie.
                f.Scene.player.currentExp = rank == 1 ? 100 : 115 - 10 * rank;
                f.Scene.hud.UpdateRanking(game.entitiesInPlay);
                summary.UpdateClassicSummary();
                Assert.Equal(suffixes[rank - 1], summary.playerRank.text);
                Assert.Equal("+ " + game.rewardLevels[rank - 1], summary.starCount.text);
                Assert.True(summary.playerRankingControllers[rank - 1].highlight.activeSelf);
                // At most 18 stars fly and the wallet gets them all.
                int reward = game.rewardLevels[rank - 1];
                // The flying stars are capped at 18, but the wallet receives the full reward; a
                // reward of 25 would fly 18 stars and add 25.
                Assert.Equal((System.Math.Min(reward, 18), reward), (stars.starCount, stars.walletCount));
                // The ranking is reset before the next rank is set up, so the highlight checked
                // for one rank cannot carry over to the next.
                summary.ResetRanking();
            }

            // In Battle, a bot that is out ranks last whatever its exp; the player eaten loses.
            StateManager.instance.ChangeState(AppState.MainMenu);
            // The wait after returning to the main menu comes before Battle is started.
            f.Run("wait 0.5");
            f.Play("Battle");
            Bot hunter = f.Scene.bots[0];
            f.Scene.bots[1].currentExp = 500;
            // The bot is deactivated despite exp of 500, and it takes rank 7, the last of the
            // seven entities in play.
            f.Scene.bots[1].gameObject.SetActive(false);
            f.Scene.hud.UpdateRanking(game.entitiesInPlay);
            Assert.Equal(7, game.entitiesInPlay.First(e => e.entity == f.Scene.bots[1]).entityRanking);

            hunter.SelectCharacter(1);
            hunter.currentLevel = 3;
            SceneFixture.Call(hunter, "EatEntity", f.Scene.player);
            // Being eaten in Battle leads to the Battle summary, which is waited for for up to 6
            // seconds.
            f.WaitFor(AppState.GameSummaryBattle, 6);
            UIBattleSummary battle = SceneFixture.Find<UIBattleSummary>("BattleSummary");
            Assert.Equal("LOST!", battle.completionText.text);
            Assert.Equal(hunter.entityName + " ate you up!", battle.consumeText.text);
        }

        [Fact]
        public void SoloStarsFollowTheShareOfTheCityEaten()
        {
            using SceneFixture f = new SceneFixture();
            UICompletionProgress progress = SceneFixture.Find<UICompletionProgress>("SoloSummary");
            UIStarController stars = progress.GetComponent<UIStarController>();
            // The three arrays are read together by index. At 24.9% one star flies and one is
            // banked, while at exactly 25% the reward rises to 5, so the 25 threshold is
            // inclusive.
            float[] percents = { 24.9f, 25f, 50f, 75f, 83f, 90f, 95f, 99f };
            int[] flying = { 1, 5, 8, 10, 12, 15, 17, 20 };
            int[] wallet = { 1, 5, 10, 25, 50, 75, 90, 100 };
            int total = 0;
            for (int i = 0; i < percents.Length; i++)
            {
                progress.showProgress(percents[i]);
                // The 4.2 s wait lets the reward finish before its text, its flying count and the
                // saved total are read.
                f.Run("wait 4.2");
                total += wallet[i];
                Assert.Equal("+" + wallet[i], progress.starRewardText.text);
                Assert.Equal(flying[i], stars.starCount);
                // The saved stars add up across rounds: 1, then 6, then 16 and so on, which
                // requires a new fixture to start with no stars saved.
                Assert.Equal(total, SaveManager.instance.GetCurrentStars());
            }
        }

        [Fact]
        public void SessionsSetTheSummonerLevelAndTheBotsDifficulty()
        {
            using SceneFixture f = new SceneFixture();
            int[] sessions = { 0, 2, 3, 9, 10, 25, 60 };
            string[] levels = { "1", "1", "2", "2", "3", "4", "5" };
            float[] fills = { 0f, 2f / 3f, 0f, 6f / 7f, 0f, 0f, 1f };
            float[] difficulty = { 0f, 0f, 0.2f, 0.2f, 0.4f, 0.6f, 0.8f };
            UnityEngine.UI.Image bar = SceneFixture.Find<UnityEngine.UI.Image>("SummonerXpBar");
            for (int i = 0; i < sessions.Length; i++)
            {
                // The argument is the difference from the stored count, which brings the count to
                // the table's value before the round starts.
                SaveManager.instance.SetSessionsCount(sessions[i] - SaveManager.instance.GetSessionCount());
                f.Run("tap PlayButton", "wait 0.3");
                // Difficulty grows by 0.2 for each summoner level above 1, for example 0.4 at
                // level 3, and the bots and the manager report the same value.
                Assert.Equal(difficulty[i], f.Scene.bots[0].difficulty, 4);
                Assert.Equal(difficulty[i], f.Scene.gameplayManager.GetDifficultyLevel(), 4);
                f.Run("tap BackButton", "wait 0.3");
                // The level and bar are read back on the main menu. Level 1 covers 3 sessions, so
                // 2 sessions fill 2/3 of the bar. Level 2 starts at 3 and covers 7, so 9 sessions
                // fill 6/7. At 60 sessions the bar at level 5 is full.
                Assert.Equal(levels[i], f.Text("SummonerLevelText"));
                Assert.Equal(fills[i], bar.fillAmount, 4);
            }
        }

        [Fact]
        public void TheCityKeepsItsBoundsAndBlocksFindTheNearestBuildingLeft()
        {
            using SceneFixture f = new SceneFixture();
            BlockManager city = f.Scene.blockManager;
            Assert.Equal((-25f, 15f, -25f, 15f), (city.minXBounds, city.maxXbounds, city.minZbounds, city.maxZBounds));
            Assert.Equal(16, city.cityBlocks.Count);
            // The player starts at (-5, 0, -5), the midpoint of the -25 to 15 bounds on both axes.
            Assert.True(Vector3.Distance(new Vector3(-5f, 0f, -5f), f.Scene.player.transform.position) < 0.001f);
            int bounty = city.cityBlocks.SelectMany(b => b.GetComponentsInChildren<BuildingEntity>()).Sum(b => b.buildingBounty);
            Assert.Equal(bounty, city.TotalCityBounty());

            // This picks a block that has buildings at both levels, so both the direct lookup and
            // the fallback lookup have something to find.
            Block block = city.cityBlocks.First(b => b.buildingsLvl2.Count > 0 && b.buildingsLvl1.Count > 0);
            Vector3 centre = block.transform.position;
            Assert.Same(block, city.FindClosestBlock(centre));
            Assert.NotSame(block, city.FindNextClosestBlock(centre, block));
            Assert.Contains(city.FindEatableBuilding(centre, 2), block.buildingsLvl2);
            // A level-8 building is sorted into its list, counted and found.
            BuildingEntity tower = new GameObject("Tower").AddComponent<BuildingEntity>();
            (tower.buildingLvl, tower.buildingBounty) = (8, 40);
            tower.transform.parent = block.transform;
            // The total is taken before PopulateBlock and rises by the tower's 40 only afterwards.
            // The block therefore counts bounty from its sorted lists, and a new child counts only
            // once PopulateBlock has sorted it in.
            int blockBounty = block.TotalBlockBounty();
            block.PopulateBlock();
            Assert.Equal(blockBounty + 40, block.TotalBlockBounty());
            Assert.Same(tower, block.FindEatableBuilding(centre, 8));
            BuildingEntity nearest = block.buildingsLvl1.OrderBy(b => Vector3.Distance(centre, b.transform.position)).First();
            Assert.Same(nearest, block.FindEatableBuilding(centre, 1));
            // A building marked as targeted is skipped, so the next nearest one is returned
            // instead.
            nearest.targeted = true;
            Assert.NotSame(nearest, block.FindEatableBuilding(centre, 1));
            // A level that is used up falls back to levels 1 and 2; level 1 has no fallback.
            Assert.Contains(block.FindEatableBuilding(centre, 5), block.buildingsLvl1.Concat(block.buildingsLvl2));
            block.buildingsLvl1.ForEach(b => b.eaten = true);
            Assert.Null(block.FindEatableBuilding(centre, 1));

            // A new round builds a new city, not a second one; movers stay inside the bounds.
            f.Play("Classic");
            f.Run("wait 0.1");
            // Exactly 16 block objects exist after the round starts, so the new city replaces the
            // old one instead of being added beside it.
            Assert.Equal(16, StandIn.Engine.SceneObjects.Count(go => go.GetComponent<Block>() != null));
            Bot bot = f.Scene.bots.First(b => b.active);
            bot.transform.position = new Vector3(-100f, 0f, 100f);
            f.Run("wait 0.1");
            // The bot was placed at (-100, 0, 100) and is pulled back inside the bounds with a
            // 0.75 margin, giving x at least -24.25 and z at most 14.25.
            Assert.True(bot.transform.position.x >= -25f + 0.75f && bot.transform.position.z <= 15f - 0.75f);
            // With every block but the farthest eaten bare, the bot still finds its way there.
            Block far = city.cityBlocks.OrderBy(b => Vector3.Distance(b.transform.position, bot.transform.position)).Last();
            // With every building outside the farthest block marked eaten, that block is the only
            // place left to find food. In 2 seconds the bot must close the distance to it by more
            // than 1 unit.
            city.cityBlocks.Where(b => b != far).SelectMany(b => b.GetComponentsInChildren<BuildingEntity>()).ToList().ForEach(b => b.eaten = true);
            float farDistance = Vector3.Distance(bot.transform.position, far.transform.position);
            f.Run("wait 2");
            Assert.True(Vector3.Distance(bot.transform.position, far.transform.position) < farDistance - 1f);
            Player player = f.Scene.player;
            // Invincibility keeps the player from being eaten during the 12 seconds of dragging.
            player.InvincibilityBoost(100f);
            f.Run("drag 100 0", "wait 6", "drag 100 -100", "wait 6", "release");
            // Dragging right and then right and down pins the player at the corner x = 15 - 0.75
            // and z = -25 + 0.75.
            Assert.Equal(15f - 0.75f, player.transform.position.x, 3);
            Assert.Equal(-25f + 0.75f, player.transform.position.z, 3);
        }

        [Fact]
        public void PowerUpsRunFromTheStartOfPlayForTheirDurationAndHonourSolo()
        {
            using SceneFixture f = new SceneFixture();
            Player player = f.Scene.player;
            // Setting the duration to 3 s and giving 100 stars makes both power-ups affordable and
            // lets them expire within the test.
            f.Scene.gameplayManager.powerUpDuration = 3f;
            SaveManager.instance.SetCurrentStars(100);
            // The 5-second wait before Start is longer than the duration. The boosts still hold at
            // the start of play, which shows that the time counts from gameplay and not from the
            // tap.
            f.Run("tap PlayButton", "wait 0.5", "tap SpeedPowerup", "tap InvincibilityPowerup", "wait 5", "tap StartButton");
            // The speed is already doubled at this point, so half of it is the base speed.
            float speed = player.speed / 2f;
            f.WaitFor(AppState.Countdown);
            // The player is moved away during the countdown, before play begins, so nothing
            // touches it while the boosts run.
            player.transform.position = Away;
            f.WaitFor(AppState.GamePlay);
            Assert.Equal(speed * 2f, player.speed);
            Assert.False(player.canBeEaten);
            Assert.Equal(2, player.powerupEffects.Count);
            f.Run("wait 3.1");
            Assert.Equal(speed, player.speed);
            Assert.True(player.canBeEaten);
            Assert.Empty(player.powerupEffects);
            PowerupEffectManager effects = PowerupEffectManager.instance;
            // Once the boost expires, the pooled effect's particles have stopped.
            Assert.False(effects.speedBoostEffects[0].GetComponent<ParticleSystem>().isPlaying);

            // The next round reuses the pooled effect.
            StateManager.instance.ChangeState(AppState.MainMenu);
            f.Run("wait 0.5", "tap PlayButton", "wait 0.5", "tap SpeedPowerup");
            // A second purchase reuses the one pooled effect and marks it in use, so no new effect
            // is created.
            Assert.Single(effects.speedBoostEffects);
            Assert.True(effects.speedBoostEffects[0].inUse);

            // Solo has no invincibility: its button hides and a free one waits for another mode.
            f.Scene.gameplayManager.QueueUpPowerUp(2);
            f.Run("tap BackButton", "wait 0.5", "tap SoloButton", "tap PlayButton", "wait 0.5");
            Assert.False(f.Scene.invincibilityPowerup.gameObject.activeSelf);
            Assert.True(player.canBeEaten);
            Assert.Equal(1, SaveManager.instance.GetFreeInvisibilityCount());
            f.Run("tap BackButton", "wait 0.5", "tap ClassicButton", "tap PlayButton", "wait 0.5");
            Assert.True(f.Scene.invincibilityPowerup.gameObject.activeSelf);
            Assert.False(player.canBeEaten);
            Assert.Equal(0, SaveManager.instance.GetFreeInvisibilityCount());
        }

        [Fact]
        public void AnswersWithoutASubscriptionOrCountryAndRefusedConnectionsAreHandled()
        {
            string ranges = Path.Combine(Path.GetTempPath(), "scene-tests", "ranges-" + System.Guid.NewGuid().ToString("N") + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(ranges));
            // The ranges file maps a single address range to one country. The file is deleted once
            // the servers and the fixture exist.
            File.WriteAllLines(ranges, new[] { "192.0.2.0 192.0.2.255 GR" });
            using Servers servers = new Servers(ranges);
            using SceneFixture f = new SceneFixture(servers.SubscriptionUrl, servers.CountryUrl);
            File.Delete(ranges);

            // No country for the caller: no region, so no offer is shown.
            Assert.Equal(("None", true), (f.Scene.countryCode.countryCode, f.Scene.countryCode.checkedCountry));
            Assert.Equal(WebviewManager.Region.NONE, f.Scene.webviewManager.currentRegion);
            Assert.Contains("No Region", f.Run("tap OfferButton", "wait 0.1"));
            Assert.DoesNotContain(StandIn.Engine.SceneObjects, go => go.name == "WebViewObject");

            // A name that needs escaping is sent whole.
            File.WriteAllLines(servers.SubscribersFile, new[] { "tom&jerry=1" });
            // The name contains & and =, which must be escaped when sent. Because the server lists
            // exactly that name, "Subscribed" appears only if the name arrived whole.
            f.Run("type UsernameInput tom&jerry=1", "tap CheckButton", "wait 0.1");
            Assert.Equal("Subscribed :D", f.Scene.subscription.outputText.text);

            // An answer with no subscription in it, then no answer at all.
            f.Scene.subscription.URL = servers.CountryUrl;
            f.Run("tap CheckButton", "wait 0.1");
            Assert.Equal("Not subscribed :(", f.Scene.subscription.outputText.text);
            // Nothing answers on the port from FreePort, so the request fails. The failure is
            // logged with ": Error: ", and the output text, cleared just before, stays empty.
            f.Scene.subscription.URL = "http://127.0.0.1:" + Servers.FreePort() + "/";
            f.Scene.subscription.outputText.text = "";
            Assert.Contains(": Error: ", f.Run("tap CheckButton", "wait 0.1"));
            Assert.Equal("", f.Scene.subscription.outputText.text);

            // A country lookup against the same refused address leaves checkedCountry false, so
            // the country counts as not yet checked.
            f.Scene.countryCode.url = f.Scene.subscription.URL;
            f.Scene.countryCode.checkedCountry = false;
            f.Scene.countryCode.GetCountry();
            f.Run("wait 0.1");
            Assert.False(f.Scene.countryCode.checkedCountry);
        }
    }
}
