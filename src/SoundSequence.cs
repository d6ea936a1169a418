/*
 * Runs a two-player memory game on gamepads. Four animal sprites sit in a diamond around the
 * screen centre, and the Y, B, A and X buttons pick the top, right, bottom and left sprite and
 * play its sound cue. Update turns new button presses into a Pad_Press and steps the Game_State
 * machine. In an End state the active player appends one press to the shared PadSequence, and the
 * other player must then replay the whole sequence in their Turn state. A full correct replay lets
 * that same player append the next press, while a wrong press calls GameOver. Draw uses the
 * highlight counters that Update sets and prints the text for the current state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoundSequence
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class SoundSequence : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        SpriteBatch spriteBatch;
        /// <summary>
        /// The four bounds come from SetupScreen and are the title-safe area pulled in by 150
        /// pixels on each side; sprite positions, centred text and the footer are all placed from
        /// them.
        /// </summary>
        float ScreenXmin;
        float ScreenXmax;
        float ScreenYmin;
        float ScreenYmax;
        static AudioEngine audio;
        static WaveBank waves;
        static SoundBank sounds;

        /// <summary>
        /// One stored state serves both pads, because it always holds the last state of whichever
        /// pad Update read.
        /// </summary>
        GamePadState pad_old;

        /// <summary>
        /// This is static because the animals field initializer below uses it, and a field
        /// initializer cannot read instance fields.
        /// </summary>
        static int numAnimals = 4;
        GameSpriteStruct[] animals = new GameSpriteStruct[numAnimals];
        /// <summary>
        /// Holds boxed Pad_Press values in the order they were added, and both players replay it.
        /// Update unboxes each entry with a cast, so only Pad_Press values may be added.
        /// </summary>
        System.Collections.ArrayList PadSequence = new System.Collections.ArrayList();
        /// <summary>
        /// This is the position in PadSequence that the current player must press next. It goes
        /// back to 0 after a full replay, after each addition and in GameOver.
        /// </summary>
        int indexer = 0;
        /// <summary>
        /// Counts the presses appended so far. Update and GameOver keep it equal to
        /// PadSequence.Count, and Update uses it to detect a completed replay.
        /// </summary>
        int numhits = 0;

        /// <summary>
        /// A struct stored in an array, so writes such as animals[i].hit = true change the stored
        /// element in place. Copying an element into a local and editing the copy would leave the
        /// array unchanged.
        /// </summary>
        struct GameSpriteStruct
        {
            public Texture2D SpriteTexture;
            public Rectangle SpriteRectangle;
            public float x;
            public float y;
            public Color DisplayColor;
            /// <summary>
            /// The number of Draw calls the current highlight has left. Draw lowers it by one per
            /// frame and restores White when it reaches 0.
            /// </summary>
            public int counter;
            public bool hit;

            /// <summary>
            /// A cue name that must exist in the sound bank loaded in LoadContent, because Update
            /// passes it to PlayCue.
            /// </summary>
            public string sound_cue;
        }

        /// <summary>
        /// The flow is Player1End, then Player2Turn, then Player2End, then Player1Turn, then back
        /// to Player1End. A wrong press in a Turn state leads to the matching Loss state, and Start
        /// leads back to Player1End.
        /// </summary>
        enum Game_State
        {
            Title, Player1Turn, Player1End, Player2Turn, Player2End, Player1Loss, Player2Loss
        }

        enum Pad_Press
        {
            /// <summary>
            /// None means that no new press happened this frame. Update resets PadPress to None at
            /// the start of every call.
            /// </summary>
            Up, Down, Left, Right, None, Start
        }

        Game_State GameState;

        Pad_Press PadPress;
        
        SpriteFont font;
        SpriteFont font2;

        int scaledSizeX = 100;
        int scaledSizeY = 100;

        /// <summary>
        /// This field is static so that the static PlaySoundTrack method can reach the song.
        /// </summary>
        static Song soundtrack;
        public SoundSequence()
        {
            graphics = new GraphicsDeviceManager(this);
            // Content.Load names such as "images\\cat" are resolved under this folder. The XACT
            // files in LoadContent are opened by path instead, so their paths spell out the
            // Content prefix themselves.
            Content.RootDirectory = "Content";
        }

        void SetupScreen(float overScanPercentage)
        {
            // Setup screen Dimensions
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            // The device already exists here, so the new size takes effect only once applied.
            graphics.ApplyChanges();

            // Example: if the title-safe area covers the whole 800x600 buffer, the bounds are x
            // from 150 to 650 and y from 150 to 450.
            ScreenXmin = (graphics.GraphicsDevice.Viewport.TitleSafeArea.Left) + 150;
            ScreenYmin = (graphics.GraphicsDevice.Viewport.TitleSafeArea.Top) + 150;
            ScreenXmax = (graphics.GraphicsDevice.Viewport.TitleSafeArea.Right) - 150;
            ScreenYmax = (graphics.GraphicsDevice.Viewport.TitleSafeArea.Bottom) - 150;
        }
            
        protected override void Initialize()
        {

            SetupScreen(40f);
            // Player 1 begins by adding the first press, since an End state expects a new press
            // rather than a replay.
            GameState = Game_State.Player1End;

            // Each sprite is centred on a point of a diamond, using a 50-pixel half size from
            // integer division. With the example bounds the sprites land at (350,100) top,
            // (600,250) right, (350,400) bottom and (100,250) left. These positions match the Up,
            // Right, Down and Left order of animals[0] to animals[3].
            animals[0].x = ((ScreenXmax + ScreenXmin) / 2) - scaledSizeX / 2;
            animals[0].y = ScreenYmin - scaledSizeY / 2;

            animals[1].x = ScreenXmax - scaledSizeX / 2;
            animals[1].y = ((ScreenYmax + ScreenYmin) / 2) - scaledSizeY / 2;

            animals[2].x = ((ScreenXmax + ScreenXmin) / 2) - scaledSizeX / 2;
            animals[2].y = ScreenYmax - scaledSizeY / 2;

            animals[3].x = ScreenXmin - scaledSizeX / 2;
            animals[3].y = ((ScreenYmax + ScreenYmin) / 2) - scaledSizeY / 2;


            animals[0].sound_cue = "cat";
            animals[1].sound_cue = "cow";
            animals[2].sound_cue = "frog";
            animals[3].sound_cue = "parrot";
           
            for (int i= 0; i < numAnimals; i++)
            {
                // The rectangle is fixed here, so changing x or y later does not move a sprite on
                // screen.
                animals[i].SpriteRectangle = new Rectangle((int)animals[i].x, (int)animals[i].y, scaledSizeX, scaledSizeY);
                animals[i].DisplayColor = Color.White;
                animals[i].hit = false;
            }
            // XNA calls LoadContent from base.Initialize, so the textures load after the positions
            // are set.
            base.Initialize();
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            animals[0].SpriteTexture = Content.Load<Texture2D>("images\\cat");
            animals[1].SpriteTexture = Content.Load<Texture2D>("images\\cow");
            animals[2].SpriteTexture = Content.Load<Texture2D>("images\\frog");
            animals[3].SpriteTexture = Content.Load<Texture2D>("images\\parrot");

            font = Content.Load<SpriteFont>("Arial");
            font2 = Content.Load<SpriteFont>("Times New Roman");

            // The wave bank and sound bank both attach to this engine, so the engine must be
            // created first. The cues in the sound bank then play by the names in sound_cue.
            audio = new AudioEngine(@"Content\Sounds\GameSounds.xgs");
            waves = new WaveBank(audio, @"Content\Sounds\Wave Bank.xwb");
            sounds = new SoundBank(audio, @"Content\Sounds\Sound Bank.xsb");

            soundtrack = Content.Load<Song>("bgmusic");
            // Music starts once, here at load time, and Update never restarts it.
            PlaySoundTrack();

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Both pads are read every frame because either player may press Start to restart from
            // a Loss state.
            GamePadState padState1 = GamePad.GetState(PlayerIndex.One);
            GamePadState padState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState padState;

            PadPress = Pad_Press.None;

            // Player 1's states read pad one. Every other state, including both Loss states, reads
            // pad two.
            if(GameState == Game_State.Player1Turn || GameState == Game_State.Player1End)
            {
                padState = padState1;
            }
            else
            {
                padState = padState2;
            }

            // A button counts only on the frame it changes to pressed, so holding it down does not
            // repeat. When several buttons go down in the same frame, only one is taken, in the
            // order Y, B, A, X.
            if( padState.Buttons.Y == ButtonState.Pressed &&
                pad_old.Buttons.Y != ButtonState.Pressed)   
            {
                PadPress = Pad_Press.Up;
            }
            else if( padState.Buttons.B == ButtonState.Pressed && 
                pad_old.Buttons.B != ButtonState.Pressed)   
            {
                PadPress = Pad_Press.Right;
            }
            else if (padState.Buttons.A == ButtonState.Pressed &&
                pad_old.Buttons.A != ButtonState.Pressed)   
            {
                PadPress = Pad_Press.Down;
            }
            else if (padState.Buttons.X == ButtonState.Pressed &&
                pad_old.Buttons.X != ButtonState.Pressed)   
            {
                PadPress = Pad_Press.Left;
            }

            pad_old = padState;

            // In a Turn state every press flashes green for 30 frames and plays its cue before it
            // is checked. A wrong press is then recoloured red below, but its sound has already
            // played.
            if (GameState == Game_State.Player1Turn || GameState == Game_State.Player2Turn)
            {
                switch (PadPress)
                { 
                    case Pad_Press.Up:
                        animals[0].hit = true;
                        animals[0].counter = 30;
                        animals[0].DisplayColor = Color.Green;
                        sounds.PlayCue(animals[0].sound_cue);

                        break;
                    case Pad_Press.Right:
                        animals[1].hit = true;
                        animals[1].counter = 30;
                        animals[1].DisplayColor = Color.Green;
                        sounds.PlayCue(animals[1].sound_cue);
                        break;
                    case Pad_Press.Down:
                        animals[2].hit = true;
                        animals[2].counter = 30;
                        animals[2].DisplayColor = Color.Green;
                        sounds.PlayCue(animals[2].sound_cue);
                        break;
                    case Pad_Press.Left:
                        animals[3].hit = true;
                        animals[3].counter = 30;
                        animals[3].DisplayColor = Color.Green;
                        sounds.PlayCue(animals[3].sound_cue);
                        break;
                    default:
                        break;
                }
            }

            if (PadPress == Pad_Press.Up ||
                PadPress == Pad_Press.Left ||
                PadPress == Pad_Press.Right ||
                PadPress == Pad_Press.Down)
            {
                // Switch the game states and see what we do on either turn
                if (GameState == Game_State.Player1Turn || GameState == Game_State.Player2Turn)
                {
                    // Compares the press with the element the sequence expects next. Example: with
                    // the sequence Up, Left and indexer 1, only Left moves on. Left makes indexer
                    // 2, which equals numhits, so the replay is complete.
                    if (PadPress == (Pad_Press)PadSequence[indexer])
                    {
                        indexer++;
                        if (indexer == numhits)
                        {
                            // Back to Beginning of the que and time to add a new sound
                            indexer = 0;
                            if (GameState == Game_State.Player1Turn)
                            {
                                GameState = Game_State.Player1End;

                            }
                            else if (GameState == Game_State.Player2Turn)
                            {
                                GameState = Game_State.Player2End;

                            }
                        }
                    }
                    else
                    {
                        // The red 20-frame highlight replaces the green one set above on the same
                        // sprite, and it marks the wrong press.
                        switch (PadPress)
                        {
                                
                            case Pad_Press.Up:
                                animals[0].hit = true;
                                animals[0].counter = 20;
                                animals[0].DisplayColor = Color.Red;
                                break;
                            case Pad_Press.Right:
                                animals[1].hit = true;
                                animals[1].counter = 20;
                                animals[1].DisplayColor = Color.Red;
                                break;
                            case Pad_Press.Down:
                                animals[2].hit = true;
                                animals[2].counter = 20;
                                animals[2].DisplayColor = Color.Red;
                                break;
                            case Pad_Press.Left:
                                animals[3].hit = true;
                                animals[3].counter = 20;
                                animals[3].DisplayColor = Color.Red;
                                break;
                            default:
                                break;
                        }
                        // You FUCKED up.
                        GameOver();
                    }
                }
                else if (GameState == Game_State.Player1End || GameState == Game_State.Player2End)
                {
                    // Add input 
                    switch (PadPress)
                    {
                        case Pad_Press.Up:
                            animals[0].hit = true;
                            animals[0].counter = 20;
                            animals[0].DisplayColor = Color.Blue;
                            sounds.PlayCue(animals[0].sound_cue);
                            break;
                        case Pad_Press.Right:
                            animals[1].hit = true;
                            animals[1].counter = 20;
                            animals[1].DisplayColor = Color.Blue;
                            sounds.PlayCue(animals[1].sound_cue);
                            break;
                        case Pad_Press.Down:
                            animals[2].hit = true;
                            animals[2].counter = 20;
                            animals[2].DisplayColor = Color.Blue;
                            sounds.PlayCue(animals[2].sound_cue);
                            break;
                        case Pad_Press.Left:
                            animals[3].hit = true;
                            animals[3].counter = 20;
                            animals[3].DisplayColor = Color.Blue;
                            sounds.PlayCue(animals[3].sound_cue);
                            break;
                        default:
                            break;

                    }
                    // Add new sound to sequence list
                    PadSequence.Add(PadPress);                    
                    // Resetting indexer makes the next replay start from the first element.
                    // numhits grows together with PadSequence.Count.
                    indexer = 0;
                    numhits++;

                    // The turn passes to the other player. Example: Player 1 adds Up, then Player
                    // 2 replays Up and adds Left, then Player 1 must replay Up, Left.
                    if (GameState == Game_State.Player1End)
                        GameState = Game_State.Player2Turn;
                    else if (GameState == Game_State.Player2End)
                        GameState = Game_State.Player1Turn;
                }
            }

            // Check for Start Button from either Player
            if ((padState1.Buttons.Start == ButtonState.Pressed ||
                padState2.Buttons.Start == ButtonState.Pressed) &&
                (GameState == Game_State.Player2Loss ||
                GameState == Game_State.Player1Loss))
            {
                // GameOver has already emptied the sequence, so the new match starts with Player 1
                // adding to an empty list.
                GameState = Game_State.Player1End;
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing every frame removes the sprites and text drawn in the previous frame.
            graphics.GraphicsDevice.Clear(Color.DarkBlue);

            spriteBatch.Begin();


            // Highlights run down here rather than in Update, so their length is counted in drawn
            // frames.
            for (int i =0; i<numAnimals; i ++)
            {
                if (animals[i].hit  == true)
                {
                    animals[i].counter--;
                    if (animals[i].counter <= 0)
                    {
                        animals[i].hit = false;
                        animals[i].DisplayColor = Color.White;
                    }
                }
                // A White tint draws the texture with its own colours. Green, Red or Blue tint it
                // while a highlight is active.
                spriteBatch.Draw(animals[i].SpriteTexture, animals[i].SpriteRectangle, animals[i].DisplayColor);
            }
            
            // Check if gameover
            if (GameState == Game_State.Player1Loss || GameState == Game_State.Player2Loss)
            {
                // Alpha 20 out of 255 is faint, so the ten stacked copies below build a soft dark
                // trail.
                Color shadowColor = new Color(0, 0, 0, 20);
                string winner;

                // Player2Loss means player 2 made the mistake, so player 1 is named the winner.
                if (GameState == Game_State.Player2Loss)    winner = "Player 1";
                else                                        winner = "Player 2";

                string shadowString = "Mistake! " + winner + " Wins!";
                string shadowString2 = "Press *start* for another match.";

                // Each line is centred by subtracting half its measured width from the centre x.
                // The two lines sit 25 pixels above and below the centre. Example: with a centre x
                // of 400 and a width of 200, the line starts at x 300.
                Vector2 ShadowStringPos = new Vector2(
                    (ScreenXmax + ScreenXmin) / 2 - font.MeasureString(shadowString).X / 2,
                    (ScreenYmax + ScreenYmin) / 2 - 25
                     );
                Vector2 ShadowStringPos2 = new Vector2(
                    (ScreenXmax + ScreenXmin) / 2 - font.MeasureString(shadowString2).X / 2,
                    (ScreenYmax + ScreenYmin) / 2 + 25
                     );

                // Background
                int i = 0;
                // Each pass moves the text one pixel down and right. After 10 shadow passes and 5
                // gray passes, the final text sits 15 pixels from its start.
                while (i < 10)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos,shadowColor);
                    spriteBatch.DrawString(font, shadowString2, ShadowStringPos2, shadowColor);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    ShadowStringPos2.X += 1;
                    ShadowStringPos2.Y += 1;
                    i++;
                }
                i = 0;
                while (i < 5)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos, Color.Gray);
                    spriteBatch.DrawString(font, shadowString2, ShadowStringPos2, Color.Gray);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    ShadowStringPos2.X += 1;
                    ShadowStringPos2.Y += 1;
                    i++;
                }

                // The final copies are drawn last, so they appear on top of the gray and shadow
                // layers.
                spriteBatch.DrawString(font, shadowString, ShadowStringPos, Color.White);
                spriteBatch.DrawString(font, shadowString2, ShadowStringPos2, Color.Silver);

            }
            else if (GameState == Game_State.Player1End ||
                        GameState == Game_State.Player2End)
            {
                string shadowString = "Add new sound!";

                // The text is centred horizontally at the screen centre height. The same stepped
                // shadow draws it from 15 pixels up-left of where the Silver copy ends.
                Vector2 ShadowStringPos = new Vector2(
                    (ScreenXmax + ScreenXmin) / 2 - font.MeasureString(shadowString).X / 2,
                    (ScreenYmax + ScreenYmin) / 2
                     );
                Vector2 ShadowStringPos2 = new Vector2(
                    (ScreenXmax + ScreenXmin) / 2 - font.MeasureString(shadowString).X / 2,
                    (ScreenYmax + ScreenYmin) / 2
                     );
                Color shadowColor = new Color(0, 0, 0, 20);

                // Background
                int i = 0;
                // Only ShadowStringPos2 is drawn in this branch.
                while (i < 10)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos2, shadowColor);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    ShadowStringPos2.X += 1;
                    ShadowStringPos2.Y += 1;
                    i++;
                }
                i = 0;
                while (i < 5)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos2, Color.Gray);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    ShadowStringPos2.X += 1;
                    ShadowStringPos2.Y += 1;
                    i++;
                }
                // The Silver copy lands 15 pixels down and right of the starting point.
                spriteBatch.DrawString(font, shadowString, ShadowStringPos2, Color.Silver);

            }else if (GameState == Game_State.Player1Turn ||
                      GameState == Game_State.Player2Turn)
            {
                Vector2 ShadowStringPos;
                Color shadowColor = new Color(0, 0, 0, 20);
                string player;

                if (GameState == Game_State.Player1Turn) player = "Player 1";
                else player = "Player 2";

                string shadowString = player + " is up!";

                // The text is centred on the screen, like the other state messages, and uses the
                // same 10 shadow passes, 5 gray passes and one top copy.
                ShadowStringPos = new Vector2(
                    (ScreenXmax + ScreenXmin) / 2 - font.MeasureString(shadowString).X / 2,
                    (ScreenYmax + ScreenYmin) / 2
                     );

                // Background
                int i = 0;
                while (i < 10)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos, shadowColor);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    i++;
                }
                i = 0;
                while (i < 5)
                {
                    spriteBatch.DrawString(font, shadowString, ShadowStringPos, Color.Gray);
                    ShadowStringPos.X += 1;
                    ShadowStringPos.Y += 1;
                    i++;
                }

                spriteBatch.DrawString(font, shadowString, ShadowStringPos, Color.White);
            }
            
            Vector2 FooterPos;
            // The title starts 125 pixels left of ScreenXmin and 50 pixels below ScreenYmax. With
            // the example bounds that is (25,500).
            FooterPos = new Vector2(
                ScreenXmin - 125, ScreenYmax + 50
                );
            spriteBatch.DrawString(font2, "Sound Sequence Example Game", FooterPos, Color.Silver);

            // Subtracting the measured width makes the credit end 125 pixels right of ScreenXmax,
            // so it is right-aligned. With the example bounds it ends at x 775.
            FooterPos = new Vector2(
                ScreenXmax + 125 - font2.MeasureString("By GARSADEX").X, ScreenYmax + 50
                );

            spriteBatch.DrawString(font2, "By GARSADEX", FooterPos, Color.Silver);




            spriteBatch.End();

        }

        /// <summary>
        /// The method is static, so it reads the static soundtrack field. MediaPlayer.Volume runs
        /// from 0 to 1, so 0.75 is three quarters of full volume.
        /// </summary>
        public static void PlaySoundTrack()
        {
            MediaPlayer.Volume = 0.75f;
            MediaPlayer.Play(soundtrack);
        }
        /// <summary>
        /// Appends one random press using the same index order as animals: 0 is Up, 1 is Right, 2
        /// is Down and 3 is Left. numhits is not changed here.
        /// </summary>
        public void AddToSequence()
        {
            Random rng = new Random();

            // Next(numAnimals) returns 0 to 3, so each value maps to one of the four buttons and
            // the default branch is never reached.
            switch (rng.Next(numAnimals))
            {
                case 0: // Cat
                    PadSequence.Add(Pad_Press.Up);
                    break;
                case 1: // Cow
                    PadSequence.Add(Pad_Press.Right);
                    break;
                case 2: // Frog
                    PadSequence.Add(Pad_Press.Down);
                    break;
                case 3: // Parrot
                    PadSequence.Add(Pad_Press.Left);
                    break;
                default: break;
            }
            
        }

        /// <summary>
        /// Clears the sequence and both counters so the next match starts empty. It must run while
        /// GameState is still a Turn state, because the Turn state decides which Loss state is
        /// recorded.
        /// </summary>
        public void GameOver()
        {
            indexer = 0;
            numhits = 0;
            PadSequence.Clear();
            if (GameState == Game_State.Player1Turn)
                GameState = Game_State.Player1Loss;
            else if (GameState == Game_State.Player2Turn)
                GameState = Game_State.Player2Loss;

        }
    }
}
