/*
 * Drives one player's sprite. Update(gameTime, bounds) runs a fixed sequence each frame: poll
 * input, animate, clamp to the play area, mark removal, time the respawn grace and speed powerup,
 * handle rocket flames, then the weapon. Draw layers the weapon, indicators, messages, death text,
 * HUD and flames, and draws the body itself only while it is visible. Death is split: DeathDrop
 * makes the sprite fall while Life is false, and Respawn returns it to DeathLocation and starts
 * the grace period. Grace and flame timers subtract elapsed milliseconds, while message and speed
 * powerup timers count calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sprites;

namespace RocketNarwhal
{
    public class Narwhal : Sprite
    {
        //input
        private InputManager input;

        //status
        private int messageDuration;
        /// <summary>
        /// Counts down by one per Draw call while a message shows, starting from messageDuration
        /// (90).
        /// </summary>
        private int messageTimer;
        /// <summary>
        /// Counted in Update calls, and only while speed exceeds OriginalSpeed on both axes; reset
        /// to 1200 when it expires.
        /// </summary>
        private int speedPowerupTimer;
        private int invulnerabilityDuration;
        /// <summary>
        /// Milliseconds left in the post-respawn grace period; refilled from
        /// invulnerabilityDuration when the period ends.
        /// </summary>
        private int invulnerabilityTimer;
        private int respawnFlashDuration;
        /// <summary>
        /// Milliseconds until the next visibility toggle during grace, so the body flickers every
        /// 50 ms.
        /// </summary>
        private int respawnFlashTimer;
        /// <summary>
        /// Gates only base.Draw; indicators, HUD and messages still draw while this is false.
        /// </summary>
        private bool drawable;
        /// <summary>
        /// Set by Respawn and cleared by GracePeriod once invulnerabilityTimer drops below zero.
        /// </summary>
        private bool respawning;

        //rocket
        private int flameSpawnTimer;
        /// <summary>
        /// Milliseconds between flames added by Burn.
        /// </summary>
        private int flameSpawnInterval;
        /// <summary>
        /// Updated every frame whatever the mode, but drawn only in Rocket mode.
        /// </summary>
        private List<Flames> flameList;

        //modes
        public enum NarwhalMode
        {
            Normal,
            Rocket
        };
        /// <summary>
        /// Mode as it stood at the end of the last RocketUpdate.
        /// </summary>
        private NarwhalMode prevMode;

        #region Properties

        //graphics
        public static Texture2D NarwhalTexture { get; set; }
        /// <summary>
        /// Passed to SetColorData by the quadrant-based constructor.
        /// </summary>
        public static Texture2D NarwhalCollisionMap { get; set; }
        public static Texture2D RocketNarwhalTexture { get; set; }
        public static Texture2D PlayerIndexIndicator { get; set; }
        public static Texture2D QuadrantIndicator { get; set; }
        public static SpriteFont Font { get; set; }
        public static Texture2D AButtonImage { get; set; }

        //identity
        public PlayerIndex ControllerIndex { get; set; }
        public Color IndexColor { get; set; }
        /// <summary>
        /// Rotation given to QuadrantIndicator when drawn, set per controller in the quadrant-based
        /// constructor.
        /// </summary>
        public float QuadrantRotation { get; set; }
        public NarwhalMode Mode { get; set; }

        //movement
        public Vector2 OriginalSpeed { get; set; }

        //text
        public string CurrentMessage { get; set; }
        public string InstructionMessage { get; set; }
        public bool ShowMessage { get; set; }
        public bool ShowInstructions { get; set; }

        //status
        public bool Life { get; set; } //whether the player is alive
        public bool PreviousLifeStatus { get; set; } //whether the player was once active, but now died
        /// <summary>
        /// Starts at 3; the player becomes Removable only once this goes below zero, while the HUD
        /// already shows "None!" at zero.
        /// </summary>
        public int Lives { get; set; }
        /// <summary>
        /// Where Respawn puts the sprite back and where the death messages are anchored; assigned
        /// from outside.
        /// </summary>
        public Vector2 DeathLocation { get; set; }
        public bool Invulnerable { get; set; }

        //attacks
        public Weapon ActiveWeapon { get; set; }
        /// <summary>
        /// When this is zero or less outside Rocket mode, UpdateWeapon falls back to the Default
        /// weapon.
        /// </summary>
        public int AmmoCount { get; set; }

        //game management
        public bool Removable { get; set; }

        #endregion

        /// <summary>
        /// Places the player in a fixed screen quadrant chosen by controller index, along with its
        /// layer depth, starting frame, indicator color, tint and indicator rotation.
        /// </summary>
        public Narwhal(PlayerIndex controllingIndex, Game1 game)
            : base(NarwhalTexture, Vector2.Zero, new Vector2(4.0f, 4.0f), 0.0f, Color.White,
                SpriteEffects.None, Vector2.One, 0.0f, new Point(200, 44), new Point(3, 2), 180)
        {
            this.ControllerIndex = controllingIndex;
            switch (ControllerIndex)
            {
                case (PlayerIndex.One):
                    {
                        this.position = new Vector2(640, 180);
                        this.depth = 0.99f;
                        this.IndexColor = Color.Blue;
                        this.QuadrantRotation = 0.0f;
                        break;
                    }
                case (PlayerIndex.Two):
                    {
                        this.position = new Vector2(640, 420);
                        this.depth = 0.96f;
                        this.currentFrame.X = 1;
                        this.IndexColor = Color.Red;
                        this.Tint = new Color(224, 160, 160);
                        this.QuadrantRotation = MathHelper.PiOver2;
                        break;
                    }
                case (PlayerIndex.Three):
                    {
                        this.position = new Vector2(320, 180);
                        this.depth = 0.93f;
                        this.currentFrame = new Point(2, 1);
                        this.IndexColor = Color.Yellow;
                        this.Tint = new Color(160, 224, 224);
                        this.QuadrantRotation = 3 * MathHelper.PiOver2;
                        break;
                    }
                case (PlayerIndex.Four):
                    {
                        this.position = new Vector2(320, 420);
                        this.depth = 0.90f;
                        this.currentFrame.X = 3;
                        this.IndexColor = Color.Green;
                        this.Tint = new Color(160, 224, 160);
                        this.QuadrantRotation = MathHelper.Pi;
                        break;
                    }
                // Reached only by a PlayerIndex value outside One to Four, such as a cast integer.
                default: throw new InvalidOperationException("Invalid PlayerIndex.");
            }

            this.Mode = this.prevMode = NarwhalMode.Normal;
            // Captures the starting speed so SpeedPowerupCountdown and Respawn can restore it.
            this.OriginalSpeed = this.Speed;
            this.CurrentMessage = "FOR GREAT JUSTICE!";
            this.ShowMessage = false;
            this.Life = this.PreviousLifeStatus = true;
            this.Lives = 3;
            this.speedPowerupTimer = 1200;
            this.DeathLocation = Vector2.Zero;
            this.Invulnerable = this.respawning = false;
            // Chained assignments start each timer at its full duration.
            this.messageDuration = this.messageTimer = 90;
            this.invulnerabilityDuration = this.invulnerabilityTimer = 1500;
            this.respawnFlashDuration = this.respawnFlashTimer = 50;
            this.drawable = true;
            this.AmmoCount = 0;
            this.Removable = false;

            SetColorData(NarwhalCollisionMap);

            //rocket
            this.flameSpawnTimer = 0;
            this.flameSpawnInterval = 60;
            this.flameList = new List<Flames>();

            this.ActiveWeapon = new Weapon(this);
            input = new InputManager(this, game); // match input with player's controller index
        }

        /// <summary>
        /// Uses an explicit location and layer instead of a quadrant; IndexColor is white, and Tint
        /// and QuadrantRotation keep their defaults.
        /// </summary>
        public Narwhal(PlayerIndex controllingIndex, Vector2 location, float layer, Game1 game)
            : base(NarwhalTexture, location, new Vector2(4.0f, 4.0f), 0.0f, Color.White,
                SpriteEffects.None, Vector2.One, layer, new Point(400, 88), new Point(3, 2), 180)
        {
            this.ControllerIndex = controllingIndex;
            this.IndexColor = Color.White;

            this.Mode = this.prevMode = NarwhalMode.Normal;
            this.OriginalSpeed = this.Speed;
            this.CurrentMessage = "FOR GREAT JUSTICE!";
            this.ShowMessage = false;
            this.Life = this.PreviousLifeStatus = true;
            this.Lives = 3;
            this.speedPowerupTimer = 1200;
            this.DeathLocation = Vector2.Zero;
            this.Invulnerable = this.respawning = false;
            this.messageDuration = this.messageTimer = 90;
            this.invulnerabilityDuration = this.invulnerabilityTimer = 1500;
            this.respawnFlashDuration = this.respawnFlashTimer = 50;
            this.drawable = true;
            this.Removable = false;

            //rocket
            this.flameSpawnTimer = 0;
            this.flameSpawnInterval = 60;
            this.flameList = new List<Flames>();

            this.ActiveWeapon = new Weapon(this);
            input = new InputManager(this, game); // match input with player's controller index
        }

        /// <summary>
        /// Order matters: input moves the sprite before Boundaries clamps it. RocketUpdate runs
        /// before UpdateWeapon, so the None weapon set by RocketSettings stands, since UpdateWeapon
        /// skips its reset in Rocket mode.
        /// </summary>
        public void Update(GameTime gameTime, Rectangle bounds)
        {
            input.Update();
            Animate(gameTime);
            UpdateCollisionRectangle();
            Boundaries(bounds);
            this.Removable = CheckRemovable();
            GracePeriod(gameTime);
            SpeedPowerupCountdown();
            RocketUpdate(gameTime);

            UpdateWeapon(gameTime);
        }

        /// <summary>
        /// Left empty; the overload taking bounds does the per-frame work.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// The body is drawn last and only when drawable, so grace flashing hides just the sprite,
        /// not its labels.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            DrawWeapon(spriteBatch);
            DrawPlayerIndicator(spriteBatch);
            DrawMessages(spriteBatch);
            DrawInstructions(spriteBatch);
            ShowDead(spriteBatch);
            DrawHUD(spriteBatch);
            DrawFlames(spriteBatch);
            if (drawable)
                base.Draw(spriteBatch);
        }

        private void UpdateWeapon(GameTime gameTime)
        {
            ActiveWeapon.Update(gameTime);

            // Rocket mode is excluded so the None weapon chosen by RocketSettings is not replaced
            // by Default.
            if (this.AmmoCount <= 0 && this.Mode != NarwhalMode.Rocket)
            {
                this.AmmoCount = 0;
                ActiveWeapon.TypeOfWeapon = Weapon.WeaponType.Default;
            }
        }

        /// <summary>
        /// While alive, keeps the sprite's center half a scaled frame inside each edge, with 25
        /// extra at the top and 64 at the bottom; for example a 200-wide frame at scale 1 keeps X
        /// at least bounds.Left + 100. While dead, it only stops the fall at 1000 below the bottom.
        /// </summary>
        private void Boundaries(Rectangle bounds)
        {
            if (this.Life)
            {
                if (position.X <= bounds.Left + FrameSize.X * scale.X / 2)
                    position.X = bounds.Left + FrameSize.X * scale.X / 2;
                if (position.X >= bounds.Right - FrameSize.X * scale.X / 2)
                    position.X = bounds.Right - FrameSize.X * scale.X / 2;
                if (position.Y <= bounds.Top + FrameSize.Y * scale.Y / 2 + 25) //25: information bar at the top of the screen
                    position.Y = bounds.Top + FrameSize.Y * scale.Y / 2 + 25;
                if (position.Y >= bounds.Bottom - FrameSize.Y * scale.Y / 2 - 64) //64: space for instructions at the bottom of the screen
                    position.Y = bounds.Bottom - FrameSize.Y * scale.Y / 2 - 64;
            }
            else
            {
                if (position.Y >= bounds.Bottom + 1000)
                {
                    position.Y = bounds.Bottom + 1000;
                }
            }
        }

        private void SpeedPowerupCountdown()
        {
            // Both axes must exceed the original, so a speed raised on only one axis never counts
            // down.
            if (speed.X > OriginalSpeed.X && speed.Y > OriginalSpeed.Y)
            {
                speedPowerupTimer--;

                if (speedPowerupTimer <= 0)
                {
                    speedPowerupTimer = 1200;
                    speed = OriginalSpeed;
                }
            }
        }

        private bool CheckRemovable()
        {
            // True only for negative Lives, so a player at zero lives is not yet removed.
            if (Lives < 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Called once per frame while dead: gravity accumulates into speed.Y, and the spin of
        /// Pi/32 per call makes a full turn every 64 calls.
        /// </summary>
        public void DeathDrop()
        {
            speed.Y += Game1.GRAVITY;
            position.Y += speed.Y;
            rotation -= MathHelper.Pi / 32;
        }

        /// <summary>
        /// Undoes the fall's speed and spin, clears ammo, and sets respawning so GracePeriod starts
        /// the invulnerable flicker; Lives is left unchanged.
        /// </summary>
        public void Respawn()
        {
            position = DeathLocation;
            speed = OriginalSpeed;
            rotation = 0.0f;
            this.AmmoCount = 0;
            Life = true;
            respawning = true;
        }

        public void GracePeriod(GameTime gameTime)
        {
            if (respawning) //need immunity
            {
                // At about 16 ms per frame, the 1500 ms grace lasts roughly 94 frames.
                invulnerabilityTimer -= gameTime.ElapsedGameTime.Milliseconds;

                if (invulnerabilityTimer >= 0)
                {
                    Invulnerable = true;
                    respawnFlashTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (respawnFlashTimer <= 0)
                    {
                        if (drawable == true)
                        {
                            drawable = false;
                        }
                        else
                        {
                            drawable = true;
                        }
                        respawnFlashTimer = respawnFlashDuration;
                    }
                }
                else
                {
                    respawning = false;
                    Invulnerable = false;
                    // Forced visible at the end so a flicker cannot leave the sprite hidden.
                    drawable = true;
                    invulnerabilityTimer = invulnerabilityDuration;
                }
            }
        }

        private void RocketUpdate(GameTime gameTime) //flame for rocket fuel
        {
            if (Mode == NarwhalMode.Rocket)
            {
                // Reapplied every frame in Rocket mode, not only on entry.
                RocketSettings();
                // Once BackgroundManager.Done is true no new flames spawn, but existing ones keep
                // updating below.
                if (!BackgroundManager.Done)
                    Burn(gameTime);
            }

            // Runs outside the mode check so flames keep updating and flagging themselves
            // Removable.
            UpdateFlames(gameTime);

            prevMode = Mode;
        }

        private void DrawRocketNarwhal(SpriteBatch spriteBatch) 
        {
            DrawFlames(spriteBatch);
        }


        private void RocketSettings()
        {
            ActiveWeapon.TypeOfWeapon = Weapon.WeaponType.None;
            AmmoCount = 0;
            
            image = RocketNarwhalTexture;
            FrameSize = new Point(200, 32);
            SheetSize = Point.Zero;
            frameRate = 0;
        }

        private void DrawFlames(SpriteBatch spriteBatch)
        {
            if (Mode == NarwhalMode.Rocket)
            {
                for (int i = 0; i < flameList.Count; ++i)
                {
                    flameList[i].Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// The timer starts at 0, so the first 16 ms frame drops it to -16 and spawns at once.
        /// After that, one flame comes about every 60 ms, roughly every fourth frame, placed 60
        /// left of and 10 above the sprite's position.
        /// </summary>
        public void Burn(GameTime gameTime)
        {
            flameSpawnTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (flameSpawnTimer < 0)
            {
                flameList.Add(new Flames(this.position - new Vector2(60, 10), true));
                flameSpawnTimer = flameSpawnInterval;
            }
        }

        private void UpdateFlames(GameTime gameTime)
        {
            if (flameList.Count > 0)
            {
                for (int i = 0; i < flameList.Count; ++i)
                {
                    flameList[i].RocketUpdate(gameTime);
                    if (flameList[i].Removable)
                    {
                        flameList.RemoveAt(i);
                    }
                }
            }
        }

        private void DrawWeapon(SpriteBatch spriteBatch)
        {
            ActiveWeapon.Draw(spriteBatch);
        }

        private void DrawPlayerIndicator(SpriteBatch spriteBatch)
        {
            // Each indicator's layer is tied to the player's depth (player one: 0.05 + 0.00099).
            // The quadrant indicator sits 0.00001 above it so the pair stays in a fixed order.
            spriteBatch.Draw(PlayerIndexIndicator, Position, null, IndexColor, 0.0f, new Vector2(PlayerIndexIndicator.Width / 2,
                PlayerIndexIndicator.Height / 2), Vector2.One, SpriteEffects.None, 0.05f+0.001f*this.Depth);
            spriteBatch.Draw(QuadrantIndicator, position, null, Color.White, QuadrantRotation, new Vector2(PlayerIndexIndicator.Width / 2,
                PlayerIndexIndicator.Height / 2),Vector2.One, SpriteEffects.None, 0.05f+0.001f*this.Depth + 0.00001f);
        }

        private void DrawMessages(SpriteBatch spriteBatch)
        {
            if (ShowMessage)
            {
                Vector2 messageOffset;
                // Raised to -100 when instructions show, leaving room for the instruction line
                // drawn at -64.
                if (ShowInstructions)
                    messageOffset = new Vector2(0, -100);
                else
                    messageOffset = new Vector2(0, -50);
                spriteBatch.DrawString(Font, CurrentMessage, position + messageOffset, Color.White, 0.0f,
                    new Vector2(Font.MeasureString(CurrentMessage).X / 2, Font.MeasureString(CurrentMessage).Y / 2), Vector2.One, SpriteEffects.None, 0.96f);

                // Counts Draw calls, so a message lasts about 91 frames before hiding itself and
                // any instructions.
                messageTimer -= 1;
                if (messageTimer < 0)
                {
                    ShowMessage = false;
                    ShowInstructions = false;
                    messageTimer = messageDuration;
                }
            }
        }

        private void DrawInstructions(SpriteBatch spriteBatch)
        {
            if (ShowMessage && ShowInstructions)
            {
                // Puts the button icon at the left end of the centered instruction text, 64 above
                // the sprite.
                spriteBatch.Draw(AButtonImage, position + new Vector2(-Font.MeasureString(InstructionMessage).X / 2, -64), null,
                    Color.White, 0.0f, new Vector2(32, 32), new Vector2(0.75f, 0.75f), SpriteEffects.None, 0.96f);
                spriteBatch.DrawString(Font, InstructionMessage, position + new Vector2(0, -64), Color.White, 0.0f,
                    new Vector2(Font.MeasureString(InstructionMessage).X / 2, Font.MeasureString(InstructionMessage).Y / 2), new Vector2(0.75f,0.75f), SpriteEffects.None, 0.96f);
            }
        }

        /// <summary>
        /// Dead with lives left, it shows "Dead!" at DeathLocation until the sprite falls below the
        /// window, then a respawn prompt. Once removed, it shows "Out of Lives!" ("Trial over!" in
        /// trial mode), or "Game over!" after BackgroundManager.Done.
        /// </summary>
        private void ShowDead(SpriteBatch spriteBatch)
        {
            if (!Life && !Removable)
            {
                if (position.Y > Game1.ActiveWindow.Bottom)
                {
                    string message = "Respawn";
                    spriteBatch.Draw(AButtonImage, DeathLocation + new Vector2(0, 24), null, Color.White, 0.0f,
                        new Vector2(32, 32), new Vector2(0.75f, 0.75f), SpriteEffects.None, 0.96f);
                    spriteBatch.DrawString(Font, message, DeathLocation - new Vector2(0, 24), Color.White, 0.0f,
                        new Vector2(Font.MeasureString(message).X / 2, Font.MeasureString(message).Y / 2), Vector2.One, SpriteEffects.None, 0.96f);
                }
                else
                {
                    string message = "Dead!";
                    spriteBatch.DrawString(Font, message, DeathLocation, Color.White, 0.0f,
                        new Vector2(Font.MeasureString(message).X / 2, Font.MeasureString(message).Y / 2), Vector2.One, SpriteEffects.None, 0.96f);
                }
            }
            else if(!Life && Removable)
            {
                if(!BackgroundManager.Done)
                {
                    string message = "Out of Lives!";
                    if (Guide.IsTrialMode)
                        message = "Trial over!";
                    // If DeathLocation.X is not more than Safe.Left plus half the text width, the
                    // centered text moves right so its left edge sits on Safe.Left.
                    spriteBatch.DrawString(Font, message, (DeathLocation.X > Game1.Safe.Left + Font.MeasureString(message).X / 2) ? DeathLocation : new Vector2(Game1.Safe.Left + Font.MeasureString(message).X / 2, DeathLocation.Y), Color.White, 0.0f,
                        new Vector2(Font.MeasureString(message).X / 2, Font.MeasureString(message).Y / 2), Vector2.One, SpriteEffects.None, 0.96f);
                }
                else
                {
                    string message = "Game over!";
                    spriteBatch.DrawString(Font, message, (DeathLocation.X > Game1.Safe.Left + Font.MeasureString(message).X / 2) ? DeathLocation : new Vector2(Game1.Safe.Left + Font.MeasureString(message).X / 2, DeathLocation.Y), Color.White, 0.0f,
                        new Vector2(Font.MeasureString(message).X / 2, Font.MeasureString(message).Y / 2), Vector2.One, SpriteEffects.None, 0.96f);
                }
            }
        }

        private void DrawHUD(SpriteBatch spriteBatch)
        {
            //ammo
            string ammoMessage;
            // A count is shown only for a non-Default weapon with ammo; every other case reads
            // "inf".
            if (AmmoCount > 0 && ActiveWeapon.TypeOfWeapon != Weapon.WeaponType.Default)
            {
                ammoMessage = "Ammo: " + AmmoCount;
            }
            else
                ammoMessage = "Ammo: inf";

            //lives
            string livesMessage;
            if (Lives > 0)
            {
                livesMessage = "Lives: " + Lives;
            }
            else
                livesMessage = "Lives: None!";

            // Both lines are drawn at 0.7 scale below the sprite (20 and 42 down), shifted by half
            // the collision width less half the text width.
            spriteBatch.DrawString(Font, ammoMessage, position + new Vector2(CollisionRectangle.Width / 2 - Font.MeasureString(ammoMessage).X / 2, 20), Color.White, 0.0f, Vector2.Zero, new Vector2(0.7f, 0.7f), SpriteEffects.None, 0.96f);
            spriteBatch.DrawString(Font, livesMessage, position + new Vector2(CollisionRectangle.Width / 2 - Font.MeasureString(livesMessage).X / 2, 42), Color.White, 0.0f, Vector2.Zero, new Vector2(0.7f, 0.7f), SpriteEffects.None, 0.96f);
        }

        /// <summary>
        /// Lets a caller restart the full 90-call display when it shows a new message.
        /// </summary>
        public void ResetMessageTimer()
        {
            this.messageTimer = messageDuration;
        }
    }
}
