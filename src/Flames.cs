using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sprites;

namespace RocketNarwhal
{
    public class Flames : Sprite
    {
        /// <summary>
        /// Instance of the Random class for randomizing values
        /// </summary>
        System.Random random;

        bool removable;

        public bool Removable
        {
            get { return removable; }
            set { removable = value; }
        }

        /// <summary>
        /// The flame's texture
        /// </summary>
        private static Texture2D flameTexture;
        public static Texture2D RainbowTexture
        {
            get { return rainbowTexture; }
            set { rainbowTexture = value; }
        }
        private static Texture2D rainbowTexture;

        public static Texture2D FlameTexture
        {
            get { return flameTexture; }
            set { flameTexture = value; }
        }

        /// <summary>
        /// Construct a new Flames instance
        /// </summary>
        /// <param name="location">The flame's location</param>
        public Flames(Vector2 location)
            : base(FlameTexture, location, Vector2.Zero, 0f, Color.White, SpriteEffects.None, 
            Vector2.One,
            .85f,
            new Point(32,32), Point.Zero, 0)
        {
            // A fresh Random per flame is seeded from the clock, so flames created in the same
            // tick can share identical speeds.
            random = new System.Random();
            // Next(-5, 5) excludes 5, so X speed falls in -5..4 scaled by a random fraction and Y
            // starts upward between 0 and -4; Move then pulls it down by gravity.
            speed = new Vector2((random.Next(-5, 5) * (float)random.NextDouble()), -(random.Next(1, 5) * (float)random.NextDouble()));
        }
        /// <summary>
        /// Construct a new Flames instance trailing a rocket
        /// </summary>
        /// <param name="location">The flame's location</param>
        /// <param name="rocket">Marks the flame as a rocket flame</param>
        public Flames(Vector2 location, bool rocket)
            : base(FlameTexture, location, Vector2.Zero, 0f, Color.White, SpriteEffects.None,
            Vector2.One,
            .85f,
            new Point(32, 32), Point.Zero, 0)
        {
            random = new System.Random();
            // Rocket flames stream straight left at a fixed speed with no gravity, matching
            // RocketUpdate, which skips Move.
            speed = new Vector2(-7f, 0f);
        }
        /// <summary>
        /// Construct a new Flames instance with the rainbow texture
        /// </summary>
        /// <param name="location">The flame's location</param>
        /// <param name="rainbow">Marks the flame as a rainbow flame</param>
        public Flames(Vector2 location, byte rainbow)
            : base(rainbowTexture, location, Vector2.Zero, 0f, Color.White, SpriteEffects.None,
            Vector2.One,
            .85f,
            new Point(32, 32), Point.Zero, 0)
        {
            random = new System.Random();
            speed = new Vector2((random.Next(-5, 5) * (float)random.NextDouble()), -(random.Next(1, 5) * (float)random.NextDouble()));
        }

        /// <summary>
        /// Update the flame's status and position
        /// </summary>
        /// <param name="gameTime">The XNA framework GameTime instance</param>
        public override void Update(GameTime gameTime)
        {
            Move();
            removable = CheckRemovable();
        }

        public void RocketUpdate(GameTime gameTime)
        {
            position += speed;
            // 0.3926991 is π/8, spinning rocket flames faster than the 0.2244 per update of
            // falling flames.
            rotation += 0.3926991f;
            removable = CheckRemovable();
        }

        private void Move()
        {
            // Gravity is added to speed before moving, so each frame's fall is already
            // accelerated.
            speed.Y += 0.18f;
            position += speed;
            rotation += 0.22439948f;
        }
        public bool CheckRemovable()
        {
            // The margin is twice the larger frame side, so a flame is removed only once fully out
            // of view. With 32x32 frames a flame must pass 64 pixels beyond an edge.
            if (((position.X < Game1.ActiveWindow.Left - 2 * Math.Max(FrameSize.X, FrameSize.Y)) ||
                (position.X > Game1.ActiveWindow.Right + 2 * Math.Max(FrameSize.X, FrameSize.Y))) ||
                ((position.Y < Game1.ActiveWindow.Top - 2 * Math.Max(FrameSize.X, FrameSize.Y)) ||
                (position.Y > Game1.ActiveWindow.Bottom + 2 * Math.Max(FrameSize.X, FrameSize.Y))))
            {
                return true;
            }
            return false;
        }

    }
}
