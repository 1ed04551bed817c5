/*
 * Tracks playback of one ModelAnimationData: the current time, whether it loops, and a blend
 * weight that moves by AddWeight on each Update. The end time is the largest key time found across
 * all key sets when the adapter is built.
 */
using System;

namespace Hound.Graphics
{
    public class ModelAnimationAdapter
    {

        public ModelAnimationData AnimationData
        {
            get { return animData; }
        }
        public uint PlayTime
        {
            get { return frame; }
            set { frame = value; }
        }
        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        public float Weight
        {
            get { return weight; }
            set { weight = value; }
        }
        public float AddWeight
        {
            get { return addWeight; }
            set { addWeight = value; }
        }
        public uint EndTime
        {
            get { return timeMax; }
        }
        public bool End
        {
            get { return PlayTime >= timeMax; }
        }
        private ModelAnimationData animData;
        private bool loop = false;
        private uint frame = 0;
        private float weight = 0.0f;
        private float addWeight = 0.0f;
        private uint timeMax;
        public ModelAnimationAdapter( ModelAnimationData animData )
        {
            this.animData = animData;
            // With no key sets or no keys, timeMax stays 0, so End is true from the start.
            foreach( ModelAnimationKeySet it in animData.KeySetList )
            {
                foreach( MatrixKeySet kit in it.MatrixKeyList )
                {
                    timeMax = Math.Max( timeMax, kit.Time );
                }
            }
        }

        public void Update( GameTime gameTime )
        {
            // PlayTime is never wrapped here, even with Loop set; it keeps growing, and End stays
            // true once it reaches EndTime.
            frame += (uint)gameTime.Elapsed;
            // Weight steps by AddWeight and is clamped to 0..1: 0.9 plus 0.25 gives 1.0, and 0.3
            // plus -0.5 gives 0.
            weight = Sce.PlayStation.Core.FMath.Max( 0.0f, Sce.PlayStation.Core.FMath.Min( 1.0f, weight + addWeight ) );
        }
    }
}
