/*
 * Spawns enemies just past the right edge of the window on a 720 ms timer, driven by Update
 * calling GenerateEnemies every frame. Which routine runs depends on BackgroundManager and a
 * random roll: cod and squid formations from stage zero, walruses from stage one, orcas from stage
 * two, and only unicorns once the background approaches or reaches space. Every routine adds new
 * Enemy objects directly to InteractionManager.EnemyList, with health scaled by Game1.Difficulty.
 * Initialize must run before Update, since it creates the random source and sets the timer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;

namespace RocketNarwhal
{
    public class EnemySpawnManager : GameComponent
    {
        Random random;

        /// <summary>
        /// Milliseconds until the next spawn; counted down each frame and reset to spawnDuration
        /// whenever a spawn check fires.
        /// </summary>
        int spawnTimer;
        int spawnDuration;

        public EnemySpawnManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            random = new Random();
            spawnTimer = spawnDuration = 720;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            GenerateEnemies(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Places nine cod as three diagonal lines of three, each rising to the right, with each
        /// line one collision width further right and half a height lower. With width w and even
        /// height h, i = 0 gives (X, Y), (X - w, Y + h/2), (X + w, Y - h/2), and i = 1 gives (X +
        /// w, Y + h/2), (X, Y + h), (X + 2w, Y).
        /// </summary>
        private void SpawnSchoolOfCod(Vector2 position)
        {
            int xOffset = Enemy.CodCollisionMap.Width;
            int yOffset = Enemy.CodCollisionMap.Height;

            for (int i = 0; i < 3; i++)
            {
                SpawnCod(new Vector2(position.X + i * (xOffset), position.Y + i * yOffset / 2));

                SpawnCod(new Vector2(position.X + i * (xOffset) - xOffset, position.Y + i * yOffset / 2 + yOffset / 2));
                SpawnCod(new Vector2(position.X + i * (xOffset) + xOffset, position.Y + i * yOffset / 2 - yOffset / 2));
            }
        }

        /// <summary>
        /// Places four cod in a diamond: a leftmost cod, one above and one below it half a width
        /// further right, and a rightmost cod a full width right.
        /// </summary>
        private void SpawnFourCod()
        {
            // Next(1, 12) yields 1 to 11, so the middle row lies between 90 and 540 in steps of
            // 45.
            float verticalSpacing = 45 + random.Next(1, 12) * 45;
            float horizontalSpacing = Game1.ActiveWindow.Right + Enemy.CodCollisionMap.Width;

            SpawnCod(new Vector2(horizontalSpacing, verticalSpacing));
            SpawnCod(new Vector2(horizontalSpacing + Enemy.CodCollisionMap.Width / 2, verticalSpacing + Enemy.CodCollisionMap.Height));
            SpawnCod(new Vector2(horizontalSpacing + Enemy.CodCollisionMap.Width / 2, verticalSpacing - Enemy.CodCollisionMap.Height));
            SpawnCod(new Vector2(horizontalSpacing + Enemy.CodCollisionMap.Width, verticalSpacing));
        }

        /// <summary>
        /// Cod get 1, 2 or 4 health by difficulty and velocity (-2.5, 0); the scalar argument falls
        /// in [0.5, 0.501), so each instance gets a slightly different value.
        /// </summary>
        private void SpawnCod(Vector2 position)
        {
            var health = HealthByDifficulty(1, 2, 4);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Cod,
                       health,
                       position,
                       new Vector2(-2.5f, 0),
                       Vector2.One,
                       (float)(0.5 + random.NextDouble() * 0.001f),
                       new Point(60, 25),
                       new Point(4, 2),
                       60));
        }

        private void SpawnCod()
        {
            var health = HealthByDifficulty(1, 2, 4);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Cod,
                       health,
                       new Vector2(Game1.ActiveWindow.Right + Enemy.CodCollisionMap.Width, 45 + (random.Next(1, 13) * 45) - 18),
                       new Vector2(-2.5f, 0),
                       Vector2.One,
                       (float)(0.5 + random.NextDouble() * 0.001f),
                       new Point(60, 25),
                       new Point(4, 2),
                       60));
        }

        /// <summary>
        /// Places three squid in a left-pointing triangle: a tip, and two more half a width further
        /// right, one collision height above and below it.
        /// </summary>
        private void SpawnThreeSquid()
        {
            float verticalSpacing = 45 + random.Next(1, 12) * 45;
            float horizontalSpacing = Game1.ActiveWindow.Right + Enemy.SquidCollisionMap.Width;

            SpawnSquid(new Vector2(horizontalSpacing, verticalSpacing));
            SpawnSquid(new Vector2(horizontalSpacing + Enemy.SquidCollisionMap.Width / 2, verticalSpacing + Enemy.SquidCollisionMap.Height));
            SpawnSquid(new Vector2(horizontalSpacing + Enemy.SquidCollisionMap.Width / 2, verticalSpacing - Enemy.SquidCollisionMap.Height));
        }

        /// <summary>
        /// Same health as cod, but velocity (-8, 0) and a scalar base of 0.55.
        /// </summary>
        private void SpawnSquid(Vector2 position)
        {
            var health = HealthByDifficulty(1, 2, 4);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Squid,
                       health,
                       position,
                       new Vector2(-8, 0),
                       Vector2.One,
                       (float)(0.55 + random.NextDouble() * 0.001f),
                       new Point(100, 30),
                       new Point(4, 2),
                       60));
        }

        private void SpawnSquid()
        {
            var health = HealthByDifficulty(1, 2, 4);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Squid,
                       health,
                       new Vector2(Game1.ActiveWindow.Right + Enemy.SquidCollisionMap.Width, 45 + (random.Next(1, 13) * 45) - 18),
                       new Vector2(-8, 0),
                       Vector2.One,
                       (float)(0.55 + random.NextDouble() * 0.001f),
                       new Point(100, 30),
                       new Point(4, 2),
                       60));
        }

        /// <summary>
        /// Walruses get 3, 6 or 12 health and velocity (-1.7, 0). Next(1, 13) yields k from 1 to
        /// 12, so the height 45k + 27 runs from 72 to 567, the same lanes the orca and unicorn
        /// routines use.
        /// </summary>
        private void SpawnWalrus()
        {
            var health = HealthByDifficulty(3, 6, 12);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Walrus,
                   health,
                   new Vector2(Game1.ActiveWindow.Right + Enemy.WalrusCollisionMap.Width, 45 + (random.Next(1, 13) * 45) - 18),
                   new Vector2(-1.7f, 0),
                   Vector2.One,
                   (float)(0.6 + random.NextDouble() * 0.001f),
                   new Point(140, 56),
                   new Point(4, 2),
                   80));
        }

        private void SpawnOrca()
        {
            var health = HealthByDifficulty(4, 8, 16);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Orca,
                       health,
                       new Vector2(Game1.ActiveWindow.Right + Enemy.OrcaCollisionMap.Width, 45 + (random.Next(1, 13) * 45) - 18),
                       new Vector2(-2, 0),
                       Vector2.One,
                       (float)(0.7 + random.NextDouble() * 0.001f),
                       new Point(228, 123),
                       new Point(4, 2),
                       120));
        }

        /// <summary>
        /// Unicorns have 1 health on every difficulty and, unlike the other enemies, pass zeros for
        /// the last two arguments.
        /// </summary>
        private void SpawnUnicorn()
        {
            var health = HealthByDifficulty(1, 1, 1);

            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Unicorn,
                       health,
                       new Vector2(Game1.ActiveWindow.Right + Enemy.UnicornCollisionMap.Width, 45 + (random.Next(1, 13) * 45) - 18),
                       new Vector2(-6, 0),
                       Vector2.One,
                       (float)(0.80 + random.NextDouble() * 0.001f),
                       new Point(122, 150),
                       new Point(0, 0),
                       0));
        }

        /// <summary>
        /// Any difficulty other than Easy, Normal or Hard falls back to the easy value.
        /// </summary>
        private int HealthByDifficulty(int easy, int normal, int hard)
        {
            switch (Game1.Difficulty)
            {
                case GameDifficulty.Easy:
                    return easy;
                case GameDifficulty.Normal:
                    return normal;
                case GameDifficulty.Hard:
                    return hard;
                default:
                    return easy;
            }
        }

        /// <summary>
        /// Once BackgroundManager.Done is set nothing spawns and the timer stops counting, keeping
        /// its current value.
        /// </summary>
        private void GenerateEnemies(GameTime gameTime)
        {
            if (!BackgroundManager.Done)
            {

                // Uses the Milliseconds component of the frame's elapsed time; at 60 updates per
                // second that is 16 per frame, so 720 runs out after 45 frames.
                spawnTimer -= gameTime.ElapsedGameTime.Milliseconds;

                if (!BackgroundManager.ApproachingSpace && !BackgroundManager.InSpace)
                {
                    if (spawnTimer <= 0)
                    {
                        // Chooses 0 to CurrentStage inclusive, so later stages unlock tougher
                        // enemies: at stage 1 a formation or a walrus each has half the chance, at
                        // stage 2 formation, walrus and orca get a third each. Above stage 2,
                        // indexes of 3 or more match no case and that interval spawns nothing.
                        int index = random.Next(0, BackgroundManager.CurrentStage + 1);
                        switch (index)
                        {
                            case 0:
                                if (BackgroundManager.CurrentStage >= 0)
                                {
                                    index = random.Next(0, 3);
                                    switch (index)
                                    {
                                        case 0:
                                            // The school starts 175 past the right edge at a
                                            // height of 45 to 540 in steps of 45.
                                            SpawnSchoolOfCod(new Vector2(Game1.ActiveWindow.Right + 175, (random.Next(1, 13) * 45)));
                                            break;
                                        case 1:
                                            SpawnFourCod();
                                            break;
                                        case 2:
                                            SpawnThreeSquid();
                                            break;
                                    }
                                }
                                break;
                            case 1:
                                if (BackgroundManager.CurrentStage >= 1)
                                    SpawnWalrus();
                                break;
                            case 2:
                                if (BackgroundManager.CurrentStage >= 2)
                                    SpawnOrca();
                                break;
                        }
                        // Resetting rather than adding drops any overshoot below zero, so the next
                        // spawn always waits a full interval.
                        spawnTimer = spawnDuration;
                    }
                }
                else
                {
                    if (spawnTimer <= 0)
                    {
                        SpawnUnicorn();
                        spawnTimer = spawnDuration;
                    }
                }
            }
        }
    }
}
