using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Sprites;

namespace RocketNarwhal
{
    /// <summary>
    /// The enemies you're going to shoot at in the game.
    /// </summary>
    public class Enemy : Sprite
    {
        #region Data
        /// <summary>
        /// Enemy types.
        /// </summary>
        public enum EnemyType { Cod, Squid, Walrus, Orca, Unicorn, Other };

        /// <summary>
        /// Textures for enemies and bullets.
        /// </summary>
        public static Texture2D CodTexture { get; set; }
        public static Texture2D CodMeltTexture { get; set; }
        public static Texture2D CodCollisionMap { get; set; }
        public static Texture2D SquidTexture { get; set; }
        public static Texture2D SquidMeltTexture { get; set; }
        public static Texture2D SquidCollisionMap { get; set; }
        public static Texture2D WalrusTexture { get; set; }
        public static Texture2D WalrusMeltTexture { get; set; }
        public static Texture2D WalrusCollisionMap { get; set; }
        public static Texture2D OrcaTexture { get; set; }
        public static Texture2D OrcaMeltTexture { get; set; }
        public static Texture2D OrcaCollisionMap { get; set; }
        public static Texture2D UnicornTexture { get; set; }
        public static Texture2D UnicornMeltTexture { get; set; }
        public static Texture2D UnicornCollisionMap { get; set; }
        public static Texture2D AsteroidTexture { get; set; }
        public static Texture2D BulletTexture { get; set; }
        public static Texture2D BulletCollisionMap { get; set; }

        /// <summary>
        /// Type of Enemy.
        /// </summary>
        private EnemyType typeOfEnemy;
        public EnemyType TypeOfEnemy
        {
            get
            {
                return typeOfEnemy;
            }
            protected set
            {
                typeOfEnemy = value;
            }
        }

        /// <summary>
        /// Enemy health
        /// </summary>
        private int health;
        public int Health
        {
            get
            {
                return health;
            }

            set
            { 
                health = value;
            }
        }

        protected bool removable;

        private bool previousLifeStatus;
        public bool PreviousLifeStatus
        {
            get
            {
                return previousLifeStatus;
            }
            set
            {
                previousLifeStatus = value;
            }
        }

        private bool life;
        public bool Life
        {
            get
            {
                return life;
            }
            set
            {
                life = value;
            }
        }


        // Health modifiers.
        protected Random random;
        protected bool burning;
        protected int flameSpawnTimer, flameSpawnInterval;

        // List to manage flames.
        protected List<Flames> flameList;

        // Weapon type that hits this enemy. Dependent on collision-based
        // weapons, such as the flame thrower or the ice gun.
        private Weapon.WeaponType bulletHitType;
        public Weapon.WeaponType BulletHitType
        {
            get
            {
                return bulletHitType;
            }
            set
            {
                bulletHitType = value;
            }
        }

        // Melting texture.
        private Texture2D meltTexture;
        public Texture2D MeltTexture
        {
            get
            {
                return meltTexture;
            }

            set
            {
                meltTexture = value;
            }
        }

        // For usage in Move().
        protected Vector2 originalSquidSpeed;

        public bool Removable
        {
            get
            {
                return removable;
            }
            set
            {
                removable = value;
            }
        }

        public bool Burning
        {
            get
            {
                return burning;
            }
            set
            {
                burning = value;
            }
        }

        // All bullets fired by this enemy.
        private List<Bullet> bulletList;
        public List<Bullet> BulletList
        {
            get
            {
                return bulletList;
            }
            set
            {
                bulletList = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Constructor using default values of texture colors.
        /// </summary>
        /// <param name="enemyType">Type of enemy.</param>
        /// <param name="health">Amount of health.</param>
        /// <param name="location">Spatial coordinates on screen.</param>
        /// <param name="velocity">Vector to represent speed in each direction.</param>
        /// <param name="scaling">Affect on sprite size, too.</param>
        /// <param name="layer">Depth at the time of drawing.</param>
        /// <param name="frameDimensions">Identifies the size of an individual frame.</param>
        /// <param name="spriteSheetSize">The matrix size of the spritesheet via number of sprite frames in x x y.</param>
        /// <param name="fps">How fast the animation plays.</param>
        public Enemy(EnemyType enemyType, int health, Vector2 location, Vector2 velocity, Vector2 scaling, float layer, Point frameDimensions, Point spriteSheetSize, int fps)
            : base(null, location, velocity, 0.0f, Color.White, SpriteEffects.None, scaling, layer, frameDimensions, spriteSheetSize, fps)
        {
            // Determines type of enemy this will be.
            TypeOfEnemy = enemyType;
            Health = health;
            // Life starts false for zero or negative health, so such an enemy counts as dead from
            // creation.
            PreviousLifeStatus = Life = (health > 0) ? true : false;
            removable = false;
            BulletHitType = Weapon.WeaponType.None;
            random = new Random();
            burning = false;
            flameSpawnTimer = 0;
            // Milliseconds between new flames while burning.
            flameSpawnInterval = 60;
            flameList = new List<Flames>();
            BulletList = new List<Bullet>();
            // For usage in Move().
            originalSquidSpeed = Vector2.Zero;

            // Determine the type of enemy.
            switch (TypeOfEnemy)
            {
                // COD
                case EnemyType.Cod:
                    // image and the collision map must match per type; the static textures must be
                    // loaded before any enemy is built, or image stays null.
                    image = CodTexture;
                    MeltTexture = CodMeltTexture;
                    SetColorData(CodCollisionMap);
                    break;
                // Squid
                case EnemyType.Squid:
                    image = SquidTexture;
                    MeltTexture = SquidMeltTexture;
                    SetColorData(SquidCollisionMap);
                    // For usage in Move().
                    originalSquidSpeed = speed;
                    break;
                // Walrus
                case EnemyType.Walrus:
                    image = WalrusTexture;
                    MeltTexture = WalrusMeltTexture;
                    SetColorData(WalrusCollisionMap);
                    break;
                // Orca
                case EnemyType.Orca:
                    image = OrcaTexture;
                    MeltTexture = OrcaMeltTexture;
                    SetColorData(OrcaCollisionMap);
                    break;
                // Unicorn
                case EnemyType.Unicorn:
                    image = UnicornTexture;
                    MeltTexture = UnicornMeltTexture;
                    SetColorData(UnicornCollisionMap);
                    break;
                // Other is rejected here; it is only valid through the texture-taking constructor.
                default:
                    // Don't know what else to do here other than to throw an exception.
                    throw new ArgumentException("Could not construct this type of enemy.  Are you using the right constructor?");
            }
        }

        /// <summary>
        /// Constructor for enemies that aren't pre-defined.
        /// </summary>
        /// <param name="texture">Texture of the enemy.</param>
        /// <param name="meltTexture">Texture for enemy while melting.</param>
        /// <param name="collisionMap">What the object actually looks like.</param>
        /// <param name="health">Health.</param>
        /// <param name="location">Vector2 representing coordinates.</param>
        /// <param name="velocity">Vector2 representing the x y z speeds.</param>
        /// <param name="scaling">Vector2 representing how much to scale how big.</param>
        /// <param name="layer">"Depth" at which to draw.</param>
        /// <param name="frameDimensions">Width x Height of a frame.</param>
        /// <param name="spriteSheetSize">Number of frames in the x x y across the spritesheet.</param>
        /// <param name="fps">Frames per second.</param>
        public Enemy(Texture2D texture, Texture2D meltTexture, Texture2D collisionMap, int health, Vector2 location, Vector2 velocity, Vector2 scaling, float layer, Point frameDimensions, Point spriteSheetSize, int fps)
            : base(texture, location, velocity, 0.0f, Color.White, SpriteEffects.None, scaling, layer, frameDimensions, spriteSheetSize, fps)
        {
            // Determines type of enemy this will be.
            TypeOfEnemy = EnemyType.Other;
            Health = health;
            PreviousLifeStatus = Life = (health > 0) ? true : false;
            removable = false;
            BulletHitType = Weapon.WeaponType.None;
            random = new Random();
            burning = false;
            flameSpawnTimer = 0;
            flameSpawnInterval = 60;
            flameList = new List<Flames>();
            BulletList = new List<Bullet>();
            // For usage in Move().
            originalSquidSpeed = Vector2.Zero;
            MeltTexture = meltTexture;
            // Uses the collision map passed in, so it must fit the frame layout of texture.
            SetColorData(collisionMap);
        }

        /// <summary>
        /// Update my square, animate my sprite, move me.
        /// </summary>
        /// <param name="gameTime">Game timer.</param>
        public override void Update(GameTime gameTime)
        {
            // The collision rectangle is refreshed after animation changes the frame and before
            // anything tests it. Life and removable are taken from the position before this
            // update's move.
            Animate(gameTime);
            UpdateCollisionRectangle();
            // Previous life status is not updated here, so it stays as set at construction unless
            // set from outside.
            Life = CheckLife();
            removable = CheckRemovable();
            Move();
            // Bullets and flames are updated even after this enemy dies, so they finish on their
            // own.
            UpdateBullets(gameTime);
            UpdateFlames(gameTime);
        }

        /// <summary>
        /// Draw me, my flames and my bullets.
        /// </summary>
        /// <param name="spriteBatch">Batch of sprites to draw.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            DrawFlames(spriteBatch);
            DrawBullets(spriteBatch);
        }

        /// <summary>
        /// Custom movement methods depending on enemy type.
        /// </summary>
        private void Move()
        {
            switch (TypeOfEnemy)
            {
                // Slows the squid and speeds it up for sinusoidal floating movement.
                case EnemyType.Squid:
                    if (Life)
                    {
                        // The squid decelerates toward zero along X, then snaps back to its
                        // starting X speed, giving a pulsing float. A starting X speed of zero
                        // snaps back every update, so it never pulses.
                        if (originalSquidSpeed.X >= 0)
                        {
                            // With a starting X of -3, speed rises by 0.1 per update and resets
                            // after about 30 updates; a smaller step lengthens each pulse.
                            speed.X -= 0.1f;
                            // Only X is reset; Y keeps whatever the update loop has accumulated.
                            if (speed.X <= 0) speed = new Vector2(originalSquidSpeed.X, speed.Y);
                        }
                        else if (originalSquidSpeed.X < 0)
                        {
                            speed.X += 0.1f;
                            if (speed.X >= 0) speed = new Vector2(originalSquidSpeed.X, speed.Y);
                        }
                    }
                    break;
                case EnemyType.Other:
                    // Spins the sprite a fixed small step counter-clockwise every update, so spin
                    // rate depends on update rate rather than elapsed time.
                    rotation -= 0.01308997f;
                    break;
            }
            position += speed; // Moves me.
        }

        /// <summary>
        /// Shoot at whatever is going by.
        /// </summary>
        /// <param name="velocity">Trajectory of ze bullet.</param>
        public void Shoot(Vector2 velocity)
        {
            // Only one bullet may be in flight at a time; further calls do nothing until the
            // current bullet is removed.
            if (BulletList.Count == 0)
            {
                if (BulletTexture != null)
                {
                    // Spawns half a frame width to the left of position, with a random value
                    // between 0.1 and 0.2 as the fifth argument.
                    BulletList.Add(new Bullet(BulletTexture, position - new Vector2(animationRectangle.Width / 2, 0), velocity, 0.1f + (float)(0.1 * random.NextDouble()), new Point(40, 20), new Point(2, 1)));
                    // Only one bullet exists here, so this applies the collision map to that new
                    // bullet.
                    for (int i = 0; i < BulletList.Count; i++)
                    {
                        BulletList[i].SetColorData(BulletCollisionMap);
                    }
                }
                else
                {
                    // Thrown on the first call to Shoot while BulletTexture is still null, not at
                    // construction.
                    throw new NotImplementedException("Please set a value for Enemy.BulletTexture.");
                }
            }
        }

        /// <summary>
        /// Update bullet position/out of bounds.
        /// </summary>
        /// <param name="gameTime">For bullet movement.</param>
        private void UpdateBullets(GameTime gameTime)
        {
            // Stepping i back after RemoveAt keeps the next element from being skipped when the
            // list shifts left.
            for (int i = 0; i < BulletList.Count; i++)
            {
                BulletList[i].Update(gameTime);
                if (BulletList[i].Removable)
                {
                    BulletList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Draw flames if I'm on fire.
        /// </summary>
        /// <param name="spriteBatch">How I'm drawing stuff.</param>
        private void DrawFlames(SpriteBatch spriteBatch)
        {
            // Flames are only drawn while burning, but UpdateFlames runs regardless, so existing
            // flames keep aging while hidden.
            if (burning)
            {
                foreach (Flames flames in flameList)
                {
                    flames.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Draw bullets.
        /// </summary>
        /// <param name="spriteBatch">Batch of sprites to draw.</param>
        private void DrawBullets(SpriteBatch spriteBatch)
        {
            if (BulletList.Count > 0)
            {
                foreach (Bullet bullet in BulletList)
                {
                    bullet.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Falling and spinning movement once I'm dead.
        /// </summary>
        public void DeathDrop()
        {
            // Adds to downward speed each call, so repeated calls give an accelerating fall while
            // rotation advances by a fixed step.
            speed.Y += Game1.GRAVITY;
            rotation += 0.09817477f;
        }

        /// <summary>
        /// Death drop with added burning animation.
        /// </summary>
        /// <param name="gameTime">Game timer.</param>
        public void DeathBurn(GameTime gameTime)
        {
            DeathDrop();
            Burn(gameTime);
        }

        /// <summary>
        /// Death drop, but melt first.
        /// </summary>
        public void DeathMelt()
        {
            // Switching to the melt texture while turning animation off leaves one static frame
            // for the fall.
            image = MeltTexture;
            IsAnimated = false;
            DeathDrop();
        }

        /// <summary>
        /// Calculate when to draw fire.
        /// </summary>
        /// <param name="gameTime">Game timer.</param>
        public void Burn(GameTime gameTime)
        {
            burning = true;
            // Counts down by the milliseconds elapsed; the first call spawns a flame at once
            // because the timer starts at zero.
            flameSpawnTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (flameSpawnTimer < 0)
            {
                // Unicorns use the two-argument Flames constructor; every other type uses the
                // default.
                if (TypeOfEnemy != EnemyType.Unicorn)
                    flameList.Add(new Flames(position));
                else
                    flameList.Add(new Flames(position, 1));
                // Restarting at the interval, not adding to it, drops any overshoot, so spawns
                // come at most once per update.
                flameSpawnTimer = flameSpawnInterval;
            }
        }

        /// <summary>
        /// Update flames and remove the finished ones.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        private void UpdateFlames(GameTime gameTime)
        {
            if (flameList.Count > 0)
            {
                // The same index adjustment as in UpdateBullets keeps the flame after a removed
                // one from being skipped.
                for (int i = 0; i < flameList.Count; i++)
                {
                    flameList[i].Update(gameTime);
                    if (flameList[i].Removable)
                    {
                        flameList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// For determining if I'm alive or not.
        /// </summary>
        /// <returns>True - alive, False - dead.</returns>
        public bool CheckLife()
        {
            // Zero health counts as dead.
            return (Health > 0) ? true : false;
        }

        /// <summary>
        /// For determining if I'm removable or not.
        /// </summary>
        /// <returns>True - removable, False - still needed.</returns>
        public bool CheckRemovable()
        {
            // Removal needs the enemy well past the left edge or far below the bottom, scaled by
            // the larger frame side. For a 64-pixel frame that is 128 pixels past the left or 512
            // below, so a death drop falls out of sight first. Leaving by the top or right never
            // triggers removal.
            if ((position.X < Game1.ActiveWindow.Left - 2 * Math.Max(FrameSize.X, FrameSize.Y)) || (position.Y > Game1.ActiveWindow.Bottom + 8 * Math.Max(FrameSize.X, FrameSize.Y)))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
