/*
 * Holds one leaderboard entry as a plain record of rank, ID, name, icon number and score, each
 * stored in a private field behind a get/set property.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public class Ranker
    {
        /// <summary>
        /// No setter checks its value, so negative, zero or duplicate ranks and scores pass through
        /// unchanged.
        /// </summary>
        private int rank; public int Rank { get { return this.rank; } set { this.rank = value; } }
        private int id; public int ID { get { return this.id; } set { this.id = value; } }
        private string name; public string Name { get { return this.name; } set { this.name = value; } }
        private int icon; public int Icon { get { return this.icon; } set { this.icon = value; } }
        private int score; public int Score { get { return this.score; } set { this.score = value; } }
    }

}
