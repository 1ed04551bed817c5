/*
 * Shows a dimmed modal panel with a board, a label picked by Argument.type, an OK button and three
 * stamp slots, and lets the player reassign each slot through a DIALOG_CHANGESTAMP sub-scene. The
 * caller fills Argument() before the first Update. Update then builds the UI once in state 0,
 * polls the buttons in state 1, and in state 2 waits on the sub-scene's Result(). Slot values are
 * indexes into Argument.opens. GetImage turns a slot into an asset id and loads it through
 * ModCache, and SetIcon reloads the slot images after any change. Pressing OK only sets Result()
 * to 1 for the caller to read.
 */
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public class DialogSelectStamp : SceneBase
    {
        /// <summary>
        /// Loads the stamp images for this scene, and is unloaded against m_UIParent in both
        /// Initialize and Destroy.
        /// </summary>
        ModCache m_Mods = null;
        /// <summary>
        /// Set to this in Initialize, so Initialize must run before the first Update, which hands
        /// it to every button Reset and GetImage call.
        /// </summary>
        SceneBase m_UIParent = null;
        Panel m_UIScene = null;
        ImageBox m_UIBack = null;
        ImageBox m_UILabel = null;
        ImageButtonView m_UIButtonOK = null;
        ImageButtonView m_UIStamp1 = null;
        ImageButtonView m_UIStamp2 = null;
        ImageButtonView m_UIStamp3 = null;

        /// <summary>
        /// Both input and output: the caller sets it before the first Update, and the select fields
        /// are rewritten as slots change, so the caller can read the final choices once Result() is
        /// 1.
        /// </summary>
        public class DialogSelectStampArgument
        {
                public int type;         //設定する種類
                /// <summary>
                /// Index into opens for this slot, or a negative value for an empty slot, which
                /// shows the type's default image.
                /// </summary>
                public int select1;
                public int select2;
                public int select3;
                public int[] opens;      //入手しているマスタお気に入り
                public DialogSelectStampArgument()
                {
                }
        };

        DialogSelectStampArgument m_Argument = new DialogSelectStampArgument();

        public DialogSelectStampArgument Argument() { return m_Argument; }

        /// <summary>
        /// 0 while the dialog is open; Update sets 1 when OK is pressed, and no other value is set
        /// here.
        /// </summary>
        int m_Result = 0;
        public int Result() { return m_Result; }

        /// <summary>
        /// 0 means the UI is not built yet, 1 means waiting for a button, and 2 means the
        /// change-stamp sub-scene is open.
        /// </summary>
        int m_State = 0;
        /// <summary>
        /// The slot (1 to 3) being edited by the open sub-scene; state 2 reads it to pick which
        /// select field receives the answer.
        /// </summary>
        int m_Select = 0;

        /// <summary>
        /// Passed unchanged to CallScene and ExitScene, and nothing in this class assigns it.
        /// </summary>
        GL10 g = null;

        public DialogSelectStamp(GameBase game)
        : base(game)
        {
                m_Mods = new ModCache();

        }
        /// <summary>
        /// Resets the state so the next Update rebuilds the panel; m_Argument and its choices are
        /// kept.
        /// </summary>
        public override void Initialize()
        {
                m_Result = 0;
                m_State = 0;
                m_Select = 0;
                m_UIParent = this;
                m_Mods.Unload(m_UIParent);
        }

        /// <summary>
        /// Expects Update to have built the panel, because m_UIScene is used here without a null
        /// check.
        /// </summary>
        public override void Destroy()
        {
                Main().GetLayout().RemoveChild(m_UIScene);
                m_UIScene.Dispose();
                m_UIScene = null;
                m_UIBack = null;
                m_UILabel = null;
                m_UIButtonOK = null;
                m_UIStamp1 = null;
                m_UIStamp2 = null;
                m_UIStamp3 = null;

                m_Mods.Unload(m_UIParent);
                m_UIParent = null;
        }

        public override void Update(int elapsedtime)
        {

                if (m_State == 0)
                {
                        // Moving to state 1 at once makes the build run only on the first frame.
                        m_State = 1;
                        m_UIScene = PSMUIView(Game().GetLayout());
                        // Translucent black at alpha 0.75, which dims the screen behind the
                        // dialog.
                        m_UIScene.BackgroundColor = new UIColor(0, 0, 0, 0.75f);
                        m_UIBack = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 39, 354, 562, 251));
                        m_UIBack.Image = Data().BmpBoard1;
                        m_UIBack.ImageScaleType = ImageScaleType.Stretch;
                        m_UILabel = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 60, 370, 160, 60));
                        // A type other than 0 or 1 leaves the label without an image.
                        if (m_Argument.type == 0)
                        {
                                m_UILabel.Image = Data().BmpLabel[0];
                        }
                        else if (m_Argument.type == 1)
                        {
                                m_UILabel.Image = Data().BmpLabel[1];
                        }
                        m_UILabel.ImageScaleType = ImageScaleType.Stretch;
                        //決定ボタン
                        m_UIButtonOK = new ImageButtonView();
                        m_UIButtonOK.Reset(m_UIParent, m_UIScene, Data().BmpButton[1], Data().BmpButtonMask, new Rectangle(250, 530, 136, 52));
                        m_UIButtonOK.TouchActive(true);
                        //スタンプ１
                        m_UIStamp1 = new ImageButtonView();
                        // GetImage picks the slot's current image, so the slots open showing the
                        // caller's choices.
                        m_UIStamp1.Reset(m_UIParent, m_UIScene, GetImage(m_UIParent, 1), Data().BmpStampMask, new Rectangle(350, 390, 200, 40));
                        m_UIStamp1.TouchActive(true);
                        //スタンプ２
                        m_UIStamp2 = new ImageButtonView();
                        m_UIStamp2.Reset(m_UIParent, m_UIScene, GetImage(m_UIParent, 2), Data().BmpStampMask, new Rectangle(90, 460, 200, 40));
                        m_UIStamp2.TouchActive(true);
                        //スタンプ３
                        m_UIStamp3 = new ImageButtonView();
                        m_UIStamp3.Reset(m_UIParent, m_UIScene, GetImage(m_UIParent, 3), Data().BmpStampMask, new Rectangle(350, 460, 200, 40));
                        m_UIStamp3.TouchActive(true);
                }
                else
                {

                        DialogChangeStamp dialogstamp = null;
                        if (m_State == 1)
                        {
                                dialogstamp = null;
                                // Checked in the order OK, then slots 1, 2 and 3, and only the
                                // first button that reports an event is handled each frame. OK
                                // leaves the state at 1.
                                if (m_UIButtonOK != null && m_UIButtonOK.OnEvented() )
                                {
                                        m_Result = 1;
                                }
                                else if (m_UIStamp1 != null && m_UIStamp1.OnEvented() )
                                {
                                        m_Select = 1;
                                        m_State = 2;
                                        // The chooser must be called before SubScene(CalterexTypes.DIALOG_CHANGESTAMP) is read.
                                        // Its arguments are set after the call but before its
                                        // first Update.
                                        SceneManager().CallScene(g , CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp = (DialogChangeStamp)SceneManager().SubScene(CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp.Argument().type = m_Argument.type;
                                        // The sub-scene gets this slot's current index and the
                                        // list of owned entries, and returns its choice in its own
                                        // Argument().select.
                                        dialogstamp.Argument().select = m_Argument.select1;
                                        dialogstamp.Argument().opens = m_Argument.opens;
                                }
                                else if (m_UIStamp2 != null && m_UIStamp2.OnEvented() )
                                {
                                        m_Select = 2;
                                        m_State = 2;
                                        SceneManager().CallScene(g , CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp = (DialogChangeStamp)SceneManager().SubScene(CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp.Argument().type = m_Argument.type;
                                        dialogstamp.Argument().select = m_Argument.select2;
                                        dialogstamp.Argument().opens = m_Argument.opens;
                                }
                                else if (m_UIStamp3 != null && m_UIStamp3.OnEvented() )
                                {
                                        m_Select = 3;
                                        m_State = 2;
                                        SceneManager().CallScene(g , CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp = (DialogChangeStamp)SceneManager().SubScene(CalterexTypes.DIALOG_CHANGESTAMP);
                                        dialogstamp.Argument().type = m_Argument.type;
                                        dialogstamp.Argument().select = m_Argument.select3;
                                        dialogstamp.Argument().opens = m_Argument.opens;
                                }
                        }
                        else if (m_State == 2)
                        {
                                dialogstamp = null;
                                // Read on every frame while open. Result 1 takes the choice, 2
                                // closes with no change, 3 clears the slot, and any other value
                                // keeps waiting.
                                dialogstamp = (DialogChangeStamp)SceneManager().SubScene(CalterexTypes.DIALOG_CHANGESTAMP);
                                if (dialogstamp.Result() == 1)
                                {
                                        if (m_Select == 1)
                                        {
                                                m_Argument.select1 = dialogstamp.Argument().select;
                                        }
                                        else if (m_Select == 2)
                                        {
                                                m_Argument.select2 = dialogstamp.Argument().select;
                                        }
                                        else if (m_Select == 3)
                                        {
                                                m_Argument.select3 = dialogstamp.Argument().select;
                                        }
                                        // Stores the index again and refreshes the slot images,
                                        // then the sub-scene is closed and polling resumes in
                                        // state 1.
                                        SetIcon(m_Select, dialogstamp.Argument().select);
                                        SceneManager().ExitScene(g, CalterexTypes.DIALOG_CHANGESTAMP);
                                        m_State = 1;
                                }
                                if (dialogstamp.Result() == 2)
                                {
                                        SceneManager().ExitScene(g, CalterexTypes.DIALOG_CHANGESTAMP);
                                        m_State = 1;
                                }
                                // Setting the slot to -1 makes GetImage fall back to the default
                                // id for the type.
                                if (dialogstamp.Result() == 3)
                                {
                                        if (m_Select == 1)
                                        {
                                                m_Argument.select1 = -1;
                                        }
                                        else if (m_Select == 2)
                                        {
                                                m_Argument.select2 = -1;
                                        }
                                        else if (m_Select == 3)
                                        {
                                                m_Argument.select3 = -1;
                                        }
                                        SetIcon(m_Select, -1);
                                        SceneManager().ExitScene(g, CalterexTypes.DIALOG_CHANGESTAMP);
                                        m_State = 1;
                                }
                        }
                }
        }

        public void Resume()
        {
        }

        public void Pause()
        {
        }

        /// <summary>
        /// Returns a slot's image: type 0 defaults to id 1 and type 1 to id 401, and a filled slot
        /// uses opens[selectN] instead. For example, select2 = 3 with opens = {5, 9, 12, 20} gives
        /// id 20, which is loaded as LoadChanges(scene, 4, 20). Any other type returns null. A
        /// filled slot's index must be below opens.Length.
        /// </summary>
        private ImageAsset GetImage(SceneBase scene , int select)
        {
                int id ;
                if (m_Argument.type == 0)
                {
                        id = 1;
                        if (select == 1 && m_Argument.select1 >= 0) id = m_Argument.opens[m_Argument.select1];
                        if (select == 2 && m_Argument.select2 >= 0) id = m_Argument.opens[m_Argument.select2];
                        if (select == 3 && m_Argument.select3 >= 0) id = m_Argument.opens[m_Argument.select3];
                        return m_Mods.LoadChanges(scene, 4, id);
                }
                else if (m_Argument.type == 1)
                {
                        id = 401;
                        if (select == 1 && m_Argument.select1 >= 0) id = m_Argument.opens[m_Argument.select1];
                        if (select == 2 && m_Argument.select2 >= 0) id = m_Argument.opens[m_Argument.select2];
                        if (select == 3 && m_Argument.select3 >= 0) id = m_Argument.opens[m_Argument.select3];
                        return m_Mods.LoadChanges(scene, 4, id);
                }
                return null;
        }

        /// <summary>
        /// Writes icon into slot 1, 2 or 3 (any other value changes no field), then reloads the
        /// images of all built slots, not only the changed one.
        /// </summary>
        private void SetIcon(int select , int icon)
        {
                if (select == 1) 
                        m_Argument.select1 = icon;
                if (select == 2) 
                        m_Argument.select2 = icon;
                if (select == 3) 
                        m_Argument.select3 = icon;

                if (m_UIStamp1 != null)
                {
                        m_UIStamp1.SetImage(GetImage(m_UIParent , 1));
                }
                if (m_UIStamp2 != null)
                {
                        m_UIStamp2.SetImage(GetImage(m_UIParent, 2));
                }
                if (m_UIStamp3 != null)
                {
                        m_UIStamp3.SetImage(GetImage(m_UIParent, 3));
                }
        }
}
}
