/*
 * Spawns unicorn enemies into InteractionManager.EnemyList on a millisecond timer whose interval
 * shrinks over time, and draws the unicorn background. Initialize must run before Update or Draw,
 * since it creates the random source, sets the timers and loads the texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RocketNarwhal
{
    public class UnicornGame : GameComponent
    {
        Random random;
        float spawnTimer;
        /// <summary>
        /// Starts at 360 ms and loses 0.03 per Update until it is no more than 50. That takes about
        /// 10,334 updates, roughly 172 seconds at 60 updates per second.
        /// </summary>
        float spawnDuration;
        Texture2D background;

        public UnicornGame(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            random = new Random();

            spawnTimer = spawnDuration = 360;
            background = Game.Content.Load<Texture2D>(@"Images\Background\UnicornBackground");

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            GenerateEnemies(gameTime);
            if(spawnDuration > 50)
                spawnDuration-=0.03f;
            base.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, Vector2.Zero, null, Color.LightGray, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
        }

        private void SpawnUnicorn()
        {
            // Enters just past the right edge on one of twelve rows: Y = 27 + 45k with k from 1 to
            // 12, giving 72 to 567. A tiny random addition to the 0.8 depth avoids exactly equal
            // layers.
            InteractionManager.EnemyList.Add(new Enemy(Enemy.EnemyType.Unicorn, 2,
                new Vector2(Game1.ActiveWindow.Right + Enemy.UnicornCollisionMap.Width, 27 + random.Next(1, 13) * 45),
                new Vector2(-5, 0), Vector2.One, (0.8f) + (float)random.NextDouble()*0.001f, new Point(122, 150), Point.Zero, 0));
        }

        private void GenerateEnemies(GameTime gameTime)
        {
            spawnTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (spawnTimer <= 0)
            {
                SpawnUnicorn();
                // Reset to the current, shrinking interval; any overshoot below zero is dropped.
                spawnTimer = spawnDuration;
            }
        }
    }
}
