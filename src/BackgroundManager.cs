/*
 * Drives the level's horizontal scrolling. Each update moves four ocean backgrounds, two space
 * backgrounds and two looping foreground pairs leftward, works out the current stage from how far
 * they have travelled, and triggers the switch to space and the end of the level. Positions live
 * in one static scroller array, so the static Draw method can read what the component's Update
 * wrote. Initialize must run before Draw or Update. The static texture arrays must be assigned
 * before Initialize, because the scroller count and spacing come from them.
 */
namespace RocketNarwhal
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;

    public class BackgroundManager : DrawableGameComponent
    {
        /// <summary>
        /// Shared slots: 0 to 3 are ocean backgrounds, 4 and 5 are space backgrounds, 6 and 7 are
        /// the shadow foreground pair, and 8 and 9 are the scenery pair. The hard-coded indices
        /// throughout the class rely on this layout.
        /// </summary>
        private static ScrollingItem[] scrollers;
        /// <summary>
        /// Countdown that runs only after the level is Done; see EndGame.
        /// </summary>
        private TimeSpan timer;
        private TimeSpan trialTimer;

        public static Texture2D[] OceanBackgrounds { get; set; }

        public static Texture2D[] SpaceBackgrounds { get; set; }

        public static Texture2D[] OceanForegrounds { get; set; }

        public static Texture2D Stars { get; set; }

        /// <summary>
        /// Once set, the ocean backgrounds are no longer scrolled or drawn.
        /// </summary>
        public static bool InSpace { get; set; }

        public static bool ApproachingSpace { get; set; }

        public static byte CurrentStage { get; set; }

        /// <summary>
        /// Set when the last space background reaches x = 0. It stops space scrolling and
        /// foreground looping and starts the end countdown.
        /// </summary>
        public static bool Done { get; set; }

        public BackgroundManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {   
            // Runs first because it reads the static texture arrays' lengths and widths to size
            // and place the scrollers.
            this.InitializeScrollers();
            // Fifteen seconds between finishing the level and ending it for every player.
            this.timer = new TimeSpan(0, 0, 15);
            this.trialTimer = new TimeSpan(0, 1, 0);
            OceanForegrounds[1] = Game.Content.Load<Texture2D>(@"Images\Background\Shadows");
            OceanForegrounds[2] = Game.Content.Load<Texture2D>(@"Images\Background\Scenery");
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (Guide.IsTrialMode)
            {
                this.EndTrial(gameTime);
            }
            
            this.ScrollBackgrounds();
            this.ScrollOceanForegrounds();

            // Computed after scrolling, so the stage reflects this update's positions.
            CurrentStage = this.CheckStage();

            this.EndGame(gameTime);

            base.Update(gameTime);
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            // Foreground slot 0 is drawn at the origin as a black-tinted backdrop at depth 0.
            spriteBatch.Draw(OceanForegrounds[0], Vector2.Zero, null, Color.Black, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            if (!InSpace)
            {
                for (int i = 0; i < OceanBackgrounds.Length; i++)
                {
                    // A tile is drawn only when it overlaps the window horizontally. Example with
                    // a window from 0 to 1280 and a 2080-wide tile: x = -2000 is drawn, but x =
                    // -2080 is not.
                    if (scrollers[i].Position.X > Game1.ActiveWindow.Left - OceanBackgrounds[i].Width 
                        && scrollers[i].Position.X < Game1.ActiveWindow.Right)
                    {
                        spriteBatch.Draw(OceanBackgrounds[i], scrollers[i].Position, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.001f);
                    }
                }
            }

            for (int i = 0; i < 2; i++)
            {
                if (scrollers[i + 8].Position.X > Game1.ActiveWindow.Left - OceanForegrounds[2].Width 
                    && scrollers[i + 8].Position.X < Game1.ActiveWindow.Right)
                {
                    spriteBatch.Draw(OceanForegrounds[2], scrollers[i + 8].Position, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0011f);
                }
            }

            for (int i = 0; i < 2; i++)
            {
                if (scrollers[i + 6].Position.X > Game1.ActiveWindow.Left - OceanForegrounds[1].Width
                    && scrollers[i + 6].Position.X < Game1.ActiveWindow.Right)
                {
                    spriteBatch.Draw(OceanForegrounds[1], scrollers[i + 6].Position, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0012f);
                }
            }

            // Space backgrounds are drawn whether or not InSpace is set, so they appear as soon as
            // their scrollers come into view.
            for (int i = 0; i < SpaceBackgrounds.Length; i++)
            {
                if (scrollers[i + 4].Position.X > Game1.ActiveWindow.Left - SpaceBackgrounds[i].Width 
                    && scrollers[i].Position.X < Game1.ActiveWindow.Right)
                {
                    spriteBatch.Draw(SpaceBackgrounds[i], scrollers[i + 4].Position, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.001f);
                }
            }
        }

        private void ScrollBackgrounds()
        {
            // Speed per update; harder settings scroll more slowly, so the level lasts longer.
            float scrollSpeed = this.SpeedByDifficulty(0.578f, 0.462f, 0.385f);

            if (!InSpace)
            {
                // Only slot 0 moves. The other ocean tiles are re-pinned to it every update at
                // 2080 spacing, so they cannot drift apart.
                scrollers[0].Scroll(new Vector2(-scrollSpeed, 0));

                for (int i = 1; i < OceanBackgrounds.Length; i++)
                {
                    scrollers[i].Position = scrollers[0].Position + new Vector2(i * 2080, 0);
                }

                // The last ocean tile sits at slot 0's x + 6240. On Easy (0.578 per update) it
                // reaches -1800 after slot 0 has travelled 8040, which is about 13,910 updates.
                // The foregrounds then switch to Stars, and their looping uses the new widths.
                if (scrollers[OceanBackgrounds.Length - 1].Position.X <= -1800f)
                {
                    ApproachingSpace = true;
                    OceanForegrounds[2] = Stars;
                    OceanForegrounds[1] = Stars;
                }

                // This block is skipped once InSpace is true, so the music and the powerups fire
                // only on this transition.
                if (scrollers[OceanBackgrounds.Length - 1].Position.X <= -2081f)
                {
                    if (!InSpace && ApproachingSpace)
                    {
                        ((Game1)Game).spaceMusic.Play();
                    }
                    
                    InSpace = true;
                    ApproachingSpace = false;
                    this.CreateRocketPowerups();
                }
            }

            // Space tiles scroll during both phases until Done, so they approach while the ocean
            // is still shown.
            if (!Done)
            {
                for (int i = 0; i < SpaceBackgrounds.Length; i++)
                {
                    scrollers[i + 4].Scroll(new Vector2(-scrollSpeed, 0));
                }

                // Index 5 is the last space scroller.
                if (scrollers[OceanBackgrounds.Length + SpaceBackgrounds.Length - 1].Position.X <= 0f)
                {
                    Done = true;

                    InteractionManager.EnemyList.Add(new Enemy(Enemy.AsteroidTexture, null, Enemy.AsteroidTexture, 9000,
                        new Vector2(Game1.ActiveWindow.Right + 400, 360), new Vector2(-4f, 0f), Vector2.One, 0.5f,
                        new Point(800, 800), Point.Zero, 0));
                    Game1.RecentVictory = true;
                }
            }
        }

        private void ScrollOceanForegrounds()
        {
            if (!Done)
            {
                // Slots 6 to 9 leapfrog. A tile at or past -2560 jumps to the right end of its
                // partner, so two tiles repeat endlessly. The jump uses the partner's position
                // before or after that partner's own scroll, depending on which slot comes first.
                for (int i = 6; i < scrollers.Length; i++)
                {
                    if (scrollers[i].Position.X <= -2560f)
                    {
                        switch (i)
                        {
                            case 6:
                                scrollers[6].Position = new Vector2(scrollers[7].Position.X + OceanForegrounds[1].Width, 0);
                                break;
                            case 7:
                                scrollers[7].Position = new Vector2(scrollers[6].Position.X + OceanForegrounds[1].Width, 0);
                                break;
                            case 8:
                                scrollers[8].Position = new Vector2(scrollers[9].Position.X + OceanForegrounds[2].Width, 240);
                                break;
                            case 9:
                                scrollers[9].Position = new Vector2(scrollers[8].Position.X + OceanForegrounds[2].Width, 240);
                                break;
                        }
                    }

                    // Uses each item's fixed speed (-1 for shadows, -1.5 for scenery), which is
                    // not affected by difficulty.
                    scrollers[i].Scroll();
                }
            }
        }

        /// <summary>
        /// Returns the highest ocean slot (0 to 3) whose left edge has reached the window's left
        /// edge, or 4 once in space; later checks overwrite earlier ones. Example with Left at 0:
        /// slots at -2500, -420, 1660 and 3740 give stage 1. It also returns 0 when no slot has
        /// passed.
        /// </summary>
        private byte CheckStage()
        {
             byte stage = 0;

             if (scrollers[0].Position.X <= Game1.ActiveWindow.Left)
             {
                 stage = 0;
             }

             if (scrollers[1].Position.X <= Game1.ActiveWindow.Left)
             {
                 stage = 1;
             }

             if (scrollers[2].Position.X <= Game1.ActiveWindow.Left)
             {
                 stage = 2;
             }

             if (scrollers[3].Position.X <= Game1.ActiveWindow.Left)
             {
                 stage = 3;
             }

             if (InSpace)
             {
                 stage = 4;
             }

             return stage;
        }

        private void InitializeScrollers()
        {
            // With four ocean, two space and three foreground textures, this gives the ten slots
            // used above.
            scrollers = new ScrollingItem[OceanBackgrounds.Length + SpaceBackgrounds.Length + OceanForegrounds.Length + 1];
            for (int i = 0; i < OceanBackgrounds.Length; i++)
            {
                // The starting spacing is the first ocean texture's width; ScrollBackgrounds
                // re-pins the tiles at 2080 on its first run.
                scrollers[i] = new ScrollingItem(new Vector2(i * OceanBackgrounds[0].Width, 0));
            }

            // Space tiles start at slot index times the texture width, for example 4W and 5W.
            for (int i = 4; i < SpaceBackgrounds.Length + 4; i++)
            {
                scrollers[i] = new ScrollingItem(new Vector2(i * SpaceBackgrounds[0].Width, 0));
            }

            // The foreground pairs start side by side, each with a constant speed used by the
            // parameterless Scroll.
            scrollers[6] = new ScrollingItem(Vector2.Zero, -1.0f);
            scrollers[7] = new ScrollingItem(scrollers[6].Position + new Vector2(OceanForegrounds[1].Width, 0), -1.0f);

            scrollers[8] = new ScrollingItem(new Vector2(0, 240), -1.5f);
            scrollers[9] = new ScrollingItem(scrollers[8].Position + new Vector2(OceanForegrounds[2].Width, 0), -1.5f);
        }

        private void CreateRocketPowerups()
        {
            // Nine powerups just past the right edge, 96 apart, from y = 24 to y = 792.
            for (int i = 0; i <= 8; i++)
            {
                InteractionManager.PowerupList.Add(new Powerup(new Vector2(Game1.ActiveWindow.Right + Powerup.PowerupTexture.Width, 24 + (i * 96)), true));
            }
        }

        private float SpeedByDifficulty(float easy, float normal, float hard)
        {
            float result;
            // Any unlisted difficulty falls back to the easy value.
            switch (Game1.Difficulty)
            {
                case GameDifficulty.Easy:
                    result = easy;
                    break;
                case GameDifficulty.Normal:
                    result = normal;
                    break;
                case GameDifficulty.Hard:
                    result = hard;
                    break;
                default:
                    result = easy;
                    break;
            }

            return result;
        }

        private void EndGame(GameTime gameTime)
        {
            if (Done)
            {
                timer -= gameTime.ElapsedGameTime;

                // TimeSpan.Seconds is the whole-second component, so this fires once less than one
                // second remains. Every player is then marked not alive and loses 9000 lives.
                if (timer.Seconds <= 0)
                {
                    for (int i = 0; i < InteractionManager.PlayerList.Count; i++)
                    {
                        InteractionManager.PlayerList[i].Life = false;
                        InteractionManager.PlayerList[i].Lives -= 9000;
                        Game1.RecentVictory = true;
                    }
                }
            }
        }

        private void EndTrial(GameTime gameTime)
        {
            trialTimer -= gameTime.ElapsedGameTime;

            // Both parts are needed: at the start (exactly one minute), Seconds is already 0. The
            // condition holds once less than one second remains.
            if (trialTimer.Seconds <= 0 && trialTimer.Minutes <= 0)
            {
                if (Guide.IsTrialMode)
                {
                    for (int i = 0; i < InteractionManager.PlayerList.Count; i++)
                    {
                        InteractionManager.PlayerList[i].Life = false;
                        InteractionManager.PlayerList[i].Lives -= 9000;
                    }
                }
            }
        }
    }
}
