/*
 * Runs a gamepad-driven state machine over the static CurrentState: Update reads the pads for the
 * active screen and changes state, and Draw renders that same state with depth-sorted sprites. The
 * main, difficulty and pause menus share one A-button latch (countA), so a press that picks an
 * item cannot also pick one on the next screen. The join screen keeps its own per-pad counters.
 * Starting a game enables the narwhal or unicorn components and fills the player list from the
 * join table; the main menu and pause switch them off again, and game over stops the narwhal ones.
 * XACT cues for menu, game and game-over music are paused and resumed as the state changes.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace RocketNarwhal
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public const float GRAVITY = 0.09f;

        /// <summary>
        /// XACT objects are created in LoadContent, and audioEngine.Update runs at the start of
        /// every Update so the cues keep advancing.
        /// </summary>
        public AudioEngine audioEngine;
        public WaveBank waveBank;
        public SoundBank soundBank;

        /// <summary>
        /// Taken from soundBank in LoadContent. The two game cues are replaced with new ones each
        /// time a narwhal game starts from the join screen.
        /// </summary>
        public Cue menuLoop, gameOver;
        public Cue rocketGameSong, spaceMusic;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Difficulty and pause menus are filled in LoadContent; the main menu is filled on the
        /// first Start press.
        /// </summary>
        private Menu mainMenu, difficultyMenu, pauseMenu;
        /// <summary>
        /// Eight full-screen backgrounds indexed by screen: 0 splash, 1 main menu, 2 join, 3
        /// difficulty, 4 pause, 5 game over, 6 instructions, 7 game over in trial mode.
        /// </summary>
        private Texture2D[] menuBackgrounds;
        private Texture2D menuBacker;
        private Texture2D AButtonTex;
        /// <summary>
        /// A-button latch shared by the main, difficulty and pause menus. 0 means every A has been
        /// released since the last choice, so a choice may be taken. A choice sets it back to 10,
        /// and it returns to 0 only once no pad holds A. It is never counted down, so any nonzero
        /// value blocks choices.
        /// </summary>
        private int countA = 10;
        /// <summary>
        /// Sprites added when the game-over screen is left after a victory. They are updated every
        /// frame and drawn on every screen except the two games.
        /// </summary>
        private List<SUPERNARWHAL> easterEggs;
        private Texture2D eggTexture;
        /// <summary>
        /// True after Adventure and false after Unicorn Mode. It picks the game that the join
        /// screen starts and the one that Resume returns to.
        /// </summary>
        private bool rocketGame;

        private GamerServicesComponent gamerServices;
        private GameLoadingManager LoadingManager;
        private BackgroundManager backgroundManager;
        private EnemySpawnManager spawnManager;
        private InteractionManager interactionManager;

        /// <summary>
        /// Row is the PlayerIndex; column 0 means joined and column 1 means ready. A pad with
        /// column 1 set also has column 0 set, because A sets column 1 only once column 0 is set
        /// and B clears column 1 before column 0.
        /// </summary>
        private bool[,] joinStatus;
        /// <summary>
        /// Frames each pad has held A or B on the join screen. A join action happens only when the
        /// value reaches 1, the first frame of a press, and it drops back to 0 when both buttons
        /// are up. Starting at 10 keeps a press held over from a menu from counting.
        /// </summary>
        private int[] joinCounter;
        private UnicornGame unicornGame;

        /// <summary>
        /// Set from the viewport in LoadContent; Safe is the title-safe area inside it.
        /// </summary>
        public static Rectangle ActiveWindow { get; set; }

        public static Rectangle Safe { get; set; }

        public static SpriteFont HUDFont { get; set; }

        public static SpriteFont MenuFont { get; set; }

        /// <summary>
        /// Set by the difficulty menu. Unicorn Mode skips that menu, so there it keeps whatever
        /// value it last had.
        /// </summary>
        public static GameDifficulty Difficulty { get; set; }

        /// <summary>
        /// Update and Draw both switch on this value, so a change made in Update shows in that same
        /// frame's Draw.
        /// </summary>
        public static GameState CurrentState { get; set; }

        /// <summary>
        /// Read when the game-over screen is left, to decide whether an easter-egg narwhal is
        /// added.
        /// </summary>
        public static bool RecentVictory { get; set; }

        /// <summary>
        /// Sets a 1280x720 back buffer and builds the game components here so that Initialize can
        /// register them.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();
            Content.RootDirectory = "Content";
            LoadingManager = new GameLoadingManager(this);
            LoadingManager.ResetStaticMembers();
            InitializeNarwhalComponents();
        }

        /// <summary>
        /// Components are added before base.Initialize, which initializes them and then calls
        /// LoadContent. menuBackgrounds must be allocated here because LoadContent loads one
        /// texture per slot, using the array's length.
        /// </summary>
        protected override void Initialize()
        {
            easterEggs = new List<SUPERNARWHAL>();
            rocketGame = false;
            gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);
            Components.Add(LoadingManager);
            Components.Add(backgroundManager);
            Components.Add(spawnManager);
            Components.Add(interactionManager);
            Components.Add(unicornGame);
            CurrentState = GameState.SplashScreen;
            mainMenu = new Menu();
            difficultyMenu = new Menu();
            pauseMenu = new Menu();
            menuBackgrounds = new Texture2D[8];
            ResetJoinStatus();
            joinCounter = new int[4];
            // Counters start at countA (10), so the first join-screen frame does not treat a held
            // A as a new press.
            for (int i = 0; i < 4; i++) joinCounter[i] = countA;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ActiveWindow = GraphicsDevice.Viewport.Bounds;
            Safe = GraphicsDevice.Viewport.TitleSafeArea;

            eggTexture = Content.Load<Texture2D>("Images\\Other\\narwhal");
            SpriteFont fonts = Content.Load<SpriteFont>("Fonts\\OCRA32");
            HUDFont = fonts;
            MenuFont = fonts;
            AButtonTex = Content.Load<Texture2D>("Images\\Other\\AButton");
            menuBacker = Content.Load<Texture2D>("Images\\Menu\\MenuBacker");
            for (int i = 0; i < menuBackgrounds.Length; i++)
                menuBackgrounds[i] = Content.Load<Texture2D>("Images\\Menu\\menubg" + i);
            // Both menus measure their text with MenuFont and read the title-safe area, so they
            // must run after the font is loaded.
            InitializeDifficultyMenu();
            InitializePauseMenu();
            audioEngine = new AudioEngine(@"Content\Sounds\Audio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Sounds\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Sounds\Sound Bank.xsb");
            menuLoop = soundBank.GetCue("MenuLoop");
            // The menu music starts at load; after that, Update only pauses and resumes it.
            menuLoop.Play();
            gameOver = soundBank.GetCue("GameOver");
            rocketGameSong = soundBank.GetCue("GameSong");
            spaceMusic = soundBank.GetCue("SpaceSong");
            // Switching off checks IsPlaying on the two game cues, so it must come after they are
            // fetched. It leaves every game component disabled until a game starts.
            SwitchNarwhalComponentStatus(false);
            SwitchUnicornComponentStatus(false);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            audioEngine.Update();
            // Easter eggs move in every state, including during play, where they are not drawn.
            foreach (SUPERNARWHAL narwhal in easterEggs)
                narwhal.Update(GraphicsDevice.Viewport.Bounds);
            // Outside the narwhal game and game over, the game-over cue is stopped and the menu
            // loop resumed; any exception from these cue calls is ignored. This branch also runs
            // during the unicorn game, so the menu loop keeps playing there.
            if (CurrentState != GameState.RocketGame && CurrentState != GameState.GameOver)
            {
                try
                {
                    if (gameOver.IsPlaying) gameOver.Stop(AudioStopOptions.AsAuthored);
                    if (menuLoop.IsPaused) menuLoop.Resume();
                }
                catch (Exception) { }
            }
            else
            {
                // Repeated each frame, this keeps the menu loop silent during the narwhal game and
                // on the game-over screen.
                menuLoop.Pause();
            }
            switch (CurrentState)
            {
                case GameState.SplashScreen:
                    PressAnyButton();
                    break;
                case GameState.MainMenu:
                    // Both games are switched off and the join table is cleared on every main-menu
                    // frame. The join screen therefore always opens with no pads joined, and with
                    // every join counter nonzero so an A still held from a menu does not join.
                    SwitchNarwhalComponentStatus(false);
                    SwitchUnicornComponentStatus(false);
                    ResetJoinStatus();
                    for (int i = 0; i < 4; i++) joinCounter[i] = 10;
                    mainMenu.Update();
                    HandleMainMenuSelections();
                    break;
                case GameState.PlayerSelect:
                    GetPlayers();
                    break;
                case GameState.DifficultySelect:
                    difficultyMenu.Update();
                    HandleDifficultyMenuSelections();
                    break;
                case GameState.RocketGame:
                    // Re-enabling on every frame also resumes game music that the pause left
                    // paused.
                    SwitchNarwhalComponentStatus(true);
                    break;
                case GameState.UnicornGame:
                    SwitchUnicornComponentStatus(true);
                    break;
                case GameState.Paused:
                    // Disabled components stop updating, which freezes the game behind the pause
                    // menu. The narwhal music stays paused until Resume re-enables it.
                    SwitchNarwhalComponentStatus(false);
                    SwitchUnicornComponentStatus(false);
                    pauseMenu.Update();
                    HandlePauseOptions();
                    break;
                case GameState.Instructions:
                    HandleInstructionInput();
                    break;
                case GameState.GameOver:
                    SwitchNarwhalComponentStatus(false);
                    HandleGameOverInput();
                    break;
            }

            // base.Update then updates only the components that are still enabled.
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // FrontToBack sorts by layer depth. Backgrounds at 0, backer panels at 0.1 and text
            // near 1 therefore stack in that order whatever order the calls are made in.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            foreach (SUPERNARWHAL narwhal in easterEggs)
                if (CurrentState != GameState.RocketGame && CurrentState != GameState.UnicornGame) narwhal.Draw(spriteBatch);
            switch (CurrentState) 
            {
                case GameState.SplashScreen:
                    DrawSplashScreen(spriteBatch);
                    break;
                case GameState.MainMenu:
                    mainMenu.Draw(spriteBatch);
                    DrawMainMenuBackgrounds(spriteBatch);
                    break;
                case GameState.PlayerSelect:
                    DrawJoinMenu(spriteBatch);
                    DrawJoinBackgrounds(spriteBatch);
                    break;
                case GameState.DifficultySelect:
                    difficultyMenu.Draw(spriteBatch);
                    DrawDifficultyMenuBackgrounds(spriteBatch);
                    break;
                case GameState.RocketGame:
                    DrawNarwhalComponents(spriteBatch);
                    break;
                case GameState.UnicornGame:
                    InteractionManager.Draw(spriteBatch);
                    unicornGame.Draw(spriteBatch);
                    break;
                case GameState.Paused:
                    pauseMenu.Draw(spriteBatch);
                    DrawPauseBackgrounds(spriteBatch);
                    break;
                case GameState.GameOver:
                    DrawGameOverScreen(spriteBatch);
                    break;
                case GameState.Instructions:
                    DrawInstructionScreen(spriteBatch);
                    break;

            }

            spriteBatch.End();
            base.Draw(gameTime);
        }

        #region Narwhal Game Related
        /// <summary>
        /// Called from the constructor so the components exist before Initialize adds them to
        /// Components.
        /// </summary>
        private void InitializeNarwhalComponents()
        {
            backgroundManager = new BackgroundManager(this);
            spawnManager = new EnemySpawnManager(this);
            interactionManager = new InteractionManager(this);
            unicornGame = new UnicornGame(this);
        }

        /// <summary>
        /// Turns the three narwhal-game components on or off together, and resumes or pauses the
        /// two game cues to match. Drawing is not affected here; Draw calls it explicitly through
        /// DrawNarwhalComponents.
        /// </summary>
        private void SwitchNarwhalComponentStatus(bool on_off)
        {
            if (on_off)
            {
                interactionManager.Enabled = spawnManager.Enabled = backgroundManager.Enabled = true;
                if (rocketGameSong.IsPaused) rocketGameSong.Resume();
                if (spaceMusic.IsPaused) spaceMusic.Resume();
            }
            else
            {
                interactionManager.Enabled = spawnManager.Enabled = backgroundManager.Enabled = false;
                if (rocketGameSong.IsPlaying) rocketGameSong.Pause();
                if(spaceMusic.IsPlaying) spaceMusic.Pause();
            }
        }

        /// <summary>
        /// Shares interactionManager with the narwhal switch, so turning either game off also stops
        /// interactions for the other.
        /// </summary>
        private void SwitchUnicornComponentStatus(bool on_off)
        {
            if (on_off)
            {
                interactionManager.Enabled = unicornGame.Enabled = true;
            }
            else
            {
                interactionManager.Enabled = unicornGame.Enabled = false;
            }
        }

        /// <summary>
        /// Draws nothing unless both components are enabled. Update enables them earlier in the
        /// same frame, so the first game frame is drawn.
        /// </summary>
        private void DrawNarwhalComponents(SpriteBatch spriteBatch)
        {
            if (interactionManager.Enabled && backgroundManager.Enabled)
            {
                InteractionManager.Draw(spriteBatch);
                BackgroundManager.Draw(spriteBatch);
            }
        }
        #endregion

        #region Splash Screen Methods
        /// <summary>
        /// Start on any pad opens the main menu. The break stops a second pad's Start in the same
        /// frame from adding the menu items again.
        /// </summary>
        private void PressAnyButton()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                if (state.IsButtonDown(Buttons.Start))
                {
                    InitializeMainMenu();
                    CurrentState = GameState.MainMenu;
                    break;
                }
            }
        }

        private void DrawSplashScreen(SpriteBatch spriteBatch)
        {
            String message = "Press Start to begin!";
            // The origin is half the measured text size, so the string is centred on the centre of
            // the title-safe area.
            spriteBatch.DrawString(MenuFont, message, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X,
                GraphicsDevice.Viewport.TitleSafeArea.Center.Y), Color.White,
                0.0f, new Vector2(MenuFont.MeasureString(message).X / 2, MenuFont.MeasureString(message).Y / 2), 1.0f,
                SpriteEffects.None, 1.0f);
            // Horizontal band behind the message, at depth 0.1, between the text and the
            // background.
            spriteBatch.Draw(menuBacker, new Rectangle(0, 310, 1280, 100), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(menuBackgrounds[0], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            
        }
        #endregion

        #region Main Menu Methods

        /// <summary>
        /// Stacks five items 40 pixels apart from y=200 (200, 240, 280, 320, 360). maxIndex 3 keeps
        /// the cursor on the first four items, so Buy at index 4 cannot be reached. This runs only
        /// from the splash screen, which the code enters only in Initialize, so the items are added
        /// once.
        /// </summary>
        private void InitializeMainMenu()
        {
            mainMenu.menuOptions.Add(new MenuItem("Adventure", new Vector2(200f, 200f)));
            mainMenu.menuOptions.Add(new MenuItem("Unicorn Mode", new Vector2(200f, mainMenu.menuOptions[0].Position.Y + 40)));
            mainMenu.menuOptions.Add(new MenuItem("Instructions", new Vector2(200f, mainMenu.menuOptions[1].Position.Y + 40)));
            mainMenu.menuOptions.Add(new MenuItem("Quit", new Vector2(200f, mainMenu.menuOptions[2].Position.Y + 40)));
            mainMenu.menuOptions.Add(new MenuItem("Buy", new Vector2(200f, mainMenu.menuOptions[3].Position.Y + 40)));
            mainMenu.optionIndex = 0;
            mainMenu.maxIndex = 3;
        }

        /// <summary>
        /// Runs on every main-menu frame, keeping Buy hidden and disabled and the cursor range at 0
        /// to 3.
        /// </summary>
        private void HandleTrialOptions()
        {
            mainMenu.menuOptions[4].Enabled = false;
            mainMenu.menuOptions[4].Visible = false;
            mainMenu.maxIndex = 3;
            mainMenu.minIndex = 0;
        }
        private void HandleMainMenuSelections()
        {
            HandleTrialOptions();
            // The latch opens only once no pad holds A. Example: choosing Adventure sets countA to
            // 10. On the difficulty screen it stays 10 while A is held and becomes 0 on the first
            // frame all A buttons are up, so the same press cannot pick Normal.
            if (AllAButtonsReleased()) countA = 0;
            if (countA == 0)
            {
                // Chosen is true when the highlighted item is marked selected and any pad holds A.
                if (mainMenu.menuOptions[mainMenu.optionIndex].Chosen())
                {
                    switch (mainMenu.optionIndex)
                    {
                        case 0:
                            rocketGame = true;
                            // Adventure prepares the background and static state, then goes
                            // through the difficulty menu before the join screen.
                            backgroundManager.Initialize();
                            LoadingManager.ResetStaticMembers();
                            CurrentState = GameState.DifficultySelect;
                            break;
                        case 1:
                            // Unicorn Mode goes straight to the join screen, skipping the
                            // difficulty menu.
                            rocketGame = false;
                            LoadingManager.ResetStaticMembers();
                            CurrentState = GameState.PlayerSelect;
                            break;
                        case 2:
                            CurrentState = GameState.Instructions;
                            break;
                        case 3:
                            Exit();
                            break;
                    }
                    // Closing the latch lets the press carry into the next screen without choosing
                    // anything there.
                    countA = 10;
                }
            }
        }

        private void DrawMainMenuBackgrounds(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(MenuFont, "Welcome!", new Vector2(200f, 100f), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1.0f);
            // The backer at depth 0.1 sits between the menu text and the full-screen background at
            // 0.
            spriteBatch.Draw(menuBacker, new Rectangle(180, 0, 400, 720), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(menuBackgrounds[1], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

        }

        /// <summary>
        /// Only the first signed-in gamer decides the result. If that gamer has this index, a
        /// non-guest Live profile gives true and any other profile throws
        /// InvalidOperationException. If it has a different index, the method returns false. With
        /// no signed-in gamers it returns true.
        /// </summary>
        public Boolean MarketplacePossible(PlayerIndex playerIndex)
        {
            // Check that the player is signed in on Xbox Live
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    if (!gamer.IsGuest && gamer.IsSignedInToLive)
                    {
                        break;
                    }
                    else
                    {
                        throw new InvalidOperationException("Gamer is not signed in to XBox Live.");
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Throws when MarketplacePossible is false, and lets any exception from that call pass up.
        /// The marketplace opens only in trial mode while the Guide is hidden. A
        /// GuideAlreadyVisibleException gives false; every other path, including full mode, gives
        /// true.
        /// </summary>
        public Boolean EndTrial(PlayerIndex playerIndex)
        {
            Boolean b = MarketplacePossible(playerIndex);
            if (!b)
            {
                throw new InvalidOperationException("Unable to show the marketplace.");
            }
            else
            {
                if (Guide.IsTrialMode && !Guide.IsVisible)
                {
                    try
                    {   // Show the marketplace
                        Guide.ShowMarketplace(playerIndex);
                    }
                    catch (Microsoft.Xna.Framework.GamerServices.GuideAlreadyVisibleException)
                    {   // The guide UI is already showing
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Difficulty Methods
        /// <summary>
        /// Items are centred horizontally on the title-safe area by their measured width. The first
        /// is also centred vertically, and each of the others sits 40 pixels below the one before.
        /// </summary>
        private void InitializeDifficultyMenu()
        {
            Rectangle safe = GraphicsDevice.Viewport.TitleSafeArea;
            difficultyMenu.menuOptions.Add(new MenuItem("Normal", new Vector2(safe.Center.X - MenuFont.MeasureString("Normal").X / 2, safe.Center.Y - MenuFont.MeasureString("Normal").Y / 2)));
            difficultyMenu.menuOptions.Add(new MenuItem("Hard", new Vector2(safe.Center.X - MenuFont.MeasureString("Hard").X / 2, difficultyMenu.menuOptions[0].Position.Y + 40)));
            difficultyMenu.menuOptions.Add(new MenuItem("Ridiculous", new Vector2(safe.Center.X - MenuFont.MeasureString("Ridiculous").X / 2, difficultyMenu.menuOptions[1].Position.Y + 40)));
            difficultyMenu.minIndex = 0;
            difficultyMenu.maxIndex = 2;
        }

        private void HandleDifficultyMenuSelections()
        {
            if (AllAButtonsReleased()) countA = 0;
            if (countA == 0)
            {
                if (difficultyMenu.menuOptions[difficultyMenu.optionIndex].Chosen())
                {
                    // Labels map one step down: Normal sets Easy, Hard sets Normal, and Ridiculous
                    // sets Hard.
                    switch (difficultyMenu.optionIndex)
                    {
                        case 0:
                            Difficulty = GameDifficulty.Easy;
                            break;
                        case 1:
                            Difficulty = GameDifficulty.Normal;
                            break;
                        case 2:
                            Difficulty = GameDifficulty.Hard;
                            break;
                    }
                    countA = 10;
                    CurrentState = GameState.PlayerSelect;
                }
            }
            // B on any pad returns to the main menu. This runs after the choice check, so a B held
            // in the same frame as a choice overrides it.
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                if (state.Buttons.B == ButtonState.Pressed)
                {
                    CurrentState = GameState.MainMenu;
                }
            }
        }

        private void DrawDifficultyMenuBackgrounds(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(menuBacker, new Rectangle(390, 0, 500, 720), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(menuBackgrounds[3], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        #endregion

        #region Pause Options
        /// <summary>
        /// Resume sits 20 pixels above the title-safe centre and Quit to menu 40 pixels below
        /// Resume, both centred by their width.
        /// </summary>
        private void InitializePauseMenu()
        {
            Rectangle safe = GraphicsDevice.Viewport.TitleSafeArea;
            pauseMenu.menuOptions.Add(new MenuItem("Resume", new Vector2(safe.Center.X - MenuFont.MeasureString("Resume").X / 2, safe.Center.Y - 20)));
            pauseMenu.menuOptions.Add(new MenuItem("Quit to menu", new Vector2(safe.Center.X - MenuFont.MeasureString("Quit to menu").X / 2, pauseMenu.menuOptions[0].Position.Y + 40)));
            pauseMenu.minIndex = 0;
            pauseMenu.maxIndex = 1;
        }

        private void HandlePauseOptions()
        {
            if (AllAButtonsReleased()) countA = 0;
            if (countA == 0)
            {
                if (pauseMenu.menuOptions[pauseMenu.optionIndex].Chosen())
                {
                    switch (pauseMenu.optionIndex)
                    {
                        case 0:
                            // Resume returns to the game that rocketGame records; that state's
                            // Update case re-enables its components and music.
                            if (rocketGame) CurrentState = GameState.RocketGame;
                            else CurrentState = GameState.UnicornGame;
                            break;
                        case 1:
                            // The main-menu case in Update then turns both games off and clears
                            // the join table.
                            CurrentState = GameState.MainMenu;
                            break;
                    }
                    // The cursor goes back to Resume for the next pause. Menu.Update clears the
                    // old highlight on its next call, because prevOptionIndex still holds the old
                    // index.
                    pauseMenu.optionIndex = 0;
                    countA = 10;
                }
            }
        }

        private void DrawPauseBackgrounds(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(menuBacker, new Rectangle(440, 0, 400, 720), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(menuBackgrounds[4], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        #endregion

        #region Join Button Methods
        /// <summary>
        /// Reads every pad each frame and acts on a button only on the first frame it is held,
        /// tracked by joinCounter. A joins an idle pad and marks a joined pad ready. B steps back
        /// one level: ready to joined, joined to idle, and from idle it returns to the main menu.
        /// Once GoodToGo holds, the chosen game starts with one Narwhal for each ready pad.
        /// </summary>
        private void GetPlayers()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                if (state.Buttons.A == ButtonState.Pressed)
                {
                    // Example: a pad arriving with its counter at 10 and A still held goes 11, 12
                    // and so on, and does nothing. After release the counter is 0, and the next
                    // press makes it 1 and acts.
                    joinCounter[(int)p]++;
                    // The else belongs to the inner if, so the first press joins and a later press
                    // on an already joined pad sets it ready.
                    if (joinCounter[(int)p] == 1)
                        if (joinStatus[(int)p, 0] == false) joinStatus[(int)p, 0] = true;
                        else joinStatus[(int)p, 1] = true;
                }
                else if (state.Buttons.B == ButtonState.Pressed)
                {
                    joinCounter[(int)p]++;
                    if (joinCounter[(int)p] == 1)
                    {
                        // Only one step happens per press: ready is cleared first, then joined,
                        // and B on an idle pad leaves the join screen.
                        if (joinStatus[(int)p, 1] == true) joinStatus[(int)p, 1] = false;
                        else if (joinStatus[(int)p, 0] == true && joinStatus[(int)p, 1] == false) joinStatus[(int)p, 0] = false;
                        else if (joinStatus[(int)p, 0] == false && joinStatus[(int)p, 1] == false) CurrentState = GameState.MainMenu;
                    }
                }
                else if (!(state.Buttons.A == ButtonState.Pressed || state.Buttons.B == ButtonState.Pressed)) joinCounter[(int)p] = 0;
            }
            if (GoodToGo())
            {
                if (rocketGame)
                {
                    backgroundManager.Initialize();
                    CurrentState = GameState.RocketGame;
                    // New cues are taken so each run plays its music from fresh cue instances
                    // rather than the ones paused in an earlier game.
                    rocketGameSong = soundBank.GetCue("GameSong");
                    spaceMusic = soundBank.GetCue("SpaceSong");
                    rocketGameSong.Play();
                }
                else
                {
                    unicornGame.Initialize();
                    CurrentState = GameState.UnicornGame;
                }
                // Only pads with column 1 set get a Narwhal, carrying that pad's PlayerIndex.
                // PlayerList is filled before interactionManager.Initialize runs.
                for (int i = 0; i < 4; i++)
                    if (joinStatus[i, 1] == true)
                        InteractionManager.PlayerList.Add(new Narwhal((PlayerIndex)i, this));
                interactionManager.Initialize();
            }
        }

        /// <summary>
        /// True when at least one pad has joined and no joined pad is still waiting at Ready?.
        /// Example: pad One ready and pad Three only joined gives false; once pad Three presses A
        /// again, it gives true.
        /// </summary>
        private bool GoodToGo()
        {
            if (AllFalse()) return false;
            for (int i = 0; i < 4; i++)
                if (joinStatus[i, 0] == true && joinStatus[i, 1] == false) return false;
            return true;
        }

        /// <summary>
        /// True when no pad has column 0 set.
        /// </summary>
        private bool AllFalse()
        {
            for (int i = 0; i < 4; i++)
                if (joinStatus[i, 0] == true) return false;
            return true;
        }

        /// <summary>
        /// Replaces the table with a fresh 4x2 array, leaving every pad idle.
        /// </summary>
        private void ResetJoinStatus()
        {
            joinStatus = new bool[4, 2];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 2; j++)
                    joinStatus[i, j] = false;
        }

        /// <summary>
        /// Draws one row per pad, 100 pixels apart from y=150 (pad Three at y=350). Idle pads show
        /// the join prompt, joined pads show Ready? with the A icon, and ready pads show Ready!.
        /// The icon sits at the measured width of the first word plus 210, which is 10 pixels past
        /// text that starts at x=200, and 5 pixels higher. The spaces in the idle string leave room
        /// for the icon.
        /// </summary>
        private void DrawJoinMenu(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < 4; i++)
            {
                if(!(joinStatus[i,0] || joinStatus[i,1])) 
                {
                    spriteBatch.Draw(AButtonTex, new Vector2(MenuFont.MeasureString("Press").X + 210, 145 + 100 * i), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(MenuFont, "Press   to join", new Vector2(200, 150 + 100 * i), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }
                else if(joinStatus[i,0] && !joinStatus[i,1]) 
                {
                    spriteBatch.Draw(AButtonTex, new Vector2(MenuFont.MeasureString("Ready?").X + 210, 145 + 100 * i), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(MenuFont, "Ready?", new Vector2(200, 150 + 100 * i), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }
                else if(joinStatus[i,0] && joinStatus[i,1]) 
                    spriteBatch.DrawString(MenuFont, "Ready!", new Vector2(200, 150 + 100 * i), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
            }
        }

        private void DrawJoinBackgrounds(SpriteBatch spriteBatch)
        {
            // The backer band covers the four rows, from y=100 to y=540.
            spriteBatch.Draw(menuBacker, new Rectangle(0, 100, 1280, 440), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(menuBackgrounds[2], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        #endregion

        #region Game Over Methods
        /// <summary>
        /// B on any pad returns to the main menu, whose Update case also turns off the unicorn
        /// components. After a victory, each pad holding B in that frame adds one easter-egg
        /// narwhal entering at x=-50, y=300.
        /// </summary>
        private void HandleGameOverInput()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                if (state.Buttons.B == ButtonState.Pressed)
                {
                    if (RecentVictory) easterEggs.Add(new SUPERNARWHAL(eggTexture, new Vector2(-50, 300)));
                    CurrentState = GameState.MainMenu;
                }
            }
        }

        private void DrawGameOverScreen(SpriteBatch spriteBatch)
        {
            // Trial mode shows background 7 instead of 5.
            if (Guide.IsTrialMode) spriteBatch.Draw(menuBackgrounds[7], Vector2.Zero, null, Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            else spriteBatch.Draw(menuBackgrounds[5], Vector2.Zero, null, Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        #endregion

        #region Instruction Methods
        private void HandleInstructionInput()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                // B on any pad leaves the instruction screen.
                if (state.Buttons.B == ButtonState.Pressed)
                {
                    CurrentState = GameState.MainMenu;
                }
            }
        }

        private void DrawInstructionScreen(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(menuBackgrounds[6], Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        #endregion

        #region Miscellaneous Methods
        /// <summary>
        /// True only when none of pads One to Four holds A; this is what reopens the countA latch.
        /// </summary>
        private bool AllAButtonsReleased()
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState state = GamePad.GetState(p);
                if (state.Buttons.A == ButtonState.Pressed)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Holds a list of items and a cursor that any pad's left stick or D-pad moves, wrapping
        /// between minIndex and maxIndex. count is a repeat guard shared by all pads: the cursor
        /// moves only on the first frame of a push, then waits for a return to neutral. Owners set
        /// minIndex and maxIndex after adding items; both start at 0.
        /// </summary>
        public class Menu
        {
            public List<MenuItem> menuOptions;
            public int optionIndex, count, prevOptionIndex, minIndex, maxIndex;
            public Menu()
            {
                menuOptions = new List<MenuItem>();
                minIndex = maxIndex = prevOptionIndex = count = optionIndex = 0;
            }
            public void Draw(SpriteBatch spriteBatch)
            {
                foreach (MenuItem m in menuOptions) m.Draw(spriteBatch);
            }
            public void Update()
            {
                PlayerIndex contIndex = PlayerIndex.One;
                // The current item is highlighted before input is read, so after a move the new
                // item lights up at the start of the next call.
                menuOptions[optionIndex].IsSelected = true;
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    // The ^ makes a pad count as pushing up only when exactly one of the two is
                    // active: the stick at 0.5 or more, or D-pad up. Holding both does not move
                    // the cursor. contIndex keeps the last pad that pushed.
                    if (GamePad.GetState(p).ThumbSticks.Left.Y >= .5f ^ GamePad.GetState(p).DPad.Up == ButtonState.Pressed)
                    {
                        contIndex = p;
                        count++;
                        if (count == 1) optionIndex--;
                    }
                    else if (GamePad.GetState(p).ThumbSticks.Left.Y <= -.5f ^ GamePad.GetState(p).DPad.Down == ButtonState.Pressed)
                    {
                        contIndex = p;
                        count++;
                        if (count == 1) optionIndex++;
                    }
                }
                // count resets only when the pad in contIndex rests, with its left stick exactly
                // zero and both D-pad directions up. When no pad pushed this frame, that pad is
                // One.
                if (GamePad.GetState(contIndex).ThumbSticks.Left == Vector2.Zero && GamePad.GetState(contIndex).DPad.Up == ButtonState.Released && GamePad.GetState(contIndex).DPad.Down == ButtonState.Released) count = 0;

                // Wrap example with minIndex 0 and maxIndex 3: down from 3 gives 4, which becomes
                // 0; up from 0 gives -1, which becomes 3.
                SpinMenu();
                // Only the old item is cleared here; the new one is highlighted at the top of the
                // next call.
                if (optionIndex != prevOptionIndex) menuOptions[prevOptionIndex].IsSelected = false;
                prevOptionIndex = optionIndex;
            }

            private void SpinMenu()
            {
                if (optionIndex < minIndex) optionIndex = maxIndex;
                else if (optionIndex > maxIndex) optionIndex = minIndex;
            }
        }

        /// <summary>
        /// Text with a position and highlight, enable and visible flags. Chosen reports an A press
        /// on a highlighted item and records which pad made it.
        /// </summary>
        public class MenuItem
        {
            private string text;
            private bool isSelected, enabled, visible;
            private Vector2 position;
            private PlayerIndex indexOfChooser;

            public String Text { get { return text; } }
            public Boolean IsSelected { get { return isSelected; } set { isSelected = value; } }
            public Boolean Enabled { get { return enabled; } set { enabled = value; } }
            public Boolean Visible { get { return visible; } set { visible = value; } }
            public Vector2 Position { get { return position; } set { position = value; } }
            public PlayerIndex IndexOfChooser { get { return indexOfChooser; } }
            public MenuItem(string displayText, Vector2 location)
            {
                text = displayText;
                isSelected = false;
                enabled = true;
                visible = true;
                position = location;
                indexOfChooser = PlayerIndex.One;
            }
            /// <summary>
            /// Enabled is not checked here, so a highlighted item reports a choice even if it is
            /// disabled. The first pad, in order One to Four, that holds A becomes IndexOfChooser.
            /// </summary>
            public bool Chosen()
            {
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    GamePadState state = GamePad.GetState(p);
                    if (isSelected && state.Buttons.A == ButtonState.Pressed)
                    {
                        indexOfChooser = p;
                        return true;
                    }
                }
                return false;
            }
            public void Draw(SpriteBatch spriteBatch)
            {
                // Highlighted and enabled items draw in Snow and all others in SlateGray. Depth
                // 0.9999 keeps them above the backer and the background.
                Color itemColor = isSelected && enabled ? Color.Snow : Color.SlateGray;
                if (visible)
                    spriteBatch.DrawString(MenuFont, text, position, itemColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9999f);
            }
        }
    }


}
