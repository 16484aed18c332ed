/*
 * Drives the game through scripts that Play.Run steps: each yielded number is a count of frames to
 * wait, and p.Pad sends a pad command in the "<pad> <control> [value]" form and yields its own
 * wait, so each assert sees the state after those frames. Each test starts a game from pad one,
 * mostly with spawning off so no enemy interferes, and checks movement, firing, pausing,
 * respawning and the charge laser against the rules InputManager and InteractionManager keep.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RocketNarwhal;
using Xunit;

namespace Game.Tests
{
    public class InputTests
    {
        [Fact]
        public void StickMovesTheNarwhalUpToTheScreenEdges()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();
                Vector2 start = player.Position;
                // Full right stick held for 10 frames must move the narwhal more than 20 pixels
                // along X and not at all along Y.
                yield return p.Pad("1 lx 1", 10);
                Assert.True(player.Position.X > start.X + 20);
                Assert.Equal(start.Y, player.Position.Y);
                // Full up, with full right still held, for 200 frames drives the narwhal into the
                // top-right corner, where it is held in.
                yield return p.Pad("1 ly 1", 200);
                // Half the 200x44 frame in from the right, and the 25-pixel bar at the top.
                Assert.Equal(new Vector2(1180, 47), player.Position);
                // Full left stays held while the next command pushes the stick down, so 300 frames
                // reach the bottom-left corner, X 100 being half the frame width in from the edge.
                yield return p.Pad("1 lx -1");
                yield return p.Pad("1 ly -1", 300);
                Assert.Equal(new Vector2(100, 720 - 22 - 64), player.Position);
            }
        }

        [Fact]
        public void HoldingAFiresBulletsThatLeaveTheScreen()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Weapon weapon = Play.Player().ActiveWeapon;
                // Holding A for 30 frames must give at least two shots at the starting weapon's
                // spacing; with 15 frames, for example, shots fall on the first frame and the
                // sixteenth.
                yield return p.Pad("1 a 1", 30);
                Assert.True(weapon.Firing);
                Assert.True(weapon.BulletList.Count >= 2);
                Bullet first = weapon.BulletList[0];
                float x = first.Position.X;
                yield return 5;
                Assert.True(first.Position.X > x);
                // Releasing A makes the next update call EndFiring, so Firing is false three
                // frames later.
                yield return p.Pad("1 a 0", 3);
                Assert.False(weapon.Firing);
                // Bullets already in flight keep moving after the release and must leave
                // BulletList within 200 frames.
                foreach (int wait in p.Until(() => weapon.BulletList.Count == 0, 200, "the bullets leave")) yield return wait;
                Assert.DoesNotContain(first, weapon.BulletList);
            }
        }

        [Fact]
        public void StartPausesEitherGameAndThePauseMenuResumesOrQuits()
        {
            // The same script runs once for Adventure, which plays as RocketGame, and once for the
            // other mode, which plays as UnicornGame.
            foreach (bool adventure in new[] { true, false })
                Play.Run(p => Script(p, adventure));
            IEnumerable<int> Script(Play p, bool adventure)
            {
                foreach (int wait in p.StartGame(adventure, 1)) yield return wait;
                GameState game = adventure ? GameState.RocketGame : GameState.UnicornGame;
                Assert.Equal(game, Game1.CurrentState);
                yield return p.Pad("1 start");
                Assert.Equal(GameState.Paused, Game1.CurrentState);
                // The pause menu opens on its first row, which resumes the game that was paused.
                yield return p.Pad("1 a");
                Assert.Equal(game, Game1.CurrentState);
                yield return p.Pad("1 start");
                // The pause menu's second row leaves for the main menu.
                yield return p.Pad("1 down");
                yield return p.Pad("1 a");
                Assert.Equal(GameState.MainMenu, Game1.CurrentState);
            }
        }

        [Fact]
        public void ADeadPlayerBelowTheScreenRespawnsAtTheDeathSpot()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();
                // Play.Cod puts an enemy on the player's spot, so a collision check kills it
                // within two frames and stores DeathLocation on the frame of death.
                Play.Cod(player.Position);
                yield return 2;
                Assert.False(player.Life);
                Vector2 deathSpot = player.DeathLocation;
                // With the enemies cleared nothing can touch the player after it respawns.
                InteractionManager.EnemyList.Clear();
                foreach (int wait in p.Until(() => player.Position.Y > 720, 300, "the body falls below the screen")) yield return wait;
                // A new press of A once the body is below the window respawns it at the death
                // spot, and the one death has taken one life.
                yield return p.Pad("1 a", 2);
                Assert.True(player.Life && player.PreviousLifeStatus);
                Assert.Equal(deathSpot, player.Position);
                Assert.Equal(2, player.Lives);
                // The grace period is 1.5 s of game time.
                System.TimeSpan respawned = p.Time.TotalGameTime;
                bool hidden = false;
                // Until 1.3 s after the respawn the player must be invulnerable on every frame and
                // undrawn on at least one, which is the flashing.
                while (p.Time.TotalGameTime - respawned < System.TimeSpan.FromSeconds(1.3))
                {
                    Assert.True(player.Invulnerable);
                    hidden |= !Play.Field<bool>(player, "drawable");
                    yield return 0;
                }
                Assert.True(hidden, "The player flashes");
                // Once 1.6 s have passed the grace period must be over.
                foreach (int wait in p.Until(() => p.Time.TotalGameTime - respawned > System.TimeSpan.FromSeconds(1.6), 100, "the grace period ends")) yield return wait;
                Assert.False(player.Invulnerable);
            }
        }

        [Fact]
        public void RulesForPauseRespawnAndTheChargeLaser()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                foreach (int wait in p.StartGame(true, 1)) yield return wait;
                p.NoSpawns();
                Narwhal player = Play.Player();

                // Start still held after Resume doesn't pause again; a new press does.
                yield return p.Pad("1 start 1");
                Assert.Equal(GameState.Paused, Game1.CurrentState);
                yield return p.Pad("1 a");
                yield return 10;
                Assert.Equal(GameState.RocketGame, Game1.CurrentState);
                yield return p.Pad("1 start 0");
                yield return p.Pad("1 start");
                Assert.Equal(GameState.Paused, Game1.CurrentState);
                yield return p.Pad("1 a");

                // A before the body has fallen below the screen doesn't respawn.
                player.Life = false;
                yield return 2;
                yield return p.Pad("1 a");
                Assert.False(player.Life);
                foreach (int wait in p.Until(() => player.Position.Y > 720, 300, "the body falls")) yield return wait;
                yield return p.Pad("1 a");
                Assert.True(player.Life);
                yield return 100;

                // The charge laser fires only once fully charged.
                player.ActiveWeapon.TypeOfWeapon = Weapon.WeaponType.ChargeLaser;
                player.AmmoCount = 10;
                List<Bullet> bullets = player.ActiveWeapon.BulletList;
                System.TimeSpan pressed = p.Time.TotalGameTime;
                // A wait of zero lets Until watch from the frame of the press.
                yield return p.Pad("1 a 1", 0);
                foreach (int wait in p.Until(() => bullets.Exists(b => b.BulletType == Weapon.WeaponType.ChargeLaser), 120, "a charged shot")) yield return wait;
                // 34 updates of 0.03 fill the charge, at 60 updates a second.
                Assert.True(p.Time.TotalGameTime - pressed >= System.TimeSpan.FromSeconds(33 / 60.0));
                // The one charged shot costs one round of the ten given.
                Assert.Equal(9, player.AmmoCount);
                yield return p.Pad("1 a 0");
            }
        }
    }
}
