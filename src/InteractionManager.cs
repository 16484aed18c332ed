using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RocketNarwhal
{
    /// <summary>
    /// Runs the play: updates and draws every player, enemy and powerup in the shared lists, and
    /// settles hits, deaths, powerups, enemy fire and game over.
    /// </summary>
    public class InteractionManager : GameComponent
    {
        private Random random;

        public static List<Narwhal> PlayerList { get; set; }

        public static List<Enemy> EnemyList { get; set; }

        public static List<Powerup> PowerupList { get; set; }

        /// <summary>
        /// Milliseconds from the last player going out to the game-over screen.
        /// </summary>
        public static int GameOverTimer { get; set; }

        public InteractionManager(Game game)
            : base(game)
        {
            random = new Random();
        }

        /// <summary>
        /// At each game start every player shows the opening message and that A fires.
        /// </summary>
        public override void Initialize()
        {
            foreach (Narwhal player in PlayerList)
            {
                player.ShowMessage = true;
                player.InstructionMessage = "to fire!";
                player.ShowInstructions = true;
                player.ResetMessageTimer();
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (Narwhal player in PlayerList)
                player.Update(gameTime, Game1.ActiveWindow);
            foreach (Enemy enemy in EnemyList)
                enemy.Update(gameTime);
            foreach (Powerup powerup in PowerupList)
                powerup.Update(gameTime);

            HitPlayers();
            HitEnemies();
            UpdateDeadPlayers();
            UpdateDeadEnemies(gameTime);
            EnemiesShoot();
            CollectPowerups();

            EnemyList.RemoveAll(enemy => enemy.Removable);
            PowerupList.RemoveAll(powerup => powerup.Removable);

            CheckGameOver(gameTime);
            base.Update(gameTime);
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            foreach (Narwhal player in PlayerList)
                player.Draw(spriteBatch);
            foreach (Enemy enemy in EnemyList)
                enemy.Draw(spriteBatch);
            foreach (Powerup powerup in PowerupList)
                powerup.Draw(spriteBatch);
        }

        private static bool Touching(Sprites.Sprite first, Sprites.Sprite second)
        {
            return first.CollisionRectangle.Intersects(second.CollisionRectangle) && first.PerfectCollision(second);
        }

        private void HitPlayers()
        {
            foreach (Narwhal player in PlayerList)
            {
                foreach (Enemy enemy in EnemyList)
                {
                    if (!player.Life || player.Invulnerable)
                        break;
                    if (enemy.Life && Touching(player, enemy))
                        player.Life = false;
                    foreach (Bullet bullet in enemy.BulletList)
                        if (Touching(player, bullet))
                            player.Life = false;
                }
            }
        }

        private void HitEnemies()
        {
            foreach (Narwhal player in PlayerList)
                foreach (Bullet bullet in player.ActiveWeapon.BulletList)
                    foreach (Enemy enemy in EnemyList)
                    {
                        // A spent bullet and an enemy whose health is gone hit nothing more.
                        if (bullet.Penetration > 0 && enemy.Life && enemy.Health > 0 && Touching(bullet, enemy))
                        {
                            enemy.Health -= 1;
                            bullet.Penetration -= 1;
                            enemy.BulletHitType = bullet.BulletType;
                        }
                    }
        }

        private void UpdateDeadPlayers()
        {
            foreach (Narwhal player in PlayerList)
            {
                if (!player.Life)
                {
                    // The frame of death, whether by a hit or by the end of the run or trial.
                    if (player.PreviousLifeStatus)
                    {
                        player.DeathLocation = player.Position;
                        player.Lives -= 1;
                        player.PreviousLifeStatus = false;
                    }
                    player.DeathDrop();
                }
            }
        }

        /// <summary>
        /// Deaths by weapon: the beam laser and the railgun (and the rocket's spread, which
        /// fires railgun rounds) burn, the charge laser melts, and everything else, Nuke included,
        /// drops.
        /// </summary>
        private void UpdateDeadEnemies(GameTime gameTime)
        {
            foreach (Enemy enemy in EnemyList)
            {
                if (enemy.Life)
                    continue;
                // One destroyed enemy in ten leaves a powerup where it died.
                if (enemy.PreviousLifeStatus)
                {
                    enemy.PreviousLifeStatus = false;
                    if (random.Next(10) == 0)
                        PowerupList.Add(new Powerup(enemy.Position));
                }
                switch (enemy.BulletHitType)
                {
                    case Weapon.WeaponType.BeamLaser:
                    case Weapon.WeaponType.Railgun:
                        enemy.DeathBurn(gameTime);
                        break;
                    case Weapon.WeaponType.ChargeLaser:
                        enemy.DeathMelt();
                        break;
                    default:
                        enemy.DeathDrop();
                        break;
                }
            }
        }

        /// <summary>
        /// Each living enemy on screen has a one in 120 chance a frame to shoot at a living player
        /// it picks at random; Shoot keeps one bullet in flight.
        /// </summary>
        private void EnemiesShoot()
        {
            List<Narwhal> targets = PlayerList.FindAll(player => player.Life);
            if (targets.Count == 0)
                return;
            foreach (Enemy enemy in EnemyList)
            {
                if (enemy.Life && Game1.ActiveWindow.Contains(enemy.Position) && random.Next(120) == 0)
                {
                    Vector2 aim = targets[random.Next(targets.Count)].Position - enemy.Position;
                    if (aim != Vector2.Zero)
                        enemy.Shoot(Vector2.Normalize(aim) * 5f);
                }
            }
        }

        private void CollectPowerups()
        {
            foreach (Narwhal player in PlayerList)
            {
                foreach (Powerup powerup in PowerupList)
                {
                    // Powerups carry no alpha data, so rectangles alone decide.
                    if (!player.Life || powerup.Removable || !player.CollisionRectangle.Intersects(powerup.CollisionRectangle))
                        continue;
                    switch (powerup.PowerupType)
                    {
                        case Powerup.PowerType.NewWeapon:
                            player.ActiveWeapon.TypeOfWeapon = powerup.TypeOfWeapon;
                            player.AmmoCount = powerup.AmmoCount;
                            break;
                        case Powerup.PowerType.Nuke:
                            foreach (Enemy enemy in EnemyList)
                                if (enemy.Life && enemy.CollisionRectangle.Intersects(Game1.ActiveWindow))
                                {
                                    enemy.Health = 0;
                                    enemy.Life = false;
                                }
                            break;
                        case Powerup.PowerType.Speed:
                            player.Speed = player.OriginalSpeed * 1.5f;
                            break;
                        case Powerup.PowerType.ExtraLife:
                            player.Lives += 1;
                            break;
                        case Powerup.PowerType.Rocket:
                            player.Mode = Narwhal.NarwhalMode.Rocket;
                            break;
                    }
                    player.CurrentMessage = powerup.RewardText;
                    player.ShowMessage = true;
                    player.ResetMessageTimer();
                    powerup.Removable = true;
                }
            }
        }

        /// <summary>
        /// Once every player is out the timer runs down, then the game-over screen comes up with a
        /// fresh GameOver cue, since a stopped cue can't be played again.
        /// </summary>
        private void CheckGameOver(GameTime gameTime)
        {
            if (PlayerList.Count > 0 && PlayerList.TrueForAll(player => player.Removable))
            {
                GameOverTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (GameOverTimer <= 0)
                {
                    Game1 game = (Game1)Game;
                    Game1.CurrentState = GameState.GameOver;
                    game.gameOver = game.soundBank.GetCue("GameOver");
                    game.gameOver.Play();
                }
            }
        }
    }
}
