/*
 * Group of hero ids that share one drop probability. The constructor starts with an empty id list
 * and a probability of 0.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    public class HeroDropGroup
    {
        private List<int> _heroIds;
        private float _probability;

        public HeroDropGroup()
        {
            HeroIds = new List<int>();
            Probability = 0;
        }

        public List<int> HeroIds
        {
            get { return _heroIds; }
            set { _heroIds = value; }
        }

        /// <summary>
        /// The setter stores any float as given, with no range check.
        /// </summary>
        public float Probability
        {
            get { return _probability; }
            set { _probability = value; }
        }
    }
}
