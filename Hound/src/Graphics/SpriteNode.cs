/*
 * A node in a sprite tree: it holds its own local values, a parent, children, an optional
 * controller and an animation clock, and computes m_Absolute, the final values used for drawing.
 * internalUpdate fills m_Absolute from the controller or the local values, advances the play time,
 * and calls the virtual Update, which folds in the parent's absolute position, scale and rotation.
 * It then recurses into the children, so a parent is always resolved before its children in the
 * same frame. internalDraw walks the same tree and calls the virtual Draw. SpriteLayer calls the
 * internal methods, and subclasses override Update and Draw.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    public class SpriteNode
    {
        //手本
        protected Vector2 m_Position;//位置
        protected float m_Angle;//角度
        protected Vector2 m_Scale;//拡大率
        protected Vector2 m_Origin;//回転中心
        protected float m_Alpha;//透明度
        protected Color m_Color;//カラーエフェクト

        //基本
        protected SpriteNode m_pRoot;//このノードの大元の親
        protected SpriteNode m_pParent;//親へのポインタ
        protected float m_Priority;//深度
        protected bool m_Enable;//ノードの有効フラグ
        protected bool m_Visible;//ノードの表示フラグ
        //アニメーション関連
        protected NamedFrame m_ActiveNamedFrame;//現在のアクティブ名前付きフレーム
        protected List<NamedFrame> m_NamedFrameList;//名前付きフレームリスト(連番、0スタートで、[0]は入れちゃだめってかんじね)
        protected List<SpriteNode> m_NodeList;//子ノードのリスト
        protected bool m_IsPlay;//アニメーションしているかどうか
        protected uint m_PlayTime;//アニメーションの再生時間
        protected uint m_OldTime;//アニメーションの再生時間(前のフレーム用)
        protected uint m_LastKeyFrameTime;//最後に通ったキーフレームのChecktime ただし、m_PlayTime<KeyFrame.checktimeの場合のみ。
        protected ISpriteController m_pController;//制御コントローラー、指定がなかったら、手本を参照する

        //拡大、回転、移動、色を変えると、絶対値が出ないから、変数を主とするパラメータから、最後に絶対メトリックを合わせる。
        //親から受け継いで、ユーザー調整や、アニメーション調整が入った後の最後のメトリック
        //これは継承のために再計算する必要があるから、絶対メトリック=主パラメータ+親の絶対メトリック
        //最後に継承後のコマンドは絶対のため、主メトリックは親の影響を受けないため、親の影響を受けるのは直接原因のみにしてね。
        protected SpriteCommand m_Absolute;//親を踏まえた最終的なパラメータ - 描画時に反映

        //コンストラクタ
        public SpriteNode()
        {
            m_pController = null;
            //手本
            m_Angle = 0;
            m_Scale = Vector2.One;
            m_Alpha = 1.0f;

            //基本
            m_pParent = null;
            m_Priority = 0;
            m_Enable = true;
            m_Visible = true;

            //アニメーション関連
            m_IsPlay = false;
            m_PlayTime = 0;
            m_OldTime = 0;
            // Stays at uint.MaxValue until a timeline writes the time of a key it applied.
            m_LastKeyFrameTime = uint.MaxValue;
            m_ActiveNamedFrame = null;

            //ルートのノードのポインタ
            m_pRoot = null;

            //色
            m_Color = Color.White;

            //親を踏まえた最終的なパラメータ
            m_Absolute = new SpriteCommand();

            //リスト
            m_NamedFrameList = new List<NamedFrame>();
            m_NodeList = new List<SpriteNode>();
        }

        //Reset
        public virtual void Reset()
        {
            //アニメーション関連
            m_IsPlay = true;
            // Unlike the constructor, Reset marks the node as playing. AddNode and
            // SpriteLayer.AddNode call it, so attaching a node restarts its clock at 0.
            m_PlayTime = 0;
            m_OldTime = 0;
            m_LastKeyFrameTime = uint.MaxValue;
            m_ActiveNamedFrame = null;
        }

        //複製(シリアライズシの代替リアル実行時複製のためのアレ)
        public virtual SpriteNode Clone()
        {
            // A memberwise copy keeps the node's own type and all its fields; the absolute command
            // and the child list are then made the clone's own.
            SpriteNode ret = (SpriteNode)MemberwiseClone();

            ret.m_pController = m_pController;
            ret.m_Angle = m_Angle;
            ret.m_Scale = m_Scale;
            ret.m_Alpha = m_Alpha;

            // The clone keeps this node's parent and root references but is not in that parent's
            // child list; it is attached only when passed to AddNode or a layer.
            ret.m_pParent = m_pParent;
            ret.m_Priority = m_Priority;
            ret.m_Enable = m_Enable;
            ret.m_Visible = m_Visible;

            ret.m_IsPlay = m_IsPlay;
            ret.m_PlayTime = m_PlayTime;
            ret.m_OldTime = m_OldTime;
            ret.m_LastKeyFrameTime = m_LastKeyFrameTime;
            ret.m_ActiveNamedFrame = m_ActiveNamedFrame;

            ret.m_pRoot = m_pRoot;

            ret.m_Color = m_Color;

            ret.m_Absolute = new SpriteCommand();
            // The named frame list is not renewed here, so the clone shares it with this node.
            ret.m_NodeList = new List<SpriteNode>();
            //ディープコピー
            foreach (SpriteNode node in m_NodeList)
            {
                SpriteNode work = node.Clone();
                if (work != null)
                {
                    // Each child's clone still refers to this node as its parent, so AddNode first
                    // calls RemoveNode here, which clears that reference and finds nothing to
                    // remove. AddNode then sets the clone as parent and resets the child's clock.
                    ret.AddNode(work);
                }
            }

            return ret;
        }

        //internalUpdate
        public void internalUpdate(GameTime gametimer)
        {
            // This step runs even for a disabled node, so m_Absolute keeps following the local
            // values while everything below is skipped.
            if (m_pController != null)
            {
                //コントローラーがあるとき(割り込み型UIフレームなど）コントローラーを利用してスプライトをコントロールする
                m_pController.Update(this, gametimer, m_Absolute);
            }
            else
            {
                //ない場合は、手本のパラメータを直接利用してAbsoluteをコントロールする
                m_Absolute.Position = m_Position;
                m_Absolute.Scale = m_Scale;
                m_Absolute.Rotation = m_Angle;
                m_Absolute.LayerDepth = m_Priority;
                m_Absolute.Origin = m_Origin;
                m_Absolute.Color = m_Color;
            }

            // A disabled node keeps its play time and does not update its children. The parent has
            // already run this code earlier in the same walk, so the root reaches every depth in
            // one frame.
            if (m_Enable)
            {
                //ここでルートノードのアドレスを次に伝える。っていうのは、なんか配布とかで動かなくなったから
                if (m_pParent == null) m_pRoot = this;
                else m_pRoot = m_pParent.m_pRoot;

                m_OldTime = m_PlayTime;
                m_PlayTime += (uint)gametimer.Elapsed;

                //更新
                Update(gametimer);

                //子ノードの更新
                foreach (SpriteNode node in m_NodeList)
                {
                    // Children update after this node's Update, so they read the parent's
                    // m_Absolute from this frame.
                    node.internalUpdate(gametimer);
                }

            }
        }

        //描画
        public void internalDraw(SpriteBatch sprite, GameTime gametimer)
        {
            // A disabled or hidden node skips its whole subtree, children included.
            if (m_Enable && m_Visible)
            {
                //描画
                Draw(sprite, gametimer);

                //子ノードの描画
                foreach (SpriteNode node in m_NodeList)
                {
                    node.internalDraw(sprite, gametimer);
                }
            }
        }

        //更新
        public virtual void Update(GameTime gametimer)
        {
            //親が居る場合、親のMatrixを利用してパラメータを変更する
            if (m_pParent != null)
            {
                // Only a node with a parent is changed here; a root's absolute values stay as
                // copied from its local fields or its controller.
                Matrix4 mMeMove = Matrix4.Zero;
                Matrix4 mOffsetMove = Matrix4.Zero;
                Matrix4 mOffsetOrigin = Matrix4.Zero;
                Matrix4 mAngleRotation = Matrix4.Zero;
                Matrix4 mBackMove = Matrix4.Zero;

                //自分の位置を自分のOrigin基準の位置にする行列を作成
                mMeMove = Matrix4.Translation(m_Absolute.Position.X, m_Absolute.Position.Y, 0);
                //親のOriginをOrigin基準の位置にする行列を作成
                mOffsetMove = Matrix4.Translation(-m_pParent.GetAbsoluteCommand().Position.X, -m_pParent.GetAbsoluteCommand().Position.Y, 0);
                //親を原点に戻す行列
                mOffsetOrigin = Matrix4.Translation(-m_pParent.GetAbsoluteCommand().Origin.X, -m_pParent.GetAbsoluteCommand().Origin.Y, 0);
                //回転
                mAngleRotation = Matrix4.RotationZ(m_pParent.GetAbsoluteCommand().Rotation);
                //親を戻す
                mBackMove = Matrix4.Translation(m_pParent.GetAbsoluteCommand().Position.X, m_pParent.GetAbsoluteCommand().Position.Y, 0);

                //すべてをかけて親を踏まえた位置を出す
                Matrix4 mMat = mBackMove * mAngleRotation * mOffsetOrigin * mOffsetMove * mMeMove;

                // Read right to left, the product takes the parent position p to p + c, where c is
                // this node's position so far. It then goes back to c, subtracts the parent's
                // origin, rotates by the parent's rotation and adds p again. Example with no
                // rotation and a zero origin: a parent at (100, 50) and a child at (10, 0) give
                // (110, 50).
                m_Absolute.Position = mMat.TransformPoint(m_pParent.GetAbsoluteCommand().Position);
                // Scale is multiplied by the parent's and rotation is added to it, so transforms
                // stack down the tree. Color and alpha keep the node's own values; nothing from
                // the parent's color is mixed in.
                m_Absolute.Scale *= m_pParent.GetAbsoluteCommand().Scale;
                m_Absolute.Rotation += m_pParent.GetAbsoluteCommand().Rotation;
                //alpha is color
                m_Absolute.Color.R = m_Absolute.Color.R;
                m_Absolute.Color.G = m_Absolute.Color.G;
                m_Absolute.Color.B = m_Absolute.Color.B;
                m_Absolute.Color.A = m_Absolute.Color.A;
            }
        }

        //描画コマンド・・・？ラムダ式の利用を...?キモいので却下
        public virtual void Draw(SpriteBatch sprite, GameTime gametimer)
        {
        }

        //子を増やす
        public void AddNode(SpriteNode pNode)
        {
            //他が登録されている場合ははずす
            if (pNode.GetParent() != null) pNode.GetParent().RemoveNode(pNode);
            // The root copied here may still be null before this node's first update;
            // internalUpdate sets it again each frame.
            pNode.m_pParent = this;
            pNode.m_pRoot = this.m_pRoot;
            pNode.Reset();//state reset
            m_NodeList.Add(pNode);
        }

        //子を外す
        public void RemoveNode(SpriteNode pNode)
        {
            // Parent and root are cleared even when pNode is not in this list.
            pNode.m_pParent = null;
            pNode.m_pRoot = null;

            foreach (SpriteNode node in m_NodeList)
            {
                if (node == pNode)
                {
                    // Returning right after Remove keeps foreach from advancing over the changed
                    // list.
                    m_NodeList.Remove(node);
                    return;
                }
            }
        }

        //子を外す(全部)
        public void RemoveAllNode()
        {
            foreach (SpriteNode node in m_NodeList)
            {
                node.m_pParent = null;
                node.m_pRoot = null;
            }
            m_NodeList.Clear();
        }

        //制御対象コントローラーを指定する
        public void SetController(ISpriteController pController)
        {
            m_pController = pController;
        }

        //制御対象コントローラーを取得する
        public ISpriteController GetController()
        {
            return m_pController;
        }


        //set,get アクセッサ等

        public void SetPosition(Vector2 position)
        {
            m_Position = position;
        }
        public Vector2 GetPosition()
        {
            return m_Position;
        }

        public void SetAngle(float angle)
        {
            m_Angle = angle;
        }
        public float GetAngle()
        {
            return m_Angle;
        }

        public void SetScale(Vector2 scale)
        {
            m_Scale = scale;
        }
        public Vector2 GetScale()
        {
            return m_Scale;
        }
        public void SetOrign(Vector2 origin)
        {
            m_Origin = origin;
        }
        public Vector2 GetOrigin()
        {
            return m_Origin;
        }

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }
        public float GetAlpha()
        {
            return m_Alpha;
        }

        public void SetColor(Color value)
        {
            m_Color = value;
        }
        public Color GetColor()
        {
            return m_Color;
        }

        public SpriteNode GetParent()
        {
            return m_pParent;
        }

        public void SetPriority(float value)
        {
            m_Priority = value;
        }
        public float GetPriority()
        {
            return m_Priority;
        }

        public void SetEnable(bool value)
        {
            m_Enable = value;
        }
        public bool GetEnable()
        {
            return m_Enable;
        }

        public void SetVisible(bool value)
        {
            m_Visible = value;
        }
        public bool GetVisible()
        {
            return m_Visible;
        }

        public SpriteCommand GetAbsoluteCommand()
        {
            return m_Absolute;
        }
        public NamedFrame GetNamedFrame(uint index)
        {
            // The index is not range-checked; a value outside the list throws from the list
            // indexer.
            return m_NamedFrameList[(int)index];
        }
        public uint GetChiledCount()
        {
            return (uint)m_NodeList.Count;
        }
        public SpriteNode GetChiledNode(uint index)
        {
            return m_NodeList[(int)index];
        }
        public void SetIsPlay(bool value)
        {
            m_IsPlay = value;
        }
        public bool GetIsPlay()
        {
            return m_IsPlay;
        }
        public void SetPlayTime(uint value)
        {
            m_PlayTime = value;
        }
        public uint GetPlayTime()
        {
            return m_PlayTime;
        }

        public void SetLastKeyFrameTime(uint time)
        {
            m_LastKeyFrameTime = time;
        }
        public uint GetLastKeyFrameTime()
        {
            return m_LastKeyFrameTime;
        }

    }

}
