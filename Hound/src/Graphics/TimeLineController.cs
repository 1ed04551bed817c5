/*
 * Animates a node from a list of timed keyframes. As the node's controller, it is called during
 * the node's update with the node's m_Absolute. It first copies the node's local values into that
 * command, then finds the keys around the node's play time and overwrites the values they set. It
 * either holds the earlier key or blends two keys linearly. Keys must be in ascending time order,
 * and the list must not be empty when Update runs, because the last element's time is read as the
 * end. Keys can also switch sprite parts or frames and set visibility, enable and priority
 * directly on the node.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{


    //キーフレーム
    public class KeyFrame
    {
        /// <summary>
        /// Chosen on the later of the two keys around the current time, and it decides how the span
        /// leading up to that key is filled.
        /// </summary>
        public Interpolation Interpolation;//補間タイプ
        /// <summary>
        /// Compared directly with the node's play time, in the same units.
        /// </summary>
        public uint Time;//0以上である必要があり
        /// <summary>
        /// Commands are applied in list order, so a later command of the same type wins.
        /// </summary>
        public List<KeyFrameCommand> Commands = new List<KeyFrameCommand>();

        //コンストラクタ
        public KeyFrame()
        {
        }

        //パーツ変更アニメキーフレーム作成
        public static void CreatePartChangeAnime(ref KeyFrame key, uint time, uint index)
        {
            // Fills an existing key: it sets the time, makes it a step key and appends one Parts
            // command, keeping any commands already there.
            key.Time = time;
            key.Interpolation = Interpolation.None;

            //パーツをコマンドに追加;
            KeyFrameCommand comm = new KeyFrameCommand();
            comm.Type = KeyFrameCommandType.Parts;
            comm.Uintvalue = index;
            key.Commands.Add(comm);

        }
    }

    //スプライトコントローラ・TimeLineコントローラ
    public class TimeLineController : ISpriteController
    {
        private bool m_isLoop;
        private List<KeyFrame> m_keyFrames;

        //初期化
        public TimeLineController()
        {
            Reset();
        }

        //パラメータ初期化
        public void Reset()
        {
            // A new empty list replaces the old one, so keys must be added before the next Update.
            m_keyFrames = new List<KeyFrame>();
            m_isLoop = false;
        }

        //更新ビヘイビアー
        //主のパラメータでCommandが上書きされる！！！
        public void Update(SpriteNode pTarget, GameTime gametimer, SpriteCommand command)
        {
            //制御対象のスプライトの主パラメータを一覧して、コマンドに入れる
            command.Position = pTarget.GetPosition();
            command.Scale = pTarget.GetScale();
            command.Rotation = pTarget.GetAngle();
            command.LayerDepth = pTarget.GetPriority();
            command.Origin = pTarget.GetOrigin();
            command.Color = pTarget.GetColor();

            //キーフレームの終了時間
            uint endTime = m_keyFrames[m_keyFrames.Count - 1].Time;
            //制御対象のスプライトの実時間
            uint nowTime = pTarget.GetPlayTime();

            //ループ再生の場合のテンポラリを作成
            if (m_isLoop == true)
            {
                // When time is an exact multiple of endTime it wraps to 0 and shows the first
                // keyframe; a timeline whose last key is at 0 stays at 0.
                nowTime = (endTime == 0) ? 0 : pTarget.GetPlayTime() % endTime;
            }

            // Example for a loop whose last key is at 20: a play time of 25 becomes 5. Playing is
            // set true on every call and cleared only when a non-looping timeline has passed its
            // last key.
            pTarget.SetIsPlay(true);
            // Time 0 uses the first key as it is, without searching or blending.
            if (nowTime == 0)
            {
                GetTransformNormal(m_keyFrames[0], pTarget, command);
            }
            else if (nowTime > endTime)
            {
                // Past the end of a non-looping timeline the last key holds; a looping timeline
                // never gets here, since the modulo stays below the end time.
                GetTransformNormal(m_keyFrames[m_keyFrames.Count - 1], pTarget, command);
                pTarget.SetIsPlay(false);
            }
            else
            {
                /*
                 * 前のキーフレーム-現在時間 / 前のキーフレーム-次のキーフレーム
                 * =
                 * ベクトル割合
                 * */

                //キーフレームを周回して...時間をみて次のフレームを探してるよ・・
                uint pre = 0;
                uint next = 0;
                // With keys at 0, 10 and 20 and time 15, pre ends at 1 and next at 2. Before the
                // first key's time both stay 0. At exactly the end time no key is later, so next
                // stays 0 and pre is the last key.
                for (int i = 0; i < m_keyFrames.Count; ++i)
                {
                    //次のキーフレーム時間を
                    uint time = m_keyFrames[i].Time;
                    if (time > nowTime)
                    {
                        //この時間が今の時間より後になったら、
                        //その時点のインデックスを保存
                        next = (uint)i;
                        break;
                    }
                    pre = (uint)i;
                }

                //前のキーフレーム-次のキーフレームのベクトル
                float dot1 = (float)m_keyFrames[(int)pre].Time;
                float dot2 = (float)m_keyFrames[(int)next].Time;

                //現在の座標を算出
                float currentTime = (dot1 - (float)nowTime);
                float currentFrame = (dot1 - dot2);
                // Both differences are negative, so param is the fraction of the way from pre to
                // next: (10 - 15) / (10 - 20) = 0.5.
                float param = currentTime / currentFrame;

                // The blending kind comes from the later key, next.
                switch (m_keyFrames[(int)next].Interpolation)
                {
                    case Interpolation.None:
                        // None holds the earlier key until the next key's time is reached, giving
                        // a step change.
                        GetTransformNormal(m_keyFrames[(int)pre], pTarget, command);
                        break;
                    case Interpolation.Liner:
                        // pre equals next before the first key's time; then the first key's values
                        // are used without blending.
                        if (pre == next)
                        {
                            GetTransformNormal(m_keyFrames[(int)pre], pTarget, command);
                        }
                        else
                        {
                            //線形補間
                            GetTransformLiner(m_keyFrames[(int)pre], m_keyFrames[(int)next], pTarget, command, param);
                        }
                        break;
                    case Interpolation.Spline:
                        if (pre == next)
                        {
                            GetTransformNormal(m_keyFrames[(int)pre], pTarget, command);
                        }
                        else
                        {
                        }
                        break;
                }
            }
        }

        //ループするかどうか
        public void SetLoop(bool value)
        {
            m_isLoop = value;
        }
        public bool GetLoop()
        {
            return m_isLoop;
        }

        //キーフレームの追加
        public void AddKeyFrame(KeyFrame keyframe)
        {
            // Keys are appended as given and not sorted, so they must be added in ascending time
            // order.
            m_keyFrames.Add(keyframe);
        }

        public void ClearKeyFrame()
        {
            m_keyFrames.Clear();
        }

        //Normal
        protected void GetTransformNormal(KeyFrame key, SpriteNode pTarget, SpriteCommand command)
        {
            // Alpha starts at 1, so a key without an Alpha command leaves the color's alpha as it
            // was.
            float alpha = 1.0f;
            foreach (KeyFrameCommand comm in key.Commands)
            {
                switch (comm.Type)
                {
                    case KeyFrameCommandType.Position:
                        command.Position = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Angle:
                        command.Rotation = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Scale:
                        command.Scale = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Origin:
                        command.Origin = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Alpha:
                        alpha = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Color:
                        command.Color = comm.Colorvalue;
                        break;
                    case KeyFrameCommandType.Visible:
                        // Visible, Enable and Priority go to the node's own fields, not to the
                        // command, so a new priority reaches the command at the next update.
                        pTarget.SetVisible(comm.Booleanvalue);
                        break;
                    case KeyFrameCommandType.Enable:
                        // internalUpdate runs the controller before checking m_Enable, so Enable
                        // false takes effect in the same frame and stops the node's play time from
                        // advancing.
                        pTarget.SetEnable(comm.Booleanvalue);
                        break;
                    case KeyFrameCommandType.Priority:
                        pTarget.SetPriority((float)comm.Uintvalue);
                        break;
                    case KeyFrameCommandType.Rectangle:
                        break;
                    case KeyFrameCommandType.Event:
                        break;
                    case KeyFrameCommandType.Parts:
                        // Parts selects by index: an image node switches its sprite part, a frame
                        // node its frame, and other node types ignore it.
                        if (pTarget is SpriteImageNode)
                        {
                            SpriteImageNode texico = pTarget as SpriteImageNode;
                            texico.SetSpriteParts(comm.Uintvalue);
                        }
                        else if(pTarget is SpriteFrameNode)
                        {
                            SpriteFrameNode texico = pTarget as SpriteFrameNode;
                            texico.SetSpriteFrame(comm.Uintvalue);
                        }
                        break;
                    case KeyFrameCommandType.Effect:
                        // Effect values: 1 flips horizontally, 2 vertically, 3 both; any other
                        // value clears the flips.
                        uint val = comm.Uintvalue;
                        command.Effects = SpriteEffect.None;
                        if (val == 1) command.Effects = SpriteEffect.FlipHorizontally;
                        if (val == 2) command.Effects = SpriteEffect.FlipVertically;
                        if (val == 3) command.Effects = SpriteEffect.FlipHorizontally | SpriteEffect.FlipVertically;
                        break;

                }
            }
            // Example: an alpha channel of 255 with alpha 0.5 gives 127, the byte cast dropping
            // the fraction.
            command.Color.A = (byte)(command.Color.A * alpha);
            //最後に通ったキーフレーム時間を更新する。
            pTarget.SetLastKeyFrameTime(key.Time);
        }

        //直線補完
        protected void GetTransformLiner(KeyFrame key1, KeyFrame key2, SpriteNode pTarget, SpriteCommand command, float param)
        {
            //key1,key2はPointerのほうが早いはず、でもあとで考えよう
            Vector2 key1Position = pTarget.GetPosition();
            // Every value starts as the node's own, so a property set by only one key blends
            // between that key and the node's local value, and one set by neither stays fixed.
            Vector2 key2Position = pTarget.GetPosition();
            float key1Angle = pTarget.GetAngle();
            float key2Angle = pTarget.GetAngle();
            Vector2 key1Scale = pTarget.GetScale();
            Vector2 key2Scale = pTarget.GetScale();
            Vector2 key1Origin = pTarget.GetOrigin();
            Vector2 key2Origin = pTarget.GetOrigin();
            float key1Alpha = pTarget.GetAlpha();
            float key2Alpha = pTarget.GetAlpha();
            Color key1Color = pTarget.GetColor();
            Color key2Color = pTarget.GetColor();
            // Only key1's Visible, Enable, Priority and Parts commands are applied; key2's take
            // effect once time reaches it and it becomes the earlier key.
            foreach (KeyFrameCommand comm in key1.Commands)
            {
                switch (comm.Type)
                {
                    case KeyFrameCommandType.Position:
                        key1Position = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Angle:
                        key1Angle = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Scale:
                        key1Scale = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Origin:
                        key1Origin = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Alpha:
                        key1Alpha = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Color:
                        key1Color = comm.Colorvalue;
                        break;
                    case KeyFrameCommandType.Visible:
                        pTarget.SetVisible(comm.Booleanvalue);
                        break;
                    case KeyFrameCommandType.Enable:
                        pTarget.SetEnable(comm.Booleanvalue);
                        break;
                    case KeyFrameCommandType.Priority:
                        pTarget.SetPriority((float)comm.Uintvalue);
                        break;
                    case KeyFrameCommandType.Rectangle:
                        break;
                    case KeyFrameCommandType.Event:
                        break;
                    case KeyFrameCommandType.Parts:
                        if (pTarget is SpriteImageNode)
                        {
                            SpriteImageNode texico = pTarget as SpriteImageNode;
                            texico.SetSpriteParts(comm.Uintvalue);
                        }
                        else if(pTarget is SpriteFrameNode)
                        {
                            SpriteFrameNode texico = pTarget as SpriteFrameNode;
                            texico.SetSpriteFrame(comm.Uintvalue);
                        }
                        break;
                }
            }
            // Neither loop reads Effect commands, so flips keep whatever the command held on
            // entry.
            foreach (KeyFrameCommand comm in key2.Commands)
            {
                switch (comm.Type)
                {
                    case KeyFrameCommandType.Position:
                        key2Position = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Angle:
                        key2Angle = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Scale:
                        key2Scale = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Origin:
                        key2Origin = comm.Vectorvalue;
                        break;
                    case KeyFrameCommandType.Alpha:
                        key2Alpha = comm.Floatvalue;
                        break;
                    case KeyFrameCommandType.Color:
                        key2Color = comm.Colorvalue;
                        break;
                    case KeyFrameCommandType.Rectangle:
                        break;
                }
            }
            float alpha = 1.0f;

            //補完
            command.Position = key1Position.Lerp(key2Position, param);
            command.Scale = key1Scale.Lerp(key2Scale, param);
            command.Rotation = MathHelper.Lerp(key1Angle, key2Angle, param);
            command.Origin = key1Origin.Lerp(key2Origin, param);
            alpha = MathHelper.Lerp(key1Alpha, key2Alpha, param);
            // Red, green and blue blend between the two keys' colors; for example, red going from
            // 0 to 255 at param 0.5 gives 127.
            command.Color.R = (byte)MathHelper.Lerp((int)key1Color.R, (int)key2Color.R, param);
            command.Color.G = (byte)MathHelper.Lerp((int)key1Color.G, (int)key2Color.G, param);
            command.Color.B = (byte)MathHelper.Lerp((int)key1Color.B, (int)key2Color.B, param);
            // The alpha channel is not blended between Color commands. The command's own alpha,
            // taken from the node's color, is scaled by the blended alpha, so alpha going from 1
            // to 0 at param 0.25 gives 0.75 and turns 255 into 191.
            command.Color.A = (byte)(command.Color.A * alpha);
            //最後に通ったキーフレーム時間を更新する。
            pTarget.SetLastKeyFrameTime(key1.Time);
        }
    }

}
