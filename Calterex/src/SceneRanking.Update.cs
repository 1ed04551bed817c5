/*
 * Runs the ranking screen as a state machine on m_State, with m_Cnt as the step inside each state.
 * STATE_CONNECT starts a network ranking request for the current m_Mode and polls it. Success
 * stores the player's own entry and the ranker list and moves to STATE_RANKING, and failure moves
 * to STATE_ERROR. STATE_RANKING builds the UI rows, then polls the per-row info buttons, which
 * fetch and show a ranker's user info, and the sprite buttons, which either leave for the mode
 * screen or switch the ranking mode and reconnect. STATE_ERROR shows a connection-error dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public partial class SceneRanking : SceneBase
    {
        GL10 g = null;
        public SceneRanking(GameBase game) : base(game)
        {
            // The cache is created in the constructor and not in Initialize, so the same instance
            // is used across Initialize and Destroy, both of which call Unload on it.
            m_Mods = new ModCache();            
        }

        public override void Initialize()
        {
            base.Initialize();

            InstanceBackGround(g);
            InstanceLabo(g);

            m_SprBatch = new SpriteBatch();
            // Slots 0 and 1 share a position, and slots 2 and 3 share another, so each font sprite
            // sits over its label. Slot 3 is the one swapped when the mode changes.
            m_SprLogo = new SpriteObjEX[5];
            m_SprButton = new SpriteButton[2];

            m_SprLogo[0] = new SpriteObjEX();
            m_SprLogo[0].Reset(Data().SpdLabel[1]);
            m_SprLogo[0].Position = new Vector2(320.0f, 50.0f);
            m_SprLogo[1] = new SpriteObjEX();
            m_SprLogo[1].Reset(Data().SpdFont[42]);
            m_SprLogo[1].Position = m_SprLogo[0].Position;
            m_SprLogo[2] = new SpriteObjEX();
            m_SprLogo[2].Reset(Data().SpdLabel[2]);
            m_SprLogo[2].Position = new Vector2(320.0f, 150.0f);
            m_SprLogo[3] = new SpriteObjEX();
            m_SprLogo[3].Reset(Data().SpdFont[38]);
            m_SprLogo[3].Position = m_SprLogo[2].Position;
            m_SprLogo[4] = new SpriteObjEX();
            m_SprLogo[4].Reset(Data().SpdBoard[1]);
            m_SprLogo[4].Origin = new Vector2(0.0f ,0.0f);
            m_SprLogo[4].Source = new Rectangle(m_SprLogo[4].Source.X,m_SprLogo[4].Source.Y,m_SprLogo[4].Source.Width,m_SprLogo[4].Source.Y + 440.0f);
            m_SprLogo[4].Position = new Vector2(20.0f,300.0f);

            m_SprButton[0] = new SpriteButton();
            m_SprButton[0].Reset(Data().SpdButton[1]);
            m_SprButton[0].Position(new Vector2(70.0f, 80.0f));
            m_SprButton[0].Reserve(new Vector2(20.0f, 20.0f));
            m_SprButton[1] = new SpriteButton();
            // Button 1 switches between the two ranking modes. It starts with SpdFont[49], which
            // matches m_Mode 0, and UpdateRanking swaps it with 48 on each press.
            m_SprButton[1].Reset(Data().SpdButton[2],Data().SpdFont[49]);
            m_SprButton[1].Position(new Vector2(550.0f, 770.0f));
            m_SprButton[1].Reserve(new Vector2(0.0f,50.0f));

            AddChild(m_SprBatch);
            m_SprBatch.Add(m_SprLogo);
            m_SprBatch.Add(m_SprButton);

            //----------------------------
            // モデル初期化
            //----------------------------
            m_UIParent = this;
            // Null widget fields mark that no ranking rows exist yet. UpdateRanking and Destroy
            // check m_UIScene before tearing anything down.
            m_UIScene = null;
            m_UIScrlPanel = null;
            m_UIScrlInner = null;
            m_UIUserInfo = null;
            m_MyRank = null;
            m_Rankers = null;
            m_Mode = 0;
            m_Info = 0;
            // Starting in STATE_CONNECT at step 0 makes the first Update send the ranking request
            // for mode 0.
            m_State = STATE_CONNECT;
            m_Cnt = 0;
            // Unload is called for m_UIParent before any row loads icons through the cache.
            m_Mods.Unload(m_UIParent);

            //----------------------------
            // BGM関連
            //----------------------------
            Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu,true);
        }

        public override void Destroy()
        {
            RemoveChild(m_SprBatch, true);
            m_SprBatch.Clear();
            m_SprBatch = null;
            m_SprLogo = null;
            m_SprButton = null;

            // Widgets exist only after UpdateRanking has built them, while the sprite batch exists
            // from Initialize on.
            if (m_UIScene != null)
            {
                // Every ranking row hangs under m_UIScene, so removing and disposing it covers
                // them all, and the child references are then cleared.
                Main().GetLayout().RemoveChild(m_UIScene);
                m_UIScene.Dispose();
                m_UIScene = null;
                m_UIScrlPanel = null;
                m_UIScrlInner = null;
                m_UIUserInfo = null;
            }

            m_MyRank = null;
            m_Rankers = null;

            // Unload runs while m_UIParent is still set, because it is passed as the key; clearing
            // it first would pass null.
            m_Mods.Unload(m_UIParent);
            m_UIParent = null;
        }

        public override void Update(int elapsedtime)
        {
            // Any other m_State value makes Update do nothing for that frame.
            switch (m_State)
            {
                case STATE_CONNECT:
                    UpdateConnect(g,elapsedtime);
                    break;
                case STATE_RANKING:
                    UpdateRanking(g,elapsedtime);
                    break;
                case STATE_ERROR:
                    UpdateError(g,elapsedtime);
                    break;
            }
        }

        /// <summary>
        /// Builds one row, 594 wide and UISCRL_HEIGHT tall, at (x, y) under parent: a background
        /// board, rank text, name, avatar and score. When myrank is true, a small RANKING1 line is
        /// drawn under the name. Otherwise a rank of 1 or more is drawn large at the left, and a
        /// rank below 1 shows no rank text. A negative index adds no info button. An index of 0 or
        /// more stores the button in m_UIUserInfo[index], so that array must already be long
        /// enough.
        /// </summary>
        void CreateRankerPanel(int index, int x, int y, ContainerWidget parent, Ranker ranker, int rank, bool myrank)
        {
            ContainerWidget panel = PSMUIView(parent, LocalScreen.Rect(this, x, y, 594.0f, UISCRL_HEIGHT));
 
            // The background is UISCRL_HEIGHT-5 tall (80 for 85), which leaves a 5-unit gap
            // between stacked rows.
            ImageBox actic = PSMUIImageView(panel, LocalScreen.Rect(this, 100.0f, 0.0f, 424.0f, UISCRL_HEIGHT-5));
            actic.Image = Data().BmpBoard7;
            actic.ImageScaleType = ImageScaleType.Stretch;
            if (myrank)
            {
                Label rankingTxt = PSMUITextView(panel, LocalScreen.Rect(this, 195.0f, 40.0f, 200.0f, 40.0f));
                rankingTxt.HorizontalAlignment = HorizontalAlignment.Left;
                rankingTxt.VerticalAlignment = VerticalAlignment.Center;
                rankingTxt.Font.Size = LocalScreen.FontSize(this,18);
                rankingTxt.TextColor = new UIColor(0.0f,0.0f,0.0f,1.0f);
                rankingTxt.Text = StringTable.GetString("RANKING1",rank);
            }else{
                if (rank >= 1)
                {
                    Label rankingTxt = PSMUITextView(panel, LocalScreen.Rect(this, 0.0f, 0.0f, 95.0f, UISCRL_HEIGHT-5));
                    rankingTxt.HorizontalAlignment = HorizontalAlignment.Right;
                    rankingTxt.VerticalAlignment = VerticalAlignment.Center;
                    rankingTxt.Font.Size = LocalScreen.FontSize(this,28);
                    rankingTxt.TextColor = new UIColor(1.0f,1.0f,1.0f,1.0f);
                    rankingTxt.Text = StringTable.GetString("RANKING2",rank);
                }
            }
            Label nameTxt = PSMUITextView(panel, LocalScreen.Rect(this, 200.0f, 3.0f, 300.0f, 40.0f));
            nameTxt.HorizontalAlignment = HorizontalAlignment.Left;
            nameTxt.VerticalAlignment = VerticalAlignment.Center;
            nameTxt.Font.Size = LocalScreen.FontSize(this,24);
            nameTxt.TextColor = new UIColor(0.0f,0.0f,0.0f,1.0f);
            nameTxt.Text = ranker.Name;

            // The icon is loaded against m_UIParent, the same key that Initialize and Destroy pass
            // to Unload.
            ImageAsset avtr = m_Mods.LoadIcon(m_UIParent,2,ranker.Icon);
            ImageBox avtricTxt = PSMUIImageView(panel, LocalScreen.Rect(this, 119.0f, 8.0f, 65.0f, 65.0f));
            avtricTxt.Image = avtr;
            avtricTxt.ImageScaleType = ImageScaleType.Stretch;

            Label valueTxt = PSMUITextView(panel, LocalScreen.Rect(this, 285.0f,40.0f, 200.0f, 40.0f));
            valueTxt.HorizontalAlignment = HorizontalAlignment.Right;
            valueTxt.VerticalAlignment = VerticalAlignment.Center;
            valueTxt.Font.Size = LocalScreen.FontSize(this,18);
            valueTxt.TextColor = new UIColor(0.0f,0.0f,0.0f,1.0f);
            // m_Mode picks the format string: RANKING3 for mode 0 and RANKING4 for mode 1. The
            // same Score field is shown in both modes.
            if (m_Mode == 0)
            {
                valueTxt.Text = StringTable.GetString("RANKING3",ranker.Score);
            }else{
                valueTxt.Text = StringTable.GetString("RANKING4",ranker.Score);
            }
            if (index >= 0)
            {
                ImageButtonView infoBtn = new ImageButtonView();
                infoBtn.Reset(this, panel, Data().BmpInfo, Data().BmpInfoMask, new Vector2(500.0f, 10.0f));
                infoBtn.TouchActive(true);
                m_UIUserInfo[index] = infoBtn;
            }
        }

        /// <summary>
        /// Step 0 runs once to start the request, and step 1 polls it every frame. Result 1 is
        /// success, 2 is failure, and any other value keeps waiting. m_Cnt goes back to 0 so the
        /// next state starts at its first step.
        /// </summary>
        void UpdateConnect(GL10 g, long elapsedtime)
        {
            SceneNetworkConnect scene = null;
            switch (m_Cnt)
            {
                case 0:
                    scene = InstanceNetworkScene(g);
                    scene.StartRanking(m_Mode);
                    m_Cnt = 1;
                    break;
                case 1:
                    scene = InstanceNetworkScene(g);
                    if (scene.GetResult() == 1)
                    {
                        // The ranking data is read before CloseNetworkScene releases the network
                        // scene.
                        m_MyRank = scene.GetRanking().myrank;
                        m_Rankers = scene.GetRanking().rankers.ToArray();
                        CloseNetworkScene(g);
                        m_State = STATE_RANKING;
                        m_Cnt = 0;
                    }
                    else if (scene.GetResult() == 2)
                    {
                        CloseNetworkScene(g);
                        m_State = STATE_ERROR;
                        m_Cnt = 0;
                    }
                    break;                
            }
        }

        /// <summary>
        /// Step 0 builds the UI and jumps straight to step 2. Step 2 polls input, step 3 starts a
        /// user-info request, and step 4 polls that request and returns to step 2 on success.
        /// </summary>
        void UpdateRanking(GL10 g, long elapsedtime)
        {
            switch (m_Cnt)
            {
                case 0:
                    m_Cnt = 1;

                    // Old widgets are left over when a mode change comes back here through
                    // STATE_CONNECT. They are torn down and collected before the new rows are
                    // built.
                    if (m_UIScene != null)
                    {
                        Main().GetLayout().RemoveChild(m_UIScene);
                        m_UIScene.Dispose();
                        m_UIScene = null;
                        m_UIScrlPanel = null;
                        m_UIScrlInner = null;
                        m_UIUserInfo = null;
                        System.GC.Collect();
                    }

                    m_UIScene = PSMUIView(Game().GetLayout());

                    // m_MyRank must be non-null here; UpdateConnect sets it on success. Its fields
                    // are copied into a new Ranker, and m_MyRank is then cleared.
                    Ranker myrank = new Ranker();
                    myrank.Rank = m_MyRank.Rank;
                    myrank.Name = m_MyRank.Name;
                    myrank.Icon = m_MyRank.Icon;
                    myrank.Score = m_MyRank.Score;
                    // The player's own row sits at (24, 210), above the scroll area that starts at
                    // y 305.
                    CreateRankerPanel(-1, 24, 210, m_UIScene, myrank, myrank.Rank, true);
                    m_MyRank = null;

                    m_UIScrlPanel = PSMUIScrollView(m_UIScene, LocalScreen.Rect(this, 24.0f, 305.0f, 594.0f, 434.0f));
                    // The inner height covers every row plus 5. With 10 rankers that is 85*10+5 =
                    // 855, taller than the 434 viewport, so the list scrolls. An empty list gives
                    // height 5 and no rows.
                    m_UIScrlInner = PSMUIView(m_UIScrlPanel, LocalScreen.Rect(this, 0.0f, 0.0f, 594.0f, UISCRL_HEIGHT * m_Rankers.Length + 5));

                    // The info button array is sized to the ranker list, so button i belongs to
                    // m_Rankers[i].
                    m_UIUserInfo = new ImageButtonView[m_Rankers.Length];
                    for ( int i = 0; i < m_Rankers.Length; i++ )
                    {
                        int rank = m_Rankers[i].Rank;
                        // Row i sits at y = i*85+5, so row 0 is at 5 and row 1 at 90, which
                        // matches the 5 added to the inner height.
                        CreateRankerPanel(i, 0, i * UISCRL_HEIGHT + 5, m_UIScrlInner, m_Rankers[i], rank, false);
                    }
                    m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

                    m_Cnt = 2;

                    break;
                case 1:
                    break;
                case 2:
                    // Info buttons are checked before the sprite buttons and return at the first
                    // hit, so one press is handled per frame. m_Info takes that ranker's ID.
                    if (m_UIUserInfo != null)
                    {
                        for (int i=0;i<m_UIUserInfo.Length;i++)
                        {
                            if (m_UIUserInfo[i] == null) continue;
                            if (m_UIUserInfo[i].OnEvented())
                            {
                                m_Info = m_Rankers[i].ID;
                                m_Cnt = 3;
                                return;
                            }
                        }
                    }
                    // Button 0 plays the OK sound and goes to SCENE_MODE. Button 1 flips m_Mode
                    // between 0 and 1, swaps the title and button labels, and returns to
                    // STATE_CONNECT, which reloads the ranking and rebuilds the rows.
                    for ( int i=0;i<m_SprButton.Length;i++ )
                    {
                        if (m_SprButton[i] == null) continue;
                        m_SprButton[i].Update(this);
                        if (m_SprButton[i].EvtRelease())
                        {
                            if (i == 0) {
                                Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
                                SceneManager().NextScene(CalterexTypes.SCENE_MODE);
                            }
                            if (i == 1)
                            {
                                if (m_Mode == 0)
                                {
                                    // Going from mode 0 to 1 shows title font 39 and button label
                                    // 48. Going back restores 38 and 49, the values set in
                                    // Initialize.
                                    m_SprLogo[3].Attach(Data().SpdFont[39]);
                                    m_SprButton[1].Attach(Data().SpdButton[2],Data().SpdFont[48]);
                                    m_Mode = 1;
                                }else{
                                    m_SprLogo[3].Attach(Data().SpdFont[38]);
                                    m_SprButton[1].Attach(Data().SpdButton[2],Data().SpdFont[49]);
                                    m_Mode = 0;
                                }
                                m_State = STATE_CONNECT;
                                m_Cnt = 0;
                            }
                        }
                    }
                    break;
                case 3:
                    // The network scene is used again, this time for the chosen ranker's info, and
                    // step 4 polls it.
                    SceneNetworkConnect scene = InstanceNetworkScene(g);
                    scene.StartUserInfo(m_Info);
                    m_Cnt = 4;
                    break;
                case 4:
                    scene = InstanceNetworkScene(g);
                    if (scene.GetResult() == 1)
                    {
                        SceneLabo labo = InstanceLabo(g);
                        // On success the labo scene shows the returned avatar data. m_Cnt returns
                        // to 2, so input polling resumes with the rows still in place.
                        labo.Show(g,scene.GetUserInfo().avtIc,scene.GetUserInfo().avt1,scene.GetUserInfo().avt2,scene.GetUserInfo().avt3);
                        CloseNetworkScene(g);
                        m_Cnt = 2;
                    }
                    else if (scene.GetResult() == 2)
                    {
                        CloseNetworkScene(g);
                        m_State = STATE_ERROR;
                        m_Cnt = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Step 0 opens the error dialog once. Step 1 polls it until its result is 1, then closes
        /// it and hands over to SceneConnectError. Any other result keeps waiting.
        /// </summary>
        private void UpdateError(GL10 g, long elapsedtime)
        {
            switch (m_Cnt)
            {
                case 0:
                    SceneManager().CallScene(g,CalterexTypes.DIALOG_CONNECTERROR);
                    m_Cnt = 1;
                    break;
                case 1:
                    DialogConnectError d = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
                    if (d.GetResult() == 1)
                    {
                        SceneManager().ExitScene(g,CalterexTypes.DIALOG_CONNECTERROR);
                        SceneConnectError(g);
                    }
                    break;
            }
        }
    }
}
