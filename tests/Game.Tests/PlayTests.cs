/*
 * Runs end-to-end game tests: each test hands Play.Run a script written as an iterator, which Play
 * steps once a frame from inside a real game loop, and each number the script yields is how many
 * frames to wait before it resumes. Shared helpers such as StartGame, Until and ShootDown are
 * drained with foreach and their yields passed straight through, so their waits become the test's
 * own. Scripts change the game's static state (InteractionManager lists, BackgroundManager,
 * Game1.CurrentState) and then assert on what the game did. An exception thrown by an assertion is
 * caught in Play's Draw, ends the game, and is rethrown by Play.Run, which fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RocketNarwhal;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact starts its own game through Play.Run, and since the assembly disables test
    /// parallelization, the games run one after another.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// Holds fire on pad 1 and keeps the player at x 150 on the target's row each frame until
        /// the target's Life turns false, then lets go.
        /// </summary>
        private static IEnumerable<int> ShootDown(Play p, Narwhal player, Enemy target)
        {
            // Three words, so Pad sends the command as given and schedules no release; the button
            // stays down until the matching "1 a 0" below, and the 0 resumes the script on the
            // next frame.
            yield return p.Pad("1 a 1", 0);
            // Each pass yields 0, so i counts frames; the loop ends on the first frame the target
            // is no longer alive.
            for (int i = 0; target.Life; i++)
            {
                Assert.True(i < 900, "The target was never shot down");
                player.Position = new Vector2(150, target.Position.Y);
                yield return 0;
            }
            yield return p.Pad("1 a 0", 0);
        }

        /// <summary>
        /// Builds a unicorn with health 2 and zero velocity and adds it straight to the enemy list,
        /// as Play.Cod does for cods; the Unicorn Mode test places one on the player to end the
        /// run.
        /// </summary>
        private static Enemy Unicorn(Vector2 position)
        {
            var unicorn = new Enemy(Enemy.EnemyType.Unicorn, 2, position, Vector2.Zero, Vector2.One, 0.8f, new Point(122, 150), Point.Zero, 0);
            InteractionManager.EnemyList.Add(unicorn);
            return unicorn;
        }

        [Fact]
        public void AdventureEnemiesArriveAndShotsBringThemDown()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                // Adventure mode with pad 1 joining; afterwards Play.Player() returns that
                // player's narwhal.
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                Narwhal player = Play.Player();
                // Invulnerable so that spawned enemies can't end the run before a target is shot
                // down.
                player.Invulnerable = true;
                // NoSpawns isn't called here, so these are the game's own spawns, which must
                // appear within 120 frames.
                foreach (int wait in p.Until(() => InteractionManager.EnemyList.Count > 0, 120, "enemies arrive")) yield return wait;
                Assert.All(InteractionManager.EnemyList, e => Assert.Contains(e.TypeOfEnemy, new[] { Enemy.EnemyType.Cod, Enemy.EnemyType.Squid }));
                Enemy target = InteractionManager.EnemyList[0];
                // ShootDown returns as soon as the target's Life is false; the asserts then check
                // that Health reached 0 and that BulletHitType records the default weapon as the
                // last hit.
                foreach (int wait in ShootDown(p, player, target)) yield return wait;
                Assert.Equal(0, target.Health);
                Assert.Equal(Weapon.WeaponType.Default, target.BulletHitType);
                float y = target.Position.Y;
                // After twenty frames the body must be lower on screen (a larger Y) and turned
                // from its starting rotation of zero.
                yield return 20;
                Assert.True(target.Position.Y > y && target.Rotation != 0, "The dead enemy drops and spins");
                // The dead enemy stays in the list while it falls and must be removed within 600
                // frames.
                foreach (int wait in p.Until(() => !InteractionManager.EnemyList.Contains(target), 600, "the dead enemy is removed")) yield return wait;
            }
        }

        [Fact]
        public void EnemiesKillPlayersUntilTheGameIsOver()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                // Run sets SimulateTrialMode to true before each game, so this turns the trial off
                // for this game only.
                Guide.SimulateTrialMode = false;
                // Pad 4 joins here, which is why the later taps go to pad 4 rather than pad 1.
                foreach (int wait in p.StartGame(true, 4)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();
                // A stationary cod 250 units to the right fires a shot moving left at 5 a frame
                // toward the player.
                Play.Cod(player.Position + new Vector2(250, 0)).Shoot(new Vector2(-5, 0));
                foreach (int wait in p.Until(() => !player.Life, 100, "the enemy bullet hits")) yield return wait;
                // The first death leaves 2 lives and the player not yet removable.
                Assert.Equal(2, player.Lives);
                Assert.False(player.Removable);
                // The cod is cleared so nothing else can hit the player while the body falls past
                // Y 720.
                InteractionManager.EnemyList.Clear();
                foreach (int wait in p.Until(() => player.Position.Y > 720, 300, "the body falls")) yield return wait;
                // A one-frame tap of A on pad 4; the script then waits for Invulnerable to clear
                // before testing the last life.
                yield return p.Pad("4 a");
                foreach (int wait in p.Until(() => !player.Invulnerable, 200, "the grace period ends")) yield return wait;

                // On the last life an enemy's body puts the player out of lives.
                player.Lives = 0;
                // Placed right on the player, so the cod's body overlaps it on the next update.
                Play.Cod(player.Position);
                foreach (int wait in p.Until(() => !player.Life, 10, "the enemy touches the player")) yield return wait;
                // One more frame, after which a death on 0 lives must have left Lives at -1.
                yield return 1;
                Assert.Equal(-1, player.Lives);
                // Out of lives before the run is done, in the full game: "Out of Lives!".
                Assert.True(player.Removable && !BackgroundManager.Done);
                // The state is still RocketGame just after the death; the switch to GameOver comes
                // within the next 120 frames.
                Assert.Equal(GameState.RocketGame, Game1.CurrentState);
                foreach (int wait in p.Until(() => Game1.CurrentState == GameState.GameOver, 120, "the game-over screen")) yield return wait;
                Assert.True(p.Game1.gameOver.IsPlaying);
                // A tap of B on pad 4; six frames later the game must be back on the main menu.
                yield return p.Pad("4 b");
                Assert.Equal(GameState.MainMenu, Game1.CurrentState);
            }
        }

        [Fact]
        public void EachPowerupGivesItsRewardWithItsMessage()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();
                // A cod's shot can't take away the life the test counts.
                player.Invulnerable = true;
                // Two cods inside the screen and one at x 1500, which the nuke must leave alive.
                Enemy[] onScreen = { Play.Cod(new Vector2(900, 200)), Play.Cod(new Vector2(1000, 600)) };
                Enemy offScreen = Play.Cod(new Vector2(1500, 300));
                // Every value of PowerType is picked up in turn on the same player.
                foreach (Powerup.PowerType type in Enum.GetValues<Powerup.PowerType>())
                {
                    Powerup powerup;
                    // The constructor picks the type itself, so powerups are built until one of
                    // the wanted type comes out; a Rocket is only tried with the second argument
                    // set to true.
                    do
                        powerup = type == Powerup.PowerType.Rocket ? new Powerup(player.Position, true) : new Powerup(player.Position);
                    while (powerup.PowerupType != type);
                    // Placed on the player, so it is collected within the two frames waited below.
                    InteractionManager.PowerupList.Add(powerup);
                    // Lives before the pickup, for the extra-life check.
                    int lives = player.Lives;
                    yield return 2;
                    Assert.DoesNotContain(powerup, InteractionManager.PowerupList);
                    Assert.Equal(powerup.RewardText, player.CurrentMessage);
                    Assert.True(player.ShowMessage);
                    switch (type)
                    {
                        case Powerup.PowerType.NewWeapon:
                            Assert.Equal(powerup.TypeOfWeapon, player.ActiveWeapon.TypeOfWeapon);
                            Assert.Equal(powerup.AmmoCount, player.AmmoCount);
                            break;
                        case Powerup.PowerType.Nuke:
                            Assert.All(onScreen, e => Assert.False(e.Life));
                            Assert.True(offScreen.Life);
                            break;
                        case Powerup.PowerType.Speed:
                            Assert.True(player.Speed.X > player.OriginalSpeed.X && player.Speed.Y > player.OriginalSpeed.Y);
                            break;
                        case Powerup.PowerType.ExtraLife:
                            Assert.Equal(lives + 1, player.Lives);
                            break;
                        case Powerup.PowerType.Rocket:
                            Assert.Equal(Narwhal.NarwhalMode.Rocket, player.Mode);
                            break;
                    }
                }
                // A powerup that has drifted past the screen is dropped.
                Powerup passed = new Powerup(new Vector2(-200, 300));
                InteractionManager.PowerupList.Add(passed);
                yield return 2;
                Assert.DoesNotContain(passed, InteractionManager.PowerupList);
            }
        }

        [Fact]
        public void WeaponsSpendTheirAmmoAndFallBackToDefault()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();
                Weapon weapon = player.ActiveWeapon;
                // Counts only bullets of the given type, so bullets left by an earlier weapon
                // don't change the counts.
                int Count(Weapon.WeaponType type) => weapon.BulletList.Count(b => b.BulletType == type);
                // One shot spends one round from 20 to 19 for each weapon; a shotgun shot puts
                // five bullets in the list, the others one.
                foreach (var (type, shot) in new[] { (Weapon.WeaponType.Shotgun, 5), (Weapon.WeaponType.Railgun, 1), (Weapon.WeaponType.Minigun, 1) })
                {
                    weapon.TypeOfWeapon = type;
                    player.AmmoCount = 20;
                    yield return 40;
                    // A one-frame tap of A, then three frames before counting.
                    yield return p.Pad("1 a", 3);
                    Assert.Equal(shot, Count(type));
                    Assert.Equal(19, player.AmmoCount);
                }

                // The beam laser spends ammo while held rather than per tap.
                weapon.TypeOfWeapon = Weapon.WeaponType.BeamLaser;
                player.AmmoCount = 250;
                TimeSpan start = p.Time.TotalGameTime;
                yield return p.Pad("1 a 1", 20);
                // Frames elapsed, taken from game time at sixty a frame second; for example 0.3333
                // s gives 20 frames.
                int frames = (int)Math.Round((p.Time.TotalGameTime - start).TotalSeconds * 60);
                Assert.Equal(1, Count(Weapon.WeaponType.BeamLaser));
                // Ammo spent must lie between frames - 3 and frames, so for 20 frames 17 to 20
                // rounds, while the beam stays a single bullet.
                Assert.InRange(250 - player.AmmoCount, frames - 3, frames);
                yield return p.Pad("1 a 0", 40);

                // Spending the last railgun round takes ammo to 0 and drops the weapon back to
                // Default.
                weapon.TypeOfWeapon = Weapon.WeaponType.Railgun;
                player.AmmoCount = 1;
                yield return p.Pad("1 a", 3);
                Assert.Equal(0, player.AmmoCount);
                Assert.Equal(Weapon.WeaponType.Default, weapon.TypeOfWeapon);
            }
        }

        [Fact]
        public void UnicornModeSpeedsUpAndEndsLikeTheAdventure()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                // false makes StartGame press down on the menu, choosing Unicorn Mode instead of
                // the adventure.
                foreach (int wait in p.StartGame(false, 1)) yield return wait;
                Narwhal player = Play.Player();
                player.Invulnerable = true;
                UnicornGame unicorns = p.Component<UnicornGame>();
                // The private spawn delay is read before the unicorns arrive so that it can be
                // compared once three are on screen.
                float delay = Play.Field<float>(unicorns, "spawnDuration");
                foreach (int wait in p.Until(() => InteractionManager.EnemyList.Count >= 3, 200, "unicorns arrive")) yield return wait;
                Assert.All(InteractionManager.EnemyList, e => Assert.Equal(Enemy.EnemyType.Unicorn, e.TypeOfEnemy));
                Assert.True(Play.Field<float>(unicorns, "spawnDuration") < delay, "Unicorns come faster and faster");
                Enemy target = InteractionManager.EnemyList[0];
                foreach (int wait in ShootDown(p, player, target)) yield return wait;
                Assert.Equal(Weapon.WeaponType.Default, target.BulletHitType);

                player.Invulnerable = false;
                player.Lives = 0;
                // A unicorn placed on a player with no lives left must lead to the game-over
                // screen with Lives at -1, as in the adventure.
                Unicorn(player.Position);
                foreach (int wait in p.Until(() => Game1.CurrentState == GameState.GameOver, 120, "the game-over screen")) yield return wait;
                Assert.Equal(-1, player.Lives);
            }
        }

        [Fact]
        public void TheFullRunGoesIntoSpaceToVictory()
        {
            // A 300 second limit, since the whole run to space has to play out.
            Play.Run(Script, 300);
            IEnumerable<int> Script(Play p)
            {
                Guide.SimulateTrialMode = false;
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                Narwhal player = Play.Player();
                player.Invulnerable = true;
                BackgroundManager background = p.Component<BackgroundManager>();
                // Sets the adventure spawner's private spawnDuration to 200.
                Play.SetField(p.Component<EnemySpawnManager>(), "spawnDuration", 200);
                var firstStage = new Dictionary<Enemy.EnemyType, int>();
                HashSet<Enemy> beforeSpace = null;
                Powerup rocket = null;
                // Each pass is one frame; 3000 passes is the cap for reaching the end of the run.
                for (int i = 0; Game1.CurrentState == GameState.RocketGame; i++)
                {
                    Assert.True(i < 3000, "The run never ended");
                    // The scroll, and the run's end, twenty times faster than real time.
                    for (int k = 0; k < 19; k++)
                        background.Update(p.Time);
                    // Records the stage in which each enemy type first appears, checked after the
                    // loop.
                    foreach (Enemy enemy in InteractionManager.EnemyList)
                        if (!firstStage.ContainsKey(enemy.TypeOfEnemy))
                            firstStage[enemy.TypeOfEnemy] = BackgroundManager.CurrentStage;
                    if (BackgroundManager.ApproachingSpace)
                        Assert.True(BackgroundManager.OceanForegrounds[1] == BackgroundManager.Stars && BackgroundManager.OceanForegrounds[2] == BackgroundManager.Stars);
                    // On the first frame in space, the enemies already present are kept so that
                    // every later one can be checked against them.
                    if (BackgroundManager.InSpace && beforeSpace == null)
                    {
                        beforeSpace = new HashSet<Enemy>(InteractionManager.EnemyList);
                        Assert.Equal(9, InteractionManager.PowerupList.Count(u => u.PowerupType == Powerup.PowerType.Rocket));
                        Assert.True(p.Game1.spaceMusic.IsPlaying);
                        // Of the nine rocket powerups, the one on row Y 312 is the one the player
                        // is steered to.
                        rocket = InteractionManager.PowerupList.First(u => u.Position.Y == 312);
                    }
                    if (beforeSpace != null)
                    {
                        Assert.All(InteractionManager.EnemyList.Where(e => !beforeSpace.Contains(e)),
                            e => Assert.Contains(e.TypeOfEnemy, new[] { Enemy.EnemyType.Unicorn, Enemy.EnemyType.Other }));
                        // Until the rocket is collected the player sits at x 1180 on its row; once
                        // in Rocket mode it moves to (300, 312) and holds fire for thirty frames,
                        // and while firing before the end the flames and at least three bullets of
                        // type None must be there.
                        if (player.Mode != Narwhal.NarwhalMode.Rocket)
                            player.Position = new Vector2(1180, rocket.Position.Y);
                        else if (!player.ActiveWeapon.Firing)
                        {
                            player.Position = new Vector2(300, 312);
                            yield return p.Pad("1 a 1", 30);
                        }
                        else if (!BackgroundManager.Done)
                        {
                            Assert.True(player.ActiveWeapon.BulletList.Count(b => b.BulletType == Weapon.WeaponType.None) >= 3);
                            Assert.NotEmpty(Play.Field<List<Flames>>(player, "flameList"));
                        }
                    }
                    // At the end of the run the victory flag is set and an enemy of type Other is
                    // present.
                    if (BackgroundManager.Done)
                    {
                        Assert.True(Game1.RecentVictory);
                        Assert.Contains(InteractionManager.EnemyList, e => e.TypeOfEnemy == Enemy.EnemyType.Other);
                    }
                    yield return 0;
                }
                // Walrus must first appear at stage 1 or later and orcas at stage 2 or later; a
                // type that never appeared fails through the dictionary's KeyNotFoundException.
                Assert.True(firstStage[Enemy.EnemyType.Walrus] >= 1 && firstStage[Enemy.EnemyType.Orca] >= 2);
                Assert.Equal(GameState.GameOver, Game1.CurrentState);
                // Every player is out at the end of the run ("Game over!").
                Assert.True(!player.Life && player.Removable && BackgroundManager.Done);
                // Releases the A held since the rocket, then taps B.
                yield return p.Pad("1 a 0");
                yield return p.Pad("1 b");
                // Exactly one easter egg must exist, and holding right for ten frames must turn
                // it.
                object egg = Assert.Single(Play.Field<System.Collections.IEnumerable>(p.Game1, "easterEggs"));
                yield return p.Pad("1 right 1", 10);
                Assert.NotEqual(0f, Play.Field<float>(egg, "rotation"));
                yield return p.Pad("1 right 0");
            }
        }

        [Fact]
        public void TheTrialEndsTheAdventureAfterAMinute()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                // Run left SimulateTrialMode true, so this adventure is a trial.
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                Narwhal player = Play.Player();
                player.Invulnerable = true;
                BackgroundManager background = p.Component<BackgroundManager>();
                TimeSpan start = p.Time.TotalGameTime;
                for (int i = 0; Game1.CurrentState == GameState.RocketGame; i++)
                {
                    Assert.True(i < 1000, "The trial never ended");
                    // The trial clock ten times faster than real time.
                    for (int k = 0; k < 9; k++)
                        background.Update(p.Time);
                    yield return 0;
                }
                // Game time times ten is trial time, so for example 5.6 s of game time counts as
                // 56 s; at least 55 must pass before the trial ends.
                Assert.True((p.Time.TotalGameTime - start).TotalSeconds * 10 >= 55, "The trial lasts a minute");
                Assert.Equal(GameState.GameOver, Game1.CurrentState);
                // Every player is out with "Trial over!", shown while the run is not done.
                Assert.True(!player.Life && player.Removable && Guide.IsTrialMode && !BackgroundManager.Done);
            }
        }

        [Fact]
        public void RulesForHits()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();

                // An invulnerable player isn't hit.
                player.Invulnerable = true;
                // A cod right on the invulnerable player must not take its life within five
                // frames.
                Play.Cod(player.Position);
                yield return 5;
                Assert.True(player.Life);
                InteractionManager.EnemyList.Clear();

                // A railgun round runs through several enemies, and a dead one isn't hit again.
                player.ActiveWeapon.TypeOfWeapon = Weapon.WeaponType.Railgun;
                player.AmmoCount = 30;
                // Three cods in a row at 250, 400 and 550 units to the right, each with 1 health,
                // all struck by one railgun tap.
                Enemy[] cods = { Play.Cod(player.Position + new Vector2(250, 0)), Play.Cod(player.Position + new Vector2(400, 0)), Play.Cod(player.Position + new Vector2(550, 0)) };
                yield return p.Pad("1 a", 60);
                Assert.All(cods, c => Assert.False(c.Life));
                // Health 0, not below, for each cod.
                Assert.All(cods, c => Assert.Equal(0, c.Health));
                InteractionManager.EnemyList.Clear();
                player.Invulnerable = false;

                // A cod drawn at twice its size hits with all of its body, and a dead player isn't
                // hit again.
                Play.Cod(player.Position + new Vector2(150, -30), 1, 2);
                yield return 10;
                Assert.False(player.Life);
                // Only one life is lost, although the cod stays over the body.
                Assert.Equal(2, player.Lives);
            }
        }
    }
}
