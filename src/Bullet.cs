/*
 * A projectile sprite whose texture, collision data and penetration are chosen from a weapon type
 * when it is built. Each update animates it, refreshes its collision rectangle, moves it by its
 * velocity and then decides whether it can be removed. It becomes removable once it is well
 * outside the active window or its penetration reaches zero. The constructor reads the static
 * textures at construction time, so they need to be set before any typed bullet is created.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RocketNarwhal
{
    public class Bullet : Sprites.Sprite
    {
        /// <summary>
        /// Backing field for Removable; Update overwrites it every frame, so setting it from
        /// outside lasts only until the next Update.
        /// </summary>
        protected bool removable;

        public static Texture2D BulletImageDefault { get; set; } // Returns the regular bullet
        public static Texture2D DefaultCollisionMap { get; set; }
        public static Texture2D BulletImageShotgun { get; set; }
        public static Texture2D ShotgunCollisionMap { get; set; }
        public static Texture2D BulletImageBeamLaser { get; set; }
        public static Texture2D BulletImageRailgun { get; set; }
        public static Texture2D BulletImageMinigun { get; set; }
        public static Texture2D BulletImageChargeLaser { get; set; }
        public static Texture2D ChargeLaserCollisionMap { get; set; }

        public Weapon.WeaponType BulletType { get; set; }

        public bool Removable { get { return this.removable; } set { this.removable = value; } }

        public int Penetration { get; set; } // How many more enemies the bullet can go through (At 1, it doesn't pass through any).

        public int PreviousPenetration { get; set; } // Maximum damage for railgun, easy way of setting an initial penetration value

        Random random;

        // This constructor should no longer be used.
        public Bullet(Texture2D texture, Vector2 location, Vector2 velocity, float layer, Point frameDimensions, Point sheetSize) 
            : base(texture, location, velocity, (float)Math.Atan2(velocity.Y, velocity.X), Color.White, SpriteEffects.None, Vector2.One,
            layer, frameDimensions, sheetSize, 30)
        {
            // Marks the bullet as untyped but keeps the texture passed in and a penetration of 1,
            // unlike the None case of the typed constructor.
            this.BulletType = Weapon.WeaponType.None;
            this.Penetration = PreviousPenetration = 1;
        }

        /// <summary>
        /// The base gets a null texture and zero rotation; both are filled in below. If the type
        /// matches no case, Penetration stays 0 and the first Update flags the bullet removable.
        /// </summary>
        public Bullet(Weapon.WeaponType bulletType, Vector2 location, Vector2 velocity, float layer, Point frameDimensions, Point sheetSize, int fps)
        : base(null, location, velocity, 0f, Color.White, SpriteEffects.None, Vector2.One,
            layer, frameDimensions, sheetSize, fps)
        {
            this.random = new Random();
            this.BulletType = bulletType;
            switch (this.BulletType)
            {
                case Weapon.WeaponType.Default:
                    this.image = BulletImageDefault;
                    this.Penetration = PreviousPenetration = 1;
                    // Default, Shotgun and ChargeLaser take collision data from a separate map;
                    // the other types use their drawn image.
                    this.SetColorData(Bullet.DefaultCollisionMap);

                    break;

                case Weapon.WeaponType.Shotgun:
                    this.image = BulletImageShotgun;
                    this.Penetration = PreviousPenetration = 1;
                    this.SetColorData(Bullet.ShotgunCollisionMap);

                    break;

                case Weapon.WeaponType.BeamLaser:
                    this.image = BulletImageBeamLaser;
                    this.Penetration = PreviousPenetration = 1;
                    this.SetColorData(this.image);

                    break;

                case Weapon.WeaponType.Railgun:
                    this.image = BulletImageRailgun;
                    // Railgun bullets start with 8 penetration, and PreviousPenetration keeps that
                    // starting value.
                    this.Penetration = PreviousPenetration = 8;
                    this.SetColorData(this.image);

                    break;

                case Weapon.WeaponType.Minigun:
                    this.image = BulletImageMinigun;
                    this.Penetration = PreviousPenetration = 1;
                    this.SetColorData(this.image);

                    break;

                case Weapon.WeaponType.ChargeLaser:
                    this.image = BulletImageChargeLaser;
                    this.Penetration = PreviousPenetration = 50;
                    this.SetColorData(Bullet.ChargeLaserCollisionMap);

                    break;

                // An untyped bullet borrows the railgun image and penetration.
                case Weapon.WeaponType.None:
                    this.image = BulletImageRailgun;
                    this.Penetration = PreviousPenetration = 8;
                    this.SetColorData(this.image);

                    break;
            }
            // Aims the sprite along its velocity; for example, a speed of (0, 5) gives π/2,
            // pointing down the screen.
            this.rotation = (float)Math.Atan2(this.speed.Y, this.speed.X);
        }

        /// <summary>
        /// Removability is checked last, so it uses the position after this frame's move.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.Animate(gameTime);
            this.UpdateCollisionRectangle();
            this.Move();

            this.removable = this.CheckRemovable();
        }

        void Move()
        {
            // Speed is a per-call step in pixels and is not scaled by elapsed time, so the
            // bullet's pace follows the update rate.
            this.position += this.speed;
        }

        public bool CheckRemovable()
        {
            // The margin is twice the larger frame dimension; a 16x8 frame must be more than 32
            // pixels past an edge. Zero or negative penetration also removes the bullet.
            if ((this.position.X < Game1.ActiveWindow.Left - 2 * Math.Max(this.FrameSize.X, this.FrameSize.Y)) ||
                (this.position.X > Game1.ActiveWindow.Right + 2 * Math.Max(this.FrameSize.X, this.FrameSize.Y)) ||
                (this.position.Y < Game1.ActiveWindow.Top - 2 * Math.Max(this.FrameSize.X, this.FrameSize.Y)) ||
                (this.position.Y > Game1.ActiveWindow.Bottom + 2 * Math.Max(this.FrameSize.X, this.FrameSize.Y)) ||
                (this.Penetration <= 0))
            {
                return true;
            }
            return false;
        }
    }
}
