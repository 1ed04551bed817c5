using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Hound.Graphics
{
	/// <summary>
	/// モデルのアニメーション制御機能を提供するクラス.
	/// </summary>
	public class ModelAnimationPlayer
	{
		/// <summary>
		/// モデルボーン階層の定義情報と、ノード階層ごとの関連キーセット情報.
		/// </summary>
		private struct NodeKeySet
		{
			public ModelDataNode Node;									//!< ノード格納情報.
			public List<ModelAnimationKeySet> KeySetList;				//!< 関連キーセット情報.
		}
				
		private ModelData modelData;									//!< モデル基本情報.
		
		private Dictionary<string, ModelAnimationAdapter> adapterList = new Dictionary<string, ModelAnimationAdapter>();//!< アニメーション位置情報格納情報.
		private List<NodeKeySet> setTable = new List<NodeKeySet>();	//!< モデルボーン階層の定義情報と、ノード階層ごとの関連キーセット情報.
		private Matrix4[] calcedNodeList;							//!< ノード情報置換配列.
		private Matrix4[] calcedBoneList;							//!< ボーン情報置換配列.
		private bool enabled = false;								//!< 有効フラグ.
		private float lastTotalWeight = 0.0f;						//!< 最終割合係数.
		
		/// <summary>
		/// 有効フラグを取得/設定する
		/// 無効の場合、アニメーションの演算を行わず、初期姿勢を利用する
		/// </summary>
		/// <value>有効フラグ.</value>
		public bool Enabled
		{
			set { this.enabled = value; }
			get { return this.enabled; }
		}
		
		/// <summary>
		/// 最終割合係数を取得する.
		/// </summary>
		/// <value>最終割合係数.</value>
		public float LastTotalWeight
		{
			get { return this.lastTotalWeight; }
		}
		
		/// <summary>
		/// 全アニメーション格納情報判定を取得する.
		/// </summary>
		/// <value>全アニメーション格納情報判定.</value>
		public bool AnimationEnd
		{
			get
			{
				foreach( var item in this.adapterList )
				{
					if( !item.Value.End )
					{
						// True when no adapters are attached.
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// モデルアニメーション格納情報のインスタンスを初期化する.
		/// 引数のモデルデータをもとに、モデルアニメーション格納情報の初期化を行う.
		/// </summary>
		/// <param name="modelData">モデルデータ.</param>
		public ModelAnimationPlayer( ModelData modelData )
		{
			this.modelData = modelData;

			// Sized by node count so it can be indexed directly by ModelDataNode.Index.
			this.calcedNodeList = new Matrix4[ modelData.NodeList.Count ];
			
			//root のみ node tree に沿って 再起的に InitNodeを呼び出す形で
			//table にデータを作成する.
			foreach( uint index in this.modelData.RootList )
			{
				// Only roots start the walk; a node not reachable from a root never gets a matrix.
				this.InitNode( this.modelData.NodeList[ (int)index ] );
			}
		}
		
		/// <summary>
		/// アニメーション格納情報に関連情報を追加する.
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="adapter">アニメーション格納情報.</param>
		public void Attach( string id, ModelAnimationAdapter adapter )
		{
			// Throws if the id is already attached.
			this.adapterList.Add( id, adapter );

			//ボーン情報がもつ node に対応する AnimationKeySetが存在すれば
			//テーブルに登録する
			foreach( var item in this.setTable )
			{
				// Keys are matched to nodes by name, so key sets for names not in the model are
				// ignored.
				if( adapter.AnimationData.KeySetMap.ContainsKey( item.Node.Name ) )
				{
					ModelAnimationKeySet keySet = adapter.AnimationData.KeySetMap[ item.Node.Name ];
					item.KeySetList.Add( keySet );
				}
			}

			//skining用ボーン情報領域確保
			//比較的最初に呼ばれるので max要素数のボーンバッファをここで保持
			int maxsize = this.calcedBoneList != null ? this.calcedBoneList.Length : 0;
			foreach( ModelDataMesh mesh in this.modelData.MeshList )
			{
				foreach( ModelDataMaterialPart material in mesh.MaterialPartsList )
				{
					foreach( ModelDataMeshPart meshParts in material.MeshPartsList )
					{
						// Size is the largest bone count of any mesh part, so
						// GetTransformedBoneMatrix can fill every part into the same buffer.
						maxsize = Math.Max( maxsize, meshParts.Boneindex.Length );
					}
				}
			}
			if( this.calcedBoneList == null || maxsize > this.calcedBoneList.Length )
			{
				// The buffer only grows, so a matrix array already returned to a caller is reused
				// unless a larger mesh part appears.
				this.calcedBoneList = new Matrix4[maxsize];
			}
		}
		
		/// <summary>
		/// アニメーションデータ格納情報を再生する.
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="loop">ループ回数.</param>
		/// <param name="startWeight">アニメーションブレンドレート加算開始値.</param>
		/// <param name="addWeight">アニメーションブレンドレート単位秒加算数値.</param>
		/// <param name="change">アニメーションブレンドレート数値変更判定.</param>
		public void Play( string id, bool loop, float startWeight, float addWeight, bool change )
		{
			//アニメーション変化指示の場合は 現在添付されているアニメーションの状態を書き換える
			//変化無しの場合は一個前のモーションから合成するためIDだけ上書き
			if( change )
			{
				foreach( var item in this.adapterList )
				{
					//変化の場合は 指定したアニメーション以外の加算値を設定する
					//GB特において 瞬間的なアニメーション変化には値を 0にすることで対応する
					//指定したいID以外が動作しているのであれば 強制的に減退させる
					if( item.Key != id && ( item.Value.AddWeight != 0.0f || item.Value.Weight > 0.0f ) )
					{
						if( addWeight > 0.0f )
						{
							// Other running animations fade out at the same rate the new one fades
							// in.
							item.Value.AddWeight = -addWeight;
						}
						else
						{
							//瞬間的なモーションの場合
							item.Value.Weight = 0.0f;
							// A zero or negative addWeight means an instant switch, so the others
							// are cut off at once.
							item.Value.AddWeight = 0.0f;
						}
					}
				}
			}
			
			//アニメーション情報を更新
			this.adapterList[ id ].Loop = loop;
			// Restarts the requested animation from time zero even when it was already playing.
			this.adapterList[ id ].PlayTime = 0;
			this.adapterList[ id ].Weight = startWeight;
			this.adapterList[ id ].AddWeight = addWeight;
		}
		
		/// <summary>
		/// モデルアニメーション格納情報を更新する.
		/// 登録されている すべてのモデルアニメーションデータ情報を更新する.
		/// </summary>
		/// <param name="gameTime">GameTime.</param>
		public void Update( GameTime gameTime )
		{
			if( !this.enabled )
			{
				return;
			}
			
			// Reset each frame so the total reflects only the current adapter weights.
			this.lastTotalWeight = 0.0f;
			foreach( var item in this.adapterList )
			{
				item.Value.Update( gameTime );
				this.lastTotalWeight += item.Value.Weight;
			}
			
			//合計値が 0レート、 つまりどこも動いていないなら更新処理をスキップ
			if( this.lastTotalWeight > 0.0f )
			{
				//合計レートに情報に比率を正規化する
				foreach( var item in this.adapterList )
				{
					// Weights are rescaled to sum to 1, e.g. 0.6 and 0.2 become 0.75 and 0.25; the
					// adapters keep the rescaled values for the next update.
					item.Value.Weight /= this.lastTotalWeight;
				}
				
				//ノードテーブル順に処理を行っていき。
				//階層構造を除去した形で変換行列を計算して求める
				foreach( var item in this.setTable )
				{
					//アニメーション変換情報を計算
					Matrix4 calcedAnimationMatrix = this.CalcAnimationedMatrix( item, item.Node );
					
					//親情報から計算する
					if( item.Node.Parent != null )
					{
						// setTable holds nodes in depth-first order from each root, so a parent's
						// world matrix is always written before its children read it.
						this.calcedNodeList[ item.Node.Index ] = this.calcedNodeList[ item.Node.Parent.Index ] * calcedAnimationMatrix;
					}
					else
					{
						this.calcedNodeList[ item.Node.Index ] = calcedAnimationMatrix;
					}
				}
			}
		}
		
		/// <summary>
		/// アニメーション情報に指定したIDが存在するかを判定する.
		/// </summary>
		/// <returns><c>true</c> if this instance check animation entry the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="id">ID.</param>
		public bool CheckAnimationEntry( string id )
		{
			return this.adapterList.ContainsKey( id );
		}
		
		/// <summary>
		/// 処理済み行列格納情報から アニメーション合成済行列格納情報を取得する.
		/// </summary>
		/// <returns>アニメーション合成済行列.</returns>
		/// <param name="index">インデックス.</param>
		public Matrix4 GetTransformedMatrix( uint index )
		{
			return this.calcedNodeList[ index ];
		}

		/// <summary>
		/// 処理済み行列格納情報から アニメーション合成済行列格納情報を取得する.
		/// </summary>
		/// <returns>アニメーション合成済行列.</returns>
		/// <param name="meshPart">メッシュ情報格納情報.</param>
		public Matrix4[] GetTransformedBoneMatrix( ModelDataMeshPart meshPart )
		{
			// When disabled or with no weight, parts are drawn in bind pose with identity bone
			// matrices.
			if( this.enabled && this.lastTotalWeight > 0.0f )
			{
				for( int i = 0; i < meshPart.Boneindex.Length; i++ )
				{
					// Only the first Boneindex.Length entries are written; later entries keep
					// values from an earlier, larger part.
					this.calcedBoneList[ i ] = this.calcedNodeList[ meshPart.Boneindex[ i ] ];
				}
			}
			else
			{
				for( int i = 0; i < meshPart.Boneindex.Length; i++ )
				{
					this.calcedBoneList[ i ] = Matrix4.Identity;
				}
			}
			return calcedBoneList;
		}

		/// <summary>
		/// アニメーション再生時間을 취득하는.
		/// </summary>
		/// <returns>アニメーション再生時間.</returns>
		/// <param name="id">Identifier.</param>
		public uint GetAnimationPlayTime( string id )
		{
			// Throws KeyNotFoundException for an id that was never attached.
			return this.adapterList[ id ].PlayTime;
		}

		/// <summary>
		/// アニメーション終了時間を取得する.
		/// </summary>
		/// <returns>アニメーション終了時間.</returns>
		/// <param name="id">ID.</param>
		public uint GetAnimationEndTime( string id )
		{
			return this.adapterList[ id ].EndTime;
		}

		/// <summary>
		/// 指定したノードの情報から格納情報リストを作成する.
		/// 再帰的に子ノードに情報を保持
		/// </summary>
		/// <param name="node">ノード.</param>
		private void InitNode( ModelDataNode node )
		{
			NodeKeySet item = new NodeKeySet();
			item.Node = node;
			item.KeySetList = new List<ModelAnimationKeySet>();
			
			// Added before its children, which gives the parent-before-child order Update relies
			// on.
			this.setTable.Add( item );
			
			foreach( ModelDataNode childNode in node.Children )
			{
				this.InitNode( childNode );
			}
		}
		
		/// <summary>
		/// アニメーション合成行列を計算する.
		/// </summary>
		/// <returns>アニメーション合成された行列.</returns>
		/// <param name="nodeKeySet">ノードキーセット.</param>
		/// <param name="node">ノード.</param>
		private Matrix4 CalcAnimationedMatrix( NodeKeySet nodeKeySet, ModelDataNode node )
		{
			//アニメーション情報が存在しなければ
			//モデル自体が持っている初期値を採用する
			if( nodeKeySet.KeySetList.Count == 0 )
			{
				// With no attached animation for this node, the model's rest transform is used
				// unblended.
				return node.Transform;
			}
			else //アニメーション情報が存在する場合は、計算を行う
			{
				// Starts as an all-zero matrix so the weighted sum below adds up to a plain blend
				// rather than one offset by identity.
				Matrix4 total = new Matrix4();

				foreach( var item in nodeKeySet.KeySetList )
				{
					this.MulParentMatrix( ref total, item );
				}
				
				// No weighted animation contributed keys for this node, so the rest transform is used.
				if( total.Equals( new Matrix4() ) )
				{
					return node.Transform;
				}
				
				return total;
			}
		}
		
		/// <summary>
		/// 引数で渡された行列から、 アニメーション行列とウェイトを合成した行列情報の算出を行う.
		/// </summary>
		/// <param name="total">アニメーション行列とウェイトを合成した行列.</param>
		/// <param name="keySet">アニメーションセット情報がもつフレーム位置行列.</param>
		private void MulParentMatrix( ref Matrix4 total, ModelAnimationKeySet keySet )
		{
			//各アニメーションは モデルの同じノード情報に対してモーションを行っており
			//NodeKeySetがもつ ModelAnimationKeySetは、そのプレイヤに割り当てられた
			//すべてのアニメーションをもっているので レートで算出を行い、ブレンドする
			foreach( var item in this.adapterList )
			{
				// Only key sets from this adapter's own animation data are used, because a node's
				// list holds keys from every attached animation.
				if( item.Value.Weight > 0.0f && item.Value.AnimationData == keySet.Parent )
				{
					//再生時間と, ループ設定 で位置姿勢計算
					Matrix4 calcedMatrix = keySet.GetAnimationMatrix( item.Value.PlayTime, item.Value.Loop );

					// A weighted sum of whole matrices, so every animation contributes in
					// proportion to its normalised weight; adapters at weight 0 add nothing.
					total += calcedMatrix * item.Value.Weight;
				}
			}
		}
	}
}
