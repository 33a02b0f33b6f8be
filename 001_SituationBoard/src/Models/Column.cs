/*
 * Holds one board column's settings: whether it shows, which box indices it displays, and
 * star-sized GridLengths for its width, top and bottom. Each GridLength has a plain double twin
 * that LayoutData reads from and writes to the database; setting the double always rebuilds a star
 * length, so 2 becomes 2*.
 */
using System.Windows;

namespace SituationBoard.Models
{
    public class Column
    {
        #region configuration changeable fields
        //columns data structure.  out of 0,1,2,3,4
        public int Visible { get; set; }
        public int Box1 { get; set; }
        /// <summary>
        /// Null when the column shows a single box.
        /// </summary>
        public int? Box2 { get; set; }
        

      

        //width and top and bottom of each column
        private GridLength _width = new (1, GridUnitType.Star);
        public GridLength Width { get => _width; set => _width = value; } //star, auto, etc

        public double WidthValue { get => _width.Value; set => _width = new GridLength(value, GridUnitType.Star); } //1, 2... etc

        private GridLength _top = new(1, GridUnitType.Star);
        public GridLength Top { get => _top; set => _top = value; }

        public double TopValue { get => _top.Value; set => _top = new GridLength(value, GridUnitType.Star); }

        private GridLength _bottom = new(1, GridUnitType.Star);

        public GridLength Bottom { get => _bottom; set => _bottom = value; }

        public double BottomValue { get => _bottom.Value; set => _bottom = new GridLength(value, GridUnitType.Star); }

        #endregion configuration changeable fields

        public Column() { }
        public Column(int visible, int box1, int? box2 = null)
        {
            Visible = visible;
            Box1 = box1;
            Box2 = box2;
        }


    }
}
