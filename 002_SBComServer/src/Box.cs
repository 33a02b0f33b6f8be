/*
 * Holds one display box's identity and look: an id, a title, and colour, font, weight and size
 * settings for its header and body, each starting from a default value. Built-in default boxes are
 * made from an id and title only, the long constructor fills every value, SetBoxStyle restyles a
 * box in place, and Clone makes copies so the default lists never share objects with live incident
 * data. The public parameterless constructor and settable properties let XmlSerializer read and
 * write boxes in lists.
 */
using System;

namespace SBComServer {
    public class Box : ICloneable {
        public int BoxID { get; set; } = 10;

        public string Title { get; set; } = "Title";

        public string Head_BG { get; set; } = "#FFFFFF";

        public string Head_Color { get; set; } = "#000000";

        public string Head_Font { get; set; } = "Tahoma";

        public string Head_Font_Weight { get; set; } = "Bold";

        public int Head_Font_Size { get; set; } = 20;

        public string Main_BG { get; set; } = "#FFFFFF";

        public string Main_Color { get; set; } = "#000000";

        public string Main_Font { get; set; } = "Tahoma";

        public string Main_Font_Weight { get; set; } = "Regular";

        public int Main_Font_Size { get; set; } = 14;

        /// <summary>
        /// Leaves every property at its initializer value; XmlSerializer needs this public
        /// parameterless constructor to create boxes while reading a file.
        /// </summary>
        public Box() {
        }

        public Box(int boxID) => BoxID = boxID;

        /// <summary>
        /// Only the id and title are set, so new Box(2, "Demands") keeps a Tahoma Bold 20 header
        /// and a Tahoma Regular 14 body on white.
        /// </summary>
        public Box(int boxID, string boxTitle) {
            BoxID = boxID;
            Title = boxTitle;
        }

        public Box(
            int boxID,
            string title,
            string head_BG,
            string head_Color,
            string head_Font,
            string head_Font_Weight,
            int head_Font_Size,
            string main_BG,
            string main_Color,
            string main_Font,
            string main_Font_Weight,
            int main_Font_Size) {
            BoxID = boxID;
            Title = title;
            Head_BG = head_BG;
            Head_Color = head_Color;
            Head_Font = head_Font;
            Head_Font_Weight = head_Font_Weight;
            Head_Font_Size = head_Font_Size;
            Main_BG = main_BG;
            Main_Color = main_Color;
            Main_Font = main_Font;
            Main_Font_Weight = main_Font_Weight;
            Main_Font_Size = main_Font_Size;
        }

        /// <summary>
        /// Replaces the title and every style value but leaves BoxID alone, so layouts that refer
        /// to this box by id still find it.
        /// </summary>
        public void SetBoxStyle(
            string title,
            string head_BG,
            string head_Color,
            string head_Font,
            string head_Font_Weight,
            int head_Font_Size,
            string main_BG,
            string main_Color,
            string main_Font,
            string main_Font_Weight,
            int main_Font_Size) {
            Title = title;
            Head_BG = head_BG;
            Head_Color = head_Color;
            Head_Font = head_Font;
            Head_Font_Weight = head_Font_Weight;
            Head_Font_Size = head_Font_Size;
            Main_BG = main_BG;
            Main_Color = main_Color;
            Main_Font = main_Font;
            Main_Font_Weight = main_Font_Weight;
            Main_Font_Size = main_Font_Size;
        }

        /// <summary>
        /// Each property is an int or an immutable string, so changing the copy never changes this
        /// box.
        /// </summary>
        public object Clone() {
            return new Box {
                BoxID = BoxID,
                Title = Title,
                Head_BG = Head_BG,
                Head_Color = Head_Color,
                Head_Font = Head_Font,
                Head_Font_Weight = Head_Font_Weight,
                Head_Font_Size = Head_Font_Size,
                Main_BG = Main_BG,
                Main_Color = Main_Color,
                Main_Font = Main_Font,
                Main_Font_Weight = Main_Font_Weight,
                Main_Font_Size = Main_Font_Size
            };
        }
    }
}
