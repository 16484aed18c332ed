/*
 * Models a pickup that drifts left across the screen and tells the game what it grants through
 * PowerupType, TypeOfWeapon, AmmoCount and RewardText. One constructor always builds the rocket
 * reward; the other rolls a random reward and, for weapons, a random weapon with its ammo. Both
 * need the shared static PowerupTexture set first. Each Update moves the pickup and recomputes
 * Removable from how far it lies outside the window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sprites;
using System;

namespace RocketNarwhal
{
    public class Powerup : Sprite
    {
        public enum PowerType
        {
            NewWeapon,
            Nuke,
            Speed,
            ExtraLife,
            Rocket
        }

        Random random;

        protected bool removable;

        private static Texture2D powerupTexture;
        public static Texture2D PowerupTexture { get => powerupTexture; set => powerupTexture = value; }
        public string RewardText { get; private set; }
        public PowerType PowerupType { get; set; }
        public Weapon.WeaponType TypeOfWeapon { get; set; }
        public int AmmoCount { get; set; }
        /// <summary>
        /// Update overwrites this on every call, so a value set from outside lasts only until the
        /// next Update.
        /// </summary>
        public bool Removable { 
            get 
            {
                return removable;
            } 
            set
            {
                removable = value;
            } 
        }

        /// <summary>
        /// Always a Rocket reward with no weapon and no ammo, moving at (-4, 0), four times faster
        /// than random pickups.
        /// </summary>
        public Powerup(Vector2 location, bool rocket)
            : base(null, location, new Point(96, 96))
        {
            random = null;

            // Throws when PowerupTexture is still null, so the texture must be assigned before any
            // powerup is created.
            if (PowerupTexture != null)
                image = PowerupTexture;
            else
                throw new NotImplementedException("The powerup texture has not been set.");

            PowerupType = PowerType.Rocket;
            TypeOfWeapon = Weapon.WeaponType.None;
            RewardText = "ROCKETNARWHAL!";
            speed = new Vector2(-4, 0);

            AmmoCount = 0;
        }

        public Powerup(Vector2 location)
            : base(null, location, new Point(96, 96))
        {
            random = new Random();
            
            if (PowerupTexture != null)
                image = PowerupTexture;
            else
                throw new NotImplementedException("The powerup texture has not been set.");

            // Next(0, 21) gives 21 equally likely outcomes: Nuke 2, Speed 5, ExtraLife 3, and the
            // other 11 NewWeapon, so just over half of random pickups grant a weapon.
            switch (random.Next(0, 21))
            {
                case 0:
                case 1:
                    PowerupType = PowerType.Nuke;
                    TypeOfWeapon = Weapon.WeaponType.None;
                    RewardText = "Nuke!";
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    PowerupType = PowerType.Speed;
                    TypeOfWeapon = Weapon.WeaponType.None;
                    RewardText = "Speed upgrade!";
                    break;
                case 7:
                case 8:
                case 9:
                    PowerupType = PowerType.ExtraLife;
                    TypeOfWeapon = Weapon.WeaponType.None;
                    RewardText = "Extra life!";
                    break;
                default:
                    // Weapon type and reward text are set by the weapon roll below.
                    PowerupType = PowerType.NewWeapon;
                    break;
            }

            AmmoCount = 0;
            speed = new Vector2(-1, 0);

            if (PowerupType == PowerType.NewWeapon)
            {
                // Eleven outcomes: beam laser 2 with 250 ammo, railgun 3 with 30, minigun 2 with
                // 250, charge laser 1 with 10, and shotgun the remaining 3 with 50.
                switch (random.Next(0, 11))
                {
                    case 0:
                    case 1:
                        TypeOfWeapon = Weapon.WeaponType.BeamLaser;
                        RewardText = "Laser!";
                        AmmoCount = 250;
                        break;
                    case 2:
                    case 3:
                    case 4:
                        TypeOfWeapon = Weapon.WeaponType.Railgun;
                        RewardText = "Railgun!";
                        AmmoCount = 30;
                        break;
                    case 5:
                    case 6:
                        TypeOfWeapon = Weapon.WeaponType.Minigun;
                        RewardText = "Minigun!";
                        AmmoCount = 250;
                        break;
                    case 7:
                        TypeOfWeapon = Weapon.WeaponType.ChargeLaser;
                        RewardText = "SUPER Laser!";
                        AmmoCount = 10;
                        break;
                    default:
                        TypeOfWeapon = Weapon.WeaponType.Shotgun;
                        RewardText = "Shotgun!";
                        AmmoCount = 50;
                        break;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdateCollisionRectangle();
            // Removability is tested before Move, so it reflects where the pickup was at the start
            // of this update.
            removable = CheckRemovable();
            Move();
        }

        public bool CheckRemovable()
        {
            // The margin is twice the larger frame side, so a 96 by 96 frame must lie more than
            // 192 beyond a window edge before removal.
            if (position.X < Game1.ActiveWindow.Left - 2 * Math.Max(FrameSize.X, FrameSize.Y) ||
               position.X > Game1.ActiveWindow.Right + 2 * Math.Max(FrameSize.X, FrameSize.Y) ||
               position.Y < Game1.ActiveWindow.Top - 2 * Math.Max(FrameSize.X, FrameSize.Y) ||
               position.Y > Game1.ActiveWindow.Bottom + 2 * Math.Max(FrameSize.X, FrameSize.Y))
                return true;
            else
                return false;
        }

        private void Move()
        {
            // Only X changes, so the pickup keeps its starting height for its whole life.
            position.X += speed.X;
        }
    }
}
