using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The Sprite class will serve as the base class for all distinct game objects
/// </summary>
/// 
namespace Sprites
{
    /// <summary>
    /// Base for game objects: holds placement, draw settings, sprite-sheet animation state and
    /// per-pixel alpha data for collision; subclasses must supply Update.
    /// </summary>
    public abstract class Sprite
    {
        // Spatial Instance Variables
        protected Texture2D image;
        protected Vector2 position;
        protected Vector2 speed;
        protected float rotation;
        protected Vector2 center; // Center of rotation
        protected Color tint;
        protected SpriteEffects effects;
        protected Vector2 scale;
        protected float depth;

        // Animation Instance Variables
        protected Rectangle animationRectangle;
        protected Point currentFrame;
        private Point frameSize;
        /// <summary>
        /// X is columns and Y is rows; frames advance along a row, then to the next row.
        /// </summary>
        private Point sheetSize; // The # of rows/columns in the sheet
        protected int frameRate;
        protected int frameTimer;

        // Collision Instance Variables
        protected Rectangle collisionRectangle;
        protected byte[] alphaData;

        // Behavior Instance Variables
        private bool isAnimated;


        #region Properties

        // Spatial Properties
        public Texture2D Image { get { return image; } set { image = value; } }
        public Vector2 Position { get { return position; } set { position = value; } }
        public Vector2 Speed { get { return speed; } set { speed = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public Vector2 Center { get { return center; } set { center = value; } }
        public Color Tint { get { return tint; } set { tint = value; } }
        public SpriteEffects Effects { get { return effects; } set { effects = value; } }
        public Vector2 Scale { get { return scale; } set { scale = value; } }
        public float Depth { get { return depth; } set { depth = value; } }

        // Animation Properties
        public bool IsAnimated { get { return isAnimated; } set { isAnimated = value; } }
        public Rectangle AnimationRectangle { get { return animationRectangle; } set { animationRectangle = value; } }
        public Point CurrentFrame { get { return currentFrame; } set { currentFrame = value; } }
        public Point FrameSize { get { return frameSize; } set { frameSize = value; } }
        public Point SheetSize { get { return sheetSize; } set { sheetSize = value; } }
        public int FrameRate { get { return frameRate; } set { frameRate = value; } }
        public int FrameTimer { get { return frameTimer; } set { frameTimer = value; } }

        // Collision Properties
        public Rectangle CollisionRectangle { get { return collisionRectangle; } set { collisionRectangle = value; } }
        public byte[] AlphaData { get { return alphaData; } }

        #endregion
        #region Constructors

        public Sprite( // Primary/Full Constructor
            Texture2D texture, 
            Vector2 location, 
            Vector2 velocity, 
            float radians,
            Color tinting, 
            SpriteEffects effect,
            Vector2 scaling, 
            float layer, 
            Point frameDimensions, 
            Point spriteSheetSize, 
            int fps)
        {
            // Set dependent instance variables
            image = texture;
            position = location;
            speed = velocity;
            rotation = radians;
            tint = tinting;
            effects = effect;
            scale = scaling;
            depth = layer;            
            frameSize = frameDimensions;
            sheetSize = spriteSheetSize;
            frameRate = fps;

            // Derive instance variables not initialized by parameters
            center = new Vector2(frameSize.X / 2, frameSize.Y / 2);
            currentFrame = Point.Zero;
            animationRectangle = new Rectangle(
                frameSize.X * currentFrame.X,
                frameSize.Y * currentFrame.Y,
                frameSize.X,
                frameSize.Y);
            // The timer starts at a full period, so the first frame shows for frameRate
            // milliseconds.
            frameTimer = frameRate;
            // Animation needs a positive frame period and at least one column; otherwise frame 0
            // stays fixed.
            isAnimated = (frameRate > 0 && spriteSheetSize.X > 0);
            // Centered on position and scaled, as UpdateCollisionRectangle builds it.
            collisionRectangle = new Rectangle(
                (int)(position.X - frameSize.X * scale.X / 2),
                (int)(position.Y - frameSize.Y * scale.Y / 2),
                (int)(frameSize.X * scale.X),
                (int)(frameSize.Y * scale.Y));
            alphaData = null;
        }

        public Sprite( // 2nd Constructor (IsAnimated)
            Texture2D texture, 
            Vector2 location, 
            Point frameDimensions, 
            Point spriteSheetSize, 
            int fps)
        {
            // Set basic dependent instance variables
            image = texture;
            position = location;
            frameSize = frameDimensions;
            sheetSize = spriteSheetSize;
            frameRate = fps;

            // Derive instance variables not initialized by parameters
            center = new Vector2(frameSize.X / 2, frameSize.Y / 2);
            currentFrame = Point.Zero;

            // Set default values to basic instance variables
            speed = Vector2.Zero; // Default Directional Vector
            rotation = 0; // Facing towards the East
            tint = Color.White; // Normal color of Texture2D
            effects = SpriteEffects.None; // No visual Modifications
            scale = new Vector2(1, 1); // Bilaterally normal/unscaled
            depth = 1; // Center planar layer            

            // Derive remaining instance variables
            animationRectangle = new Rectangle(
                frameSize.X * currentFrame.X,
                frameSize.Y * currentFrame.Y,
                frameSize.X,
                frameSize.Y);
            frameTimer = frameRate;
            isAnimated = (frameRate > 0 && spriteSheetSize.X > 0);
            collisionRectangle = new Rectangle(
                (int)(position.X - frameSize.X / 2),
                (int)(position.Y - frameSize.Y / 2),
                (int)(frameSize.X * scale.X),
                (int)(frameSize.Y * scale.Y));
            alphaData = null;
        }

        public Sprite( // 3rd Constructor (NotAnimated)
            Texture2D texture, 
            Vector2 location, 
            Point frameDimensions)
        {
            // Set basic dependent instance variables
            image = texture;
            position = location;
            frameSize = frameDimensions;
            // A 1x1 sheet means the sheet is a single frame.
            sheetSize = new Point(1, 1);
            frameRate = 0;

            // Derive instance variables not initialized by parameters
            center = new Vector2(frameSize.X / 2, frameSize.Y / 2);
            currentFrame = Point.Zero; // Default frame 0

            // Set default values to basic instance variables
            speed = Vector2.Zero; // Default Directional Vector
            rotation = 0; // Facing towards the East
            tint = Color.White; // Normal color of Texture2D
            effects = SpriteEffects.None; // No visual Modifications
            scale = new Vector2(1, 1); // Bilaterally normal/unscaled
            depth = 1; // Center planar layer            

            // Derive remaining instance variables
            animationRectangle = new Rectangle(
                frameSize.X * currentFrame.X,
                frameSize.Y * currentFrame.Y,
                frameSize.X,
                frameSize.Y);
            frameTimer = frameRate;
            isAnimated = false;
            collisionRectangle = new Rectangle(
                (int)(position.X - frameSize.X / 2),
                (int)(position.Y - frameSize.Y / 2),
                (int)(frameSize.X * scale.X),
                (int)(frameSize.Y * scale.Y));
            alphaData = null;
        }

        public Sprite() // Default Constructor
        {
            // Set Default Values to All Instance Variables
            image = null;
            position = Vector2.Zero;
            speed = Vector2.Zero;
            rotation = 0;
            tint = Color.White;
            effects = SpriteEffects.None;
            scale = new Vector2(1, 1);
            depth = 1;
            frameSize = Point.Zero;
            sheetSize = Point.Zero;
            frameRate = 0;
            center = Vector2.Zero;
            currentFrame = Point.Zero;
            animationRectangle = new Rectangle(0, 0, 0, 0);
            frameTimer = frameRate;
            isAnimated = false;
            collisionRectangle = new Rectangle(0, 0, 0, 0);
            alphaData = null;
        }
        #endregion
        #region Update Methods
        // Every class inheriting from Sprite is required to implement an overridden
        // Update method
        public abstract void Update(GameTime gameTime);

        #endregion

        #region Draw Method

        /// <summary>
        /// Draws sprites, basic and animated.  Only draws on condition of a loaded texture.
        /// </summary>
        /// <param name="spriteBatch">object used to draw sprite.</param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // A sprite without a texture is skipped silently rather than throwing.
            if (image != null)
                spriteBatch.Draw(
                    image,
                    position,
                    animationRectangle,
                    tint,
                    rotation,
                    center,
                    scale,
                    effects,
                    depth);
        }

        #endregion

        #region Animation

        /// <summary>
        /// A protected method intended to animate a sprite.;
        /// </summary>
        /// <param name="gameTime"></param>
        protected void Animate(GameTime gameTime)
        {
            if (isAnimated)
            {
                // Despite its name, frameRate is the frame duration in milliseconds, counted down
                // by elapsed time.
                frameTimer -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                // The frame changes only once the timer goes below zero, so each frame lasts a
                // little over frameRate; a long pause still advances just one frame.
                if (frameTimer < 0)
                {
                    currentFrame.X++;
                    if (currentFrame.X >= sheetSize.X)
                    {
                        currentFrame.X = 0;
                        currentFrame.Y++;
                        if (currentFrame.Y >= sheetSize.Y)
                        {
                            currentFrame.Y = 0;
                        }
                    }
                    frameTimer = frameRate;
                }
            }
            // The source rectangle is rebuilt even when not animated, so setting CurrentFrame by
            // hand takes effect on the next Animate call.
            animationRectangle = new Rectangle(
                frameSize.X * currentFrame.X,
                frameSize.Y * currentFrame.Y,
                frameSize.X,
                frameSize.Y);
        }
        #endregion
        #region Collision

        protected void UpdateCollisionRectangle()
        {
            // The rectangle is centered on position and scaled, e.g. a 100x50 frame at scale 2 and
            // position (300, 200) gives (200, 150, 200, 100).
            collisionRectangle = new Rectangle(
                (int)(position.X - frameSize.X * scale.X / 2),
                (int)(position.Y - frameSize.Y * scale.Y / 2),
                (int)(frameSize.X * scale.X),
                (int)(frameSize.Y * scale.Y));
        }

        /// <summary>
        /// Sets the color data of a loaded Texture2D.
        /// </summary>
        /// <param name="texture">The Texture2D to set color data.</param>
        public void SetColorData(Texture2D texture)
        {
            if (texture != null)
            {
                // One alpha byte per texture pixel, in row order, so the array length is width
                // times height.
                Color[] textureAlpha = new Color[texture.Width * texture.Height];
                alphaData = new byte[textureAlpha.Length];

                texture.GetData<Color>(textureAlpha);
                for (int i = 0; i < alphaData.Length; i++)
                {
                    alphaData[i] = textureAlpha[i].A;
                }
            }
            else
                throw new ArgumentNullException("texture", "Could not set color data for the given texture.");
        }

        /// <summary>
        /// Determines perfect collision between two sprites.  Method will evaluate alpha values on intersections.
        /// </summary>
        /// <param name="collidingSprite">The sprite to test collision with.</param>
        /// <returns>True if intersecting pixels are non-transparent.</returns>
        public bool PerfectCollision(Sprite collidingSprite)
        {
            // Both sprites need alpha data from SetColorData before calling; otherwise this throws
            // instead of returning false.
            if (AlphaData != null && collidingSprite.AlphaData != null)
            {
                Rectangle sprite2 = collidingSprite.CollisionRectangle; // Sprite 2
                byte[] sprite2Data = collidingSprite.AlphaData;

                // Find the collision maximum shared between the two sprites.
                int yMin = Math.Max(collisionRectangle.Top, sprite2.Top);
                int xMin = Math.Max(collisionRectangle.Left, sprite2.Left);
                int yMax = Math.Min(collisionRectangle.Bottom, sprite2.Bottom);
                int xMax = Math.Min(collisionRectangle.Right, sprite2.Right);

                // Iterate over the parallelogram formed by the above contraints to find alpha collision
                for (int x = xMin; x < xMax; x++)
                {
                    for (int y = yMin; y < yMax; y++)
                    {
                        try
                        {
                            // Each pixel is scaled back to the unscaled frame, and the frame width
                            // is taken as the collision map's row length, so this works only when
                            // the map is one frame wide.
                            byte sprite1Alpha = alphaData[(int)((x - collisionRectangle.Left) / scale.X) +
                                        ((int)((y - collisionRectangle.Top) / scale.Y) * frameSize.X)];
                            byte sprite2Alpha = sprite2Data[(int)((x - sprite2.Left) / collidingSprite.scale.X) +
                                        ((int)((y - sprite2.Top) / collidingSprite.scale.Y) * collidingSprite.frameSize.X)];

                            // Collision should be detected ONLY in non-transparent pixel regions
                            if (sprite1Alpha != 0 && sprite2Alpha != 0)
                            {
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            // Any indexing failure becomes an InvalidOperationException, hiding
                            // the original exception.
                            throw new InvalidOperationException("Could not index one or more pixels.  (Is your collision rectangle size the same as the texture size?)");
                        }
                    }
                }
                return false;
            }
            else
                throw new ArgumentNullException("ColorData for one or both of the colliding sprites has not been set.");            
        }

        #endregion

        /// <summary>
        /// Returns the type of the current object as a string.
        /// </summary>
        /// <returns>This object's type.</returns>
        public string ToString()
        {
            return this.GetType().ToString();
        }
    }
}
