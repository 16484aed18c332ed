/*
 * Loads the game's images and font into static fields of the sprite classes and the background
 * manager, and resets the game-wide static state those classes share. As an XNA
 * DrawableGameComponent it is driven by the framework. Initialize clears the static lists and
 * flags first, then base.Initialize calls LoadContent, which fills the texture fields. Everything
 * lands in statics, so other classes read these assets and collections directly rather than
 * through this component. Code that uses those fields therefore depends on this component having
 * been initialized.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Sprites;
using System.Collections.Generic;

namespace RocketNarwhal
{
    public class GameLoadingManager : DrawableGameComponent
    {
        /// <summary>
        /// This content manager is owned by this component and rooted at the Content folder, so
        /// every asset name below is relative to that folder. Within this manager, loading the same
        /// name twice returns the cached instance.
        /// </summary>
        ContentManager content;

        public GameLoadingManager(Game game) : base(game)
        {
            // The manager takes the game's service container, which it uses to reach the graphics
            // device when creating textures. Nothing is loaded here; loading waits until the
            // framework calls LoadContent.
            content = new ContentManager(base.Game.Services, "Content");
        }

        protected override void LoadContent()
        {
            // Textures are loaded before base.LoadContent runs. If an asset is missing or
            // misnamed, ContentManager.Load throws, and every asset after it in InitializeTextures
            // is left unassigned.
            InitializeTextures();
            base.LoadContent();
        }

        public override void Initialize()
        {
            // The reset runs before base.Initialize so that the static lists and flags are fresh
            // before LoadContent is triggered.
            ResetStaticMembers();
            base.Initialize();
        }


        private void InitializeTextures()
        {
            //Narwhal Textures
            Narwhal.NarwhalTexture = content.Load<Texture2D>(@"Images\Narwhal\NarwhalSheet");
            // Each animated object gets two textures: a multi-frame sheet for drawing, and a
            // separate single image stored as its collision map.
            Narwhal.NarwhalCollisionMap = content.Load<Texture2D>(@"Images\Narwhal\Narwhal");
            Narwhal.RocketNarwhalTexture = content.Load<Texture2D>(@"Images\Narwhal\RocketNarwhal");
            Narwhal.PlayerIndexIndicator = content.Load<Texture2D>(@"Images\Other\IndexCircle");
            Narwhal.QuadrantIndicator = content.Load<Texture2D>(@"Images\Other\Quadrant");
            Narwhal.Font = content.Load<SpriteFont>(@"Fonts\OCRA32");


            //Weapon Textures
            Weapon.DefaultFlashImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\DefaultFlash");
            Weapon.ShotgunFlashImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\ShotgunFlash");
            Weapon.BeamLaserFlashImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\BeamLaserFlash");
            Weapon.RailgunFlashImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\RailgunFlash");
            Weapon.MinigunFlashImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\MinigunFlash");
            Weapon.LaserChargeImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\LaserChargeFlash");
            Weapon.LaserFullyChargedImage = content.Load<Texture2D>(@"Images\Narwhal\Weapon\LaserChargedFlash");

            //Bullet Textures
            Bullet.BulletImageDefault = content.Load<Texture2D>(@"Images\Narwhal\Weapon\DefaultSheet");
            Bullet.DefaultCollisionMap = content.Load<Texture2D>(@"Images\Narwhal\Weapon\Default");
            Bullet.BulletImageShotgun = content.Load<Texture2D>(@"Images\Narwhal\Weapon\ShotgunSheet");
            Bullet.ShotgunCollisionMap = content.Load<Texture2D>(@"Images\Narwhal\Weapon\Shotgun");
            Bullet.BulletImageBeamLaser = content.Load<Texture2D>(@"Images\Narwhal\Weapon\BeamLaser");
            Bullet.BulletImageRailgun = content.Load<Texture2D>(@"Images\Narwhal\Weapon\Railgun");
            Bullet.BulletImageMinigun = content.Load<Texture2D>(@"Images\Narwhal\Weapon\Minigun");
            Bullet.BulletImageChargeLaser = content.Load<Texture2D>(@"Images\Narwhal\Weapon\ChargeLaserSheet");
            Bullet.ChargeLaserCollisionMap = content.Load<Texture2D>(@"Images\Narwhal\Weapon\ChargeLaser");

            //Enemy Textures
            Enemy.BulletTexture = content.Load<Texture2D>(@"Images\Enemy\EnemyBulletSheet");
            Enemy.BulletCollisionMap = content.Load<Texture2D>(@"Images\Enemy\EnemyBullet");

            Enemy.CodTexture = content.Load<Texture2D>(@"Images\Enemy\CodSheet");
            Enemy.CodMeltTexture = content.Load<Texture2D>(@"Images\Enemy\CodMelt");
            Enemy.CodCollisionMap = content.Load<Texture2D>(@"Images\Enemy\Cod");

            Enemy.SquidTexture = content.Load<Texture2D>(@"Images\Enemy\SquidSheet");
            Enemy.SquidMeltTexture = content.Load<Texture2D>(@"Images\Enemy\SquidMelt");
            Enemy.SquidCollisionMap = content.Load<Texture2D>(@"Images\Enemy\squid");

            Enemy.WalrusTexture = content.Load<Texture2D>(@"Images\Enemy\WalrusSheet");
            Enemy.WalrusMeltTexture = content.Load<Texture2D>(@"Images\Enemy\WalrusMelt");
            Enemy.WalrusCollisionMap = content.Load<Texture2D>(@"Images\Enemy\Walrus");

            Enemy.OrcaTexture = content.Load<Texture2D>(@"Images\Enemy\OrcaSheet");
            Enemy.OrcaMeltTexture = content.Load<Texture2D>(@"Images\Enemy\OrcaMelt");
            Enemy.OrcaCollisionMap = content.Load<Texture2D>(@"Images\Enemy\Orca");

            Enemy.UnicornTexture = content.Load<Texture2D>(@"Images\Enemy\Unicorn");
            Enemy.UnicornMeltTexture = content.Load<Texture2D>(@"Images\Enemy\UnicornMelt");
            // The unicorn uses the same Texture2D object for both drawing and collision, instead
            // of loading a second image.
            Enemy.UnicornCollisionMap = Enemy.UnicornTexture;

            // The asteroid gets only a texture here; this method assigns it no melt texture and no
            // collision map.
            Enemy.AsteroidTexture = content.Load<Texture2D>(@"Images\Enemy\Asteroid");

            //Other Textures
            Flames.FlameTexture = content.Load<Texture2D>(@"Images\Other\Flame");
            Flames.RainbowTexture = content.Load<Texture2D>(@"Images\Other\Rainbow");

            Powerup.PowerupTexture = content.Load<Texture2D>(@"Images\Other\Powerup");
            Narwhal.AButtonImage = content.Load<Texture2D>(@"Images\Other\AButton");

            //Background
            BackgroundManager.OceanBackgrounds = new Texture2D[4];
            // Each load builds a new array with one slot per section asset, filled in index order.
            // There are 4 ocean backgrounds, 2 space backgrounds and 3 foregrounds, replacing any
            // earlier arrays.
            BackgroundManager.OceanBackgrounds[0] = content.Load<Texture2D>(@"Images\Background\BackgroundSection0");
            BackgroundManager.OceanBackgrounds[1] = content.Load<Texture2D>(@"Images\Background\BackgroundSection1");
            BackgroundManager.OceanBackgrounds[2] = content.Load<Texture2D>(@"Images\Background\BackgroundSection2");
            BackgroundManager.OceanBackgrounds[3] = content.Load<Texture2D>(@"Images\Background\BackgroundSection3");

            BackgroundManager.SpaceBackgrounds = new Texture2D[2];
            BackgroundManager.SpaceBackgrounds[0] = content.Load<Texture2D>(@"Images\Background\SpaceSection0");
            BackgroundManager.SpaceBackgrounds[1] = content.Load<Texture2D>(@"Images\Background\SpaceSection1");

            BackgroundManager.OceanForegrounds = new Texture2D[3];
            BackgroundManager.OceanForegrounds[0] = content.Load<Texture2D>(@"Images\Background\Black");
            BackgroundManager.OceanForegrounds[1] = content.Load<Texture2D>(@"Images\Background\Shadows");
            BackgroundManager.OceanForegrounds[2] = content.Load<Texture2D>(@"Images\Background\Scenery");

            BackgroundManager.Stars = content.Load<Texture2D>(@"Images\Background\Stars");
        }

        public void ResetStaticMembers()
        {
            // New empty lists replace the old ones rather than clearing them. Any reference to an
            // old list taken before the reset keeps its items and is no longer the list held by
            // InteractionManager.
            InteractionManager.PlayerList = new List<Narwhal>();
            InteractionManager.EnemyList = new List<Enemy>();
            InteractionManager.PowerupList = new List<Powerup>();
            // Restores the timer's starting value of 500.
            InteractionManager.GameOverTimer = 500;

            // Background state goes back to the first stage, outside space, not approaching it,
            // and not done.
            BackgroundManager.InSpace = false;
            BackgroundManager.ApproachingSpace = false;
            BackgroundManager.CurrentStage = 0;
            BackgroundManager.Done = false;

            // Cleared so that a new game does not begin flagged as a recent victory.
            Game1.RecentVictory = false;
        }




        
    }
}
