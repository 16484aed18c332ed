/*
 * Manages one player's weapon: on each Shoot call made while Firing is set, it adds bullets to a
 * list that depend on the current WeaponType, and it updates, draws and removes those bullets
 * along with a muzzle flash and a charge flash. Update runs in a fixed order: the beam laser is
 * positioned first, the other bullets move, the charge state is checked, the flash turns, and
 * bullets flagged Removable are dropped last, in the same frame. The static flash and charge
 * textures, and the bullet textures read through Bullet, must be set before Draw or Shoot reads
 * their sizes. prevTypeOfWeapon carries the previous frame's type so that switching away from the
 * beam laser can clear its bullet.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RocketNarwhal
{
    public class Weapon
    {
        public enum WeaponType
        {
            /// <summary>
            /// None has no case of its own in Shoot and falls to the default branch there;
            /// DrawFlash maps it to the railgun flash, and ChargeLaser has no flash case because
            /// DrawFlash skips the switch for it.
            /// </summary>
            Default, Shotgun, BeamLaser, Railgun, Minigun, ChargeLaser, None
        }

        /// <summary>
        /// Used for managing wether or not to destroy the beamLaser bullet
        /// </summary>
        private WeaponType prevTypeOfWeapon;

        /// <summary>
        /// Shared by Shoot for each bullet's random layer depth and for the minigun's vertical
        /// spread.
        /// </summary>
        private System.Random random;
        /// <summary>
        /// Angle shared by both flash drawings; RotateFlash keeps it in the range from 0 up to
        /// about π.
        /// </summary>
        protected float flashRotation;

        /// <summary>
        /// Drawing scale of the charging image; ChargeLaser grows it by 0.03 per call from 0, so
        /// the 34th call is the first to reach 1 (33 calls give about 0.99).
        /// </summary>
        protected float chargeLaserScale;

        /// <summary>
        /// The default flash image.
        /// </summary>
        private static Texture2D defaultFlashImage;

        /// <summary>
        /// The shotgun flash image.
        /// </summary>
        private static Texture2D shotgunFlashImage;

        /// <summary>
        /// The beam laser flash image.
        /// </summary>
        private static Texture2D beamLaserFlashImage;

        /// <summary>
        /// The railgun flash image.
        /// </summary>
        private static Texture2D railgunFlashImage;

        /// <summary>
        /// The Minigun flash image.
        /// </summary>
        private static Texture2D minigunFlashImage;

        /// <summary>
        /// The laser charging image.
        /// </summary>
        private static Texture2D laserChargeImage;


        /// <summary>
        /// The laser fully charged image.
        /// </summary>
        private static Texture2D laserFullyChargedImage;

        /// <summary>
        /// Read in DrawFlash for both the texture and its half size as the origin, so it must be
        /// loaded before the first Draw, including while the charge laser fires, which also draws
        /// this image.
        /// </summary>
        public static Texture2D DefaultFlashImage
        {
            get { return defaultFlashImage; }
            set { defaultFlashImage = value; }
        }


        public static Texture2D ShotgunFlashImage
        {
            get { return shotgunFlashImage; }
            set { shotgunFlashImage = value; }
        }


        /// <summary>
        /// Shoot also uses this texture's width to place the beam bullet, so it must be set before
        /// a beam is fired.
        /// </summary>
        public static Texture2D BeamLaserFlashImage
        {
            get { return beamLaserFlashImage; }
            set { beamLaserFlashImage = value; }
        }

        public static Texture2D RailgunFlashImage
        {
            get { return railgunFlashImage; }
            set { railgunFlashImage = value; }
        }

        public static Texture2D MinigunFlashImage
        {
            get { return minigunFlashImage; }
            set { minigunFlashImage = value; }
        }

        public static Texture2D LaserChargeImage
        {
            get { return laserChargeImage; }
            set { laserChargeImage = value; }
        }

        /// <summary>
        /// Shoot uses this width to place the charged shot, so it is needed even when nothing is
        /// drawn.
        /// </summary>
        public static Texture2D LaserFullyChargedImage
        {
            get { return laserFullyChargedImage; }
            set { laserFullyChargedImage = value; }
        }

        /// <summary>
        /// The type of weapon being used
        /// </summary>
        private WeaponType typeOfWeapon;

        /// <summary>
        /// The player using this weapon
        /// </summary>
        private Narwhal player;

        /// <summary>
        /// Where or not the weapon is being fired
        /// </summary>
        private bool firing;

        /// <summary>
        /// The list of bullets the weapon has
        /// </summary>
        private List<Bullet> bulletList;

        /// <summary>
        /// Whether or not the laser shot is fully charged
        /// </summary>
        private bool laserFullyCharged;


        /// <summary>
        /// Switching away from BeamLaser is noticed by RemoveLasers on the next Update, which
        /// clears the beam bullet.
        /// </summary>
        public WeaponType TypeOfWeapon
        {
            get { return typeOfWeapon; }
            set { typeOfWeapon = value; }
        }

        public Narwhal Player
        {
            get { return player; }
            set { player = value; }
        }

        public bool Firing
        {
            get { return firing; }
            set { firing = value; }
        }

        public List<Bullet> BulletList
        {
            get { return bulletList; }
            set { bulletList = value; }
        }

        public bool LaserFullyCharged
        {
            get { return laserFullyCharged; }
            set { laserFullyCharged = value; }
        }

        public Weapon(Narwhal player)
        {
            Player = player;
            // Starting prevTypeOfWeapon equal to the current type keeps RemoveLasers from seeing a
            // switch on the first frame.
            prevTypeOfWeapon = this.typeOfWeapon = Weapon.WeaponType.Default; //Start with default weapon
            Firing = false;
            BulletList = new List<Bullet>();
            random = new System.Random();
            flashRotation = 0f;
            chargeLaserScale = 0f;
            laserFullyCharged = false;
        }

        /// <summary>
        /// Update each instance's components and properties
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Exactly one of UpdateBeamLaser and UpdateBullets does any work in a frame, chosen by
            // the weapon type, so each bullet is updated only once per frame.
            UpdateBeamLaser(gameTime);
            UpdateBullets(gameTime);
            // Must run before the next Shoot so that a shot fired with the charge laser resets
            // LaserFullyCharged through the scale check.
            UpdateCharge();
            RotateFlash();
            // Last so that the Removable flags set earlier in this frame, including the beam
            // laser's on release, are acted on in the same frame.
            RemoveBullets();
        }

        /// <summary>
        /// Draw each instance's components and properties
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The two flashes use layer depth 0.05 and bullets get a random depth between 0.1 and
            // 0.2; which one lies on top depends on the sort mode the caller chooses for the
            // sprite batch.
            DrawFlash(spriteBatch);
            DrawChargeFlash(spriteBatch);
            DrawBullets(spriteBatch);
        }

        /// <summary>
        /// Begin firing the weapon
        /// </summary>
        public void BeginFiring()
        {
            Firing = true;
        }

        /// <summary>
        /// Stop firing the weapon
        /// </summary>
        public void EndFiring()
        {
            Firing = false;
        }

        /// <summary>
        /// Create a new bullet object and put it in bulletList
        /// </summary>
        /// <param name="game"></param>
        public void Shoot(Game1 game)
        {
            // Nothing happens unless BeginFiring has been called and EndFiring not since; how
            // often bullets come out depends only on how often the caller invokes Shoot.
            if (Firing)
            {
                if (TypeOfWeapon != WeaponType.ChargeLaser)
                {
                    // The cue name is built from the enum name, for example "ShootShotgun" or
                    // "ShootNone"; the charge laser plays its cue only when a charged shot is
                    // released further down.
                    game.soundBank.PlayCue("Shoot" + TypeOfWeapon);
                }

                switch (TypeOfWeapon)
                {
                    // Spawn point is the player's position plus half the frame width times cos and
                    // half the height times sin of the rotation, scaled; with rotation 0 and a
                    // 100-wide frame at scale 1 that is 50 pixels to the right. The default gun
                    // uses no ammo.
                    case WeaponType.Default:
                        BulletList.Add
                        (new Bullet
                            (
                                WeaponType.Default,
                                Player.Position + (new Vector2((Player.AnimationRectangle.Width / 2) *
                                (float)Math.Cos(Player.Rotation),
                                 (Player.AnimationRectangle.Height / 2) *
                                (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                new Vector2(8f * (float)Math.Cos(Player.Rotation),
                                 8f * (float)Math.Sin(Player.Rotation)),
                                0.1f + 0.1f * (float)random.NextDouble(),
                                new Point(40, 20),
                                new Point(2, 1), 60)
                            );
                        break;
                    case WeaponType.Shotgun:
                        // Five pellets per call, each 8 along the facing direction, with a
                        // vertical offset of −π/3 + i·π/6 added to Y only: i = 0 gives about
                        // −1.05, i = 2 gives 0, and i = 4 gives about +1.05.
                        for (int i = 0; i < 5; i++)
                        {
                            BulletList.Add(
                                new Bullet
                                (
                                    WeaponType.Shotgun,
                                    Player.Position + (new Vector2((Player.AnimationRectangle.Width / 2) *
                                    (float)Math.Cos(Player.Rotation),
                                     (Player.AnimationRectangle.Height / 2) *
                                    (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                    new Vector2(8f * (float)Math.Cos(Player.Rotation),
                                     8 * (float)Math.Sin(Player.Rotation) + (float)(-(Math.PI / 3) + i * Math.PI / 6)),
                                    0.1f + 0.1f * (float)random.NextDouble(),
                                    new Point(20, 20),
                                    new Point(4, 1), 30)
                                    );
                        }
                        // One ammo for the whole volley, not one per pellet.
                        Player.AmmoCount -= 1;
                        break;
                    // Only one beam exists at a time, because a new one is added only when the
                    // list is empty; ammo for the beam is taken each frame in UpdateBeamLaser, not
                    // here.
                    case WeaponType.BeamLaser:
                        // If the current weapon is beamLaser, (i.e. the laser is continuous)
                        if (BulletList.Count == 0)
                        {
                            // The beam has zero speed and a 1280 by 8 frame; it is placed ahead of
                            // the player by the full frame width plus half the flash and half the
                            // beam image along the X axis.
                            BulletList.Add
                                (
                                new Bullet
                                    (
                                    WeaponType.BeamLaser,
                                    Player.Position + (new Vector2((Player.AnimationRectangle.Width +  (beamLaserFlashImage.Width / 2) + (Bullet.BulletImageBeamLaser.Width / 2)) *
                                    (float)Math.Cos(Player.Rotation),
                                     (Player.AnimationRectangle.Height / 2) *
                                    (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                    Vector2.Zero,
                                    0.1f + 0.1f * (float)random.NextDouble(),
                                    new Point(1280, 8),
                                    Point.Zero, 0)
                                    );
                        }
                        break;
                    case WeaponType.Railgun:
                        // The railgun shot is the fastest at 18 per frame, with an 80 by 8 frame
                        // and no animation.
                        BulletList.Add
                        (new Bullet
                            (
                                WeaponType.Railgun,
                                Player.Position + (new Vector2((Player.AnimationRectangle.Width / 2) *
                                (float)Math.Cos(Player.Rotation),
                                 (Player.AnimationRectangle.Height / 2) *
                                (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                new Vector2(18f * (float)Math.Cos(Player.Rotation),
                                 18f * (float)Math.Sin(Player.Rotation)),
                                0.1f + 0.1f * (float)random.NextDouble(),
                                new Point(80, 8),
                                Point.Zero,0)
                            );
                        Player.AmmoCount -= 1;
                        break;
                    case WeaponType.Minigun:
                        // random.Next(-3, 4) returns a whole number from −3 to 3 inclusive, added
                        // straight to the vertical speed to scatter the shots.
                        BulletList.Add
                            (new Bullet
                                (
                                    WeaponType.Minigun,
                                    Player.Position + (new Vector2((Player.AnimationRectangle.Width / 2) *
                                    (float)Math.Cos(Player.Rotation),
                                     (Player.AnimationRectangle.Height / 2) *
                                    (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                    new Vector2(12f * (float)Math.Cos(Player.Rotation),
                                     12f * (float)Math.Sin(Player.Rotation) + random.Next(-3,4)),
                                    0.1f + 0.1f * (float)random.NextDouble(),
                                    new Point(16, 6),
                                    Point.Zero, 0)
                                    );
                        Player.AmmoCount -= 1;
                        break;
                    case WeaponType.ChargeLaser:
                        // Calls made before the charge completes fire nothing; the fully charged
                        // state comes only from repeated ChargeLaser calls.
                        if (LaserFullyCharged)
                        {
                            BulletList.Add(new Bullet
                                (
                                    WeaponType.ChargeLaser,
                                    Player.Position + (new Vector2((-(laserFullyChargedImage.Width / 2) + (Bullet.BulletImageChargeLaser.Width / 8) + (Player.AnimationRectangle.Width / 2)) *
                                    (float)Math.Cos(Player.Rotation),
                                     (Player.AnimationRectangle.Height / 2) *
                                    (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                    new Vector2(16f * (float)Math.Cos(Player.Rotation),
                                     16f * (float)Math.Sin(Player.Rotation)),
                                    0.1f + 0.1f * (float)random.NextDouble(),
                                    new Point(450, 200),
                                    new Point(3, 1), 120)
                                    );
                            Player.AmmoCount -= 1;
                            // Resetting the scale to 0 lets UpdateCharge clear LaserFullyCharged
                            // in the next Update, so every shot needs a new charge.
                            chargeLaserScale = 0;
                            game.soundBank.PlayCue("Shoot" + TypeOfWeapon);
                        }
                        break;
                    default:
                        // In the enum, None is the only type this branch can receive: three shots
                        // with vertical offsets of −π/3, 0 and +π/3, and no ammo taken.
                        for (int i = 0; i < 3; i++)
                        {
                            BulletList.Add(
                                new Bullet
                                (
                                    WeaponType.None,
                                    Player.Position + (new Vector2((Player.AnimationRectangle.Width / 2) *
                                    (float)Math.Cos(Player.Rotation),
                                     (Player.AnimationRectangle.Height / 2) *
                                    (float)Math.Sin(Player.Rotation))) * Player.Scale,
                                    new Vector2(8f * (float)Math.Cos(Player.Rotation),
                                     8 * (float)Math.Sin(Player.Rotation) + (float)(-(Math.PI / 3) + i * Math.PI / 3)),
                                    0.1f + 0.1f * (float)random.NextDouble(),
                                    new Point(20, 20),
                                    new Point(4, 1), 30)
                                    );
                        }
                        break;
                }
            }

        }
        /// <summary>
        /// Update each bullet's position and overall status (Removable).
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateBullets(GameTime gameTime)
        {
            if (TypeOfWeapon != WeaponType.BeamLaser && BulletList.Count > 0)
            { for (int i = 0; i < BulletList.Count; i++)BulletList[i].Update(gameTime); }
        }

        /// <summary>
        /// Update the beamLaser bullet's position and overall status (Removable).
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateBeamLaser(GameTime gameTime)
        {
            // While firing, each bullet in the list is moved to a point in front of the player
            // every frame, using only the X axis and not the rotation; its Penetration is reset to
            // 1, and one ammo is taken per bullet per frame.
            if (TypeOfWeapon == WeaponType.BeamLaser && BulletList.Count > 0)
            {
                for (int i = 0; i < BulletList.Count; i++)
                {
                    BulletList[i].Update(gameTime);
                    if (Firing)
                    {
                        BulletList[i].Penetration = 1;
                        BulletList[i].Position =
                            Player.Position +
                            new Vector2((Player.FrameSize.X / 2) + (Bullet.BulletImageBeamLaser.Width / 2), 0) * 
                            Player.Scale;
                        Player.AmmoCount -= 1;
                    }
                    else
                    {
                        // Releasing the trigger flags the beam here, and RemoveBullets at the end
                        // of the same Update removes it.
                        BulletList[i].Removable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Update the charge status for the charge laser
        /// </summary>
        private void UpdateCharge()
        {
            if (!Firing)
            {
                // Letting go of the trigger drops any partial charge, so charging has to be held
                // without a break.
                chargeLaserScale = 0;
            }
            // This also clears the charged flag right after a charged shot, since Shoot sets the
            // scale back to 0.
            if (chargeLaserScale < 1f)
            {
                LaserFullyCharged = false;
            }
        }

        /// <summary>
        /// Create a charge animation for the charge laser
        /// </summary>
        public void ChargeLaser()
        {
            // The scale grows only until the charge is full; later calls do nothing until a shot
            // or a release resets it.
            if (!LaserFullyCharged)
            { chargeLaserScale += .03f;
            if (chargeLaserScale >= 1f)
            {
                LaserFullyCharged = true;
            }
            }
        }

        /// <summary>
        /// Draw the animation for charging the charge laser
        /// </summary>
        private void DrawChargeFlash(SpriteBatch spriteBatch)
        {
            // While charging, the charge image grows with chargeLaserScale; once full it is drawn
            // at full size instead.
            if (TypeOfWeapon == WeaponType.ChargeLaser && Firing)
            {
                if (!laserFullyCharged)
                {
                    spriteBatch.Draw(laserChargeImage,
                        player.Position + new Vector2((player.AnimationRectangle.Width / 2) *
                            (float)Math.Cos(player.Rotation),
                            (player.AnimationRectangle.Height / 2) *
                            (float)Math.Sin(player.Rotation)) * Player.Scale,
                            null,
                            Color.White,
                            flashRotation,
                            new Vector2(laserChargeImage.Width / 2, laserChargeImage.Height / 2),
                            chargeLaserScale,
                            SpriteEffects.None,
                            0.05f);
                }
                else
                {
                    spriteBatch.Draw(laserFullyChargedImage,
                        player.Position + new Vector2((player.AnimationRectangle.Width / 2) *
                            (float)Math.Cos(player.Rotation),
                            (player.AnimationRectangle.Height / 2) *
                            (float)Math.Sin(player.Rotation)) * Player.Scale,
                            null, Color.White, flashRotation,
                            new Vector2(laserFullyChargedImage.Width / 2, laserFullyChargedImage.Height / 2),
                            Vector2.One,
                            SpriteEffects.None,
                            0.05f);
                }
            }
        }

        /// <summary>
        /// Rotate the flash animation
        /// </summary>
        private void RotateFlash()
        {
            // The angle grows by 0.314 each Update; after ten steps it is about 3.14, just under
            // π, and the eleventh step passes π and wraps to 0.
            flashRotation += 0.314f;
            if (flashRotation >= Math.PI)
            {
                flashRotation = 0;
            }
        }
        /// <summary>
        /// Draw the flash animation in the current weapon's respective color.
        /// </summary>
        private void DrawFlash(SpriteBatch spriteBatch)
        {
            // The charge laser skips the switch, so while it fires it shows this default flash
            // under its charge image.
            Texture2D flashImage = DefaultFlashImage;

            if (TypeOfWeapon != WeaponType.ChargeLaser)
            {
                switch (TypeOfWeapon)
                {
                    case WeaponType.Default:
                        flashImage = DefaultFlashImage;
                        break;
                    case WeaponType.Shotgun:
                        flashImage = ShotgunFlashImage;
                        break;
                    case WeaponType.BeamLaser:
                        flashImage = BeamLaserFlashImage;
                        break;
                    case WeaponType.Railgun:
                        flashImage = RailgunFlashImage;
                        break;
                    case WeaponType.Minigun:
                        flashImage = MinigunFlashImage;
                        break;
                    case WeaponType.None:
                        flashImage = RailgunFlashImage;
                        break;
                    default:
                        // Reached only by a WeaponType value outside the declared members, for
                        // example an integer cast to the enum.
                        throw new InvalidOperationException("Cannot draw weapon flash.  Invalid weapon type.");
                }
            }
            // The flash is drawn at the same muzzle point that Shoot uses for most weapons, at
            // scale 1 and centred on its own middle.
            if (Firing)
                spriteBatch.Draw(flashImage,
                    player.Position + new Vector2((player.AnimationRectangle.Width / 2) *
                        (float)Math.Cos(player.Rotation),
                        (player.AnimationRectangle.Height / 2) *
                        (float)Math.Sin(player.Rotation)) * Player.Scale,
                        null, Color.White, flashRotation,
                        new Vector2(flashImage.Width / 2, flashImage.Height / 2),
                        1f, SpriteEffects.None, 0.05f);

        }

        /// <summary>
        /// Draw each bullet
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawBullets(SpriteBatch spriteBatch)
        {
            foreach (Bullet bullet in BulletList)
            {
                bullet.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Remove each removable bullet in bulletList
        /// </summary>
        private void RemoveBullets()
        {
            // Counting downward, so removing an item shifts none that are still to be checked.
            for (int i = BulletList.Count - 1; i >= 0; i--)
            {
                if (BulletList[i].Removable)
                {
                    BulletList.RemoveAt(i);
                }
            }

            // Runs after the Removable sweep so that the type check sees the type as it stands at
            // the end of this frame.
            RemoveLasers();
        }

        private void RemoveLasers()
        {
            // Switching away from the beam clears the beam bullets held in the list; comparing
            // against the type from the previous frame makes this run only on the frame of the
            // switch.
            if ((prevTypeOfWeapon == WeaponType.BeamLaser) && (TypeOfWeapon != WeaponType.BeamLaser))
                BulletList.RemoveAll(bullet => bullet.BulletType == WeaponType.BeamLaser);
            // Must come after the check; moving it earlier would make the two types always equal
            // and the beam bullet would never be cleared on a switch.
            prevTypeOfWeapon = TypeOfWeapon;
        }
    }
}
