/*
 * Moves one textured sprite forward along its own heading and lets the D-pads of pads One to Four
 * turn it. When the sprite drifts more than 100 pixels past a window edge, it wraps around to the
 * opposite side. Each Update rebuilds the velocity from rotation, moves, applies steering, then
 * wraps. Draw renders the result rotated about a fixed pivot.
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
    class SUPERNARWHAL
    {
        private Texture2D texture;
        private Vector2 position;
        private Vector2 speed;
        private Point size = new Point(100, 50);
        private float rotation;
        /// <summary>
        /// The step is in radians, since rotation feeds Math.Cos and Math.Sin. Each pad holding a
        /// turn adds or subtracts 0.1 per Update.
        /// </summary>
        private const float DEGREES = 0.1f;

        public SUPERNARWHAL() // Default Constructor
        {
            texture = null;
            position = Vector2.Zero;
            speed = Vector2.Zero;
            size = Point.Zero;
            rotation = 0;
        }

        public SUPERNARWHAL(Texture2D image) // Second Constructor
        {
            texture = image;
            position = Vector2.Zero;
            speed = Vector2.Zero; // Default Directional Vector
            size = new Point(100, 50);
            rotation = 0;
        }

        public SUPERNARWHAL(Texture2D image, Vector2 location) // Third Constructor
        {
            texture = image;
            position = location;
            speed = Vector2.Zero; // Default Directional Vector
            size = new Point(100, 50);
            rotation = 0;
        }

        // Update and Draw methods
        public void Update(Rectangle window)
        {
            // Speed always has length 2.5 and points along rotation: 0 moves toward +X, and
            // because screen Y points down, a positive rotation turns clockwise. Steering is read
            // after the move, so a turn changes the heading from the next Update on.
            speed = new Vector2((float)(2.5 * Math.Cos(rotation)), (float)(2.5 * Math.Sin(rotation)));
            position += speed;
            HandleDPadInput();
            StayInWindow(window);
        }

        private void HandleDPadInput()
        {
            // Pads One to Four steer; several held pads add their turns together in one frame.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // Increment/Decremented Based on Arrow Input
                if (GamePad.GetState(i).DPad.Right == ButtonState.Pressed
                    || GamePad.GetState(i).DPad.Down == ButtonState.Pressed)
                    rotation += DEGREES;

                // Both branches run, so on a single pad, Right or Down held together with Left or
                // Up cancels out to no turn.
                if (GamePad.GetState(i).DPad.Left == ButtonState.Pressed
                    || GamePad.GetState(i).DPad.Up == ButtonState.Pressed)
                    rotation -= DEGREES;
            }
        }

        private void StayInWindow(Rectangle window)
        {
            // Example: in a window spanning 0 to 800, X = -101 becomes 900. That equals Right +
            // 100 and does not exceed it, so the next check does not wrap it back.
            if (position.X < window.Left - 100)
                position.X = window.Right + 100;

            if (position.X > window.Right + 100)
                position.X = window.Left - 100;

            if (position.Y < window.Top - 100)
                position.Y = window.Bottom + 100;

            if (position.Y > window.Bottom + 100)
                position.Y = window.Top - 100;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Draws the whole texture at scale 1 and layer depth 1, rotated about texture pixel
            // (60, 24). The size field plays no part in drawing.
            spriteBatch.Draw(texture, position, null, Color.White, rotation, new Vector2(60, 24), 1, SpriteEffects.None, 1);
        }

    }
}
