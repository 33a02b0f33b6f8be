/*
 * Describes one layout column: a visibility value, a required first box id, an optional second box
 * id and three size values, with Clone giving an independent copy for the default layout list.
 */
using System;

namespace SBComServer {
    public class Column : ICloneable {
        public int Visible { get; set; }

        public int Box1 { get; set; }

        /// <summary>
        /// Null when the column shows one box; GetVisibleBoxes adds it only when it has a value.
        /// </summary>
        public int? Box2 { get; set; }

        public double WidthValue { get; set; }

        public double TopValue { get; set; }

        public double BottomValue { get; set; }

        public Column() {
        }

        public Column(
            int visible,
            int box1,
            int? box2,
            double widthValue,
            double topValue,
            double bottomValue) {
            Visible = visible;
            Box1 = box1;
            Box2 = box2;
            WidthValue = widthValue;
            TopValue = topValue;
            BottomValue = bottomValue;
        }

        public object Clone() {
            return new Column {
                Visible = Visible,
                Box1 = Box1,
                Box2 = Box2,
                WidthValue = WidthValue,
                TopValue = TopValue,
                BottomValue = BottomValue
            };
        }
    }
}
