/*
 * Named animation holding its key sets both as an ordered list and as a lookup by name; nothing
 * here keeps the two collections in step, so whoever builds the animation fills each one.
 */
using System.Collections.Generic;

namespace Hound.Graphics
{
    public class ModelAnimationData
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public List<ModelAnimationKeySet> KeySetList
        {
            get { return keySetList; }
        }

        public Dictionary<string, ModelAnimationKeySet> KeySetMap
        {
            get { return keySetMap; }
        }
        private List<ModelAnimationKeySet> keySetList = new List<ModelAnimationKeySet>();
        private Dictionary<string, ModelAnimationKeySet> keySetMap = new Dictionary<string, ModelAnimationKeySet>();
    }
}
