/*
 * One named track of an animation: time-stamped transform keys, searched by time to get the
 * transform in effect. Lookup picks the latest key whose time is not after the requested time,
 * with no interpolation between keys.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Hound.Graphics
{
    public class ModelAnimationKeySet
    {
        private ModelAnimationData parent;
        public ModelAnimationData Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public List<MatrixKeySet> MatrixKeyList
        {
            get { return matrixKeyList; }
        }

        private List<MatrixKeySet> matrixKeyList = new List<MatrixKeySet>();
        public Matrix4 GetAnimationMatrix( uint time, bool loop )
        {
            return GetMatrix( time, loop );
        }

        /// <summary>
        /// Expects at least one key, in ascending Time order, since the indexing and the search
        /// below rely on both.
        /// </summary>
        public Matrix4 GetMatrix( uint time, bool loop )
        {
            int size = matrixKeyList.Count;
            // Looping wraps time into 0..last key time: with keys at 0, 10 and 20 the duration is
            // 21, so time 45 becomes 45 % 21 = 3 and yields the key at 0. Without looping, times
            // past the last key reach the last-key branch below.
            uint duration = matrixKeyList[size - 1].Time + 1;
            uint framesc = time;
            if( loop )
            {
                framesc = time % duration;
            }
            else
            {
                if( time >= duration )
                {
                    time = matrixKeyList[size - 1].Time;
                }
            }

            // 最初のフレームだった場合は無条件で返す
            if( framesc < matrixKeyList[0].Time )
            {
                return matrixKeyList[0].Transform;
            }
            // 最後のフレームだった場合は無条件で返す
            else if( framesc >= matrixKeyList[size - 1].Time )
            {
                return matrixKeyList[size - 1].Transform;
            }
            else
            {

                // フレーム番号マトリックス索引で二分探索する
                int lo = 0;
                int hi = size - 1;
                while( hi - lo > 1 )
                {
                    int mid = lo + ( hi - lo + 1 ) / 2;
                    uint frame = matrixKeyList[mid].Time;
                    if( frame <= framesc )
                    {
                        lo = mid;
                    }
                    else if( frame > framesc )
                    {
                        hi = mid;
                    }
                }
                return matrixKeyList[lo].Transform;
            }
        }
    }
}
