/*
 * Holds the title and the header and body colours, fonts, weights and sizes for one board box,
 * defaulting to white backgrounds, black text and Tahoma at 20 for the header and 14 for the body.
 * The full constructor and both SetBoxStyle overloads assign the same eleven style values. BoxID,
 * IsEditWindowOpen and IsVisibleOnPrimary change only when set directly or, for BoxID, through a
 * constructor.
 */
using SituationBoard.Commands;

namespace SituationBoard.Models
{
    // Box Settings for components

    public class Box
    {
        /// <summary>
        /// Instances made with the parameterless constructor keep ID 10; the Box(int) and full
        /// constructors replace it.
        /// </summary>
        public int BoxID { get; set; } = 10;
        public string Title { get; set; } = "Title";

        public string Head_BG { get; set; } = "#FFFFFF";
        public string Head_Color { get; set; } = "#000000";
        public string Head_Font { get; set; } = "Tahoma";
        public string Head_Font_Weight { get; set; } = "Bold";
        public double Head_Font_Size { get; set; } = 20;

        public string Main_BG { get; set; } = "#FFFFFF";
        public string Main_Color { get; set; } = "#000000";
        public string Main_Font { get; set; } = "Tahoma";
        public string Main_Font_Weight { get; set; } = "Regular";
        public double Main_Font_Size { get; set; } = 14;

        public bool IsEditWindowOpen { get; set; }

        public bool IsVisibleOnPrimary { get; set; }

        public Box()
        {
        }

        public Box(int boxID)
        {
            BoxID = boxID;
        }

        public Box(int boxID, string title, string head_BG, string head_Color, string head_Font, string head_Font_Weight, double head_Font_Size, string main_BG, string main_Color, string main_Font, string main_Font_Weight, double main_Font_Size)
        {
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
        /// Copies every style value but keeps this box's BoxID, so a box can be restyled without
        /// changing which box it is; the int sizes widen into the double size properties, so 16
        /// becomes 16.0.
        /// </summary>
        public void SetBoxStyle(string title, string head_BG, string head_Color, string head_Font, string head_Font_Weight, int head_Font_Size, string main_BG, string main_Color, string main_Font, string main_Font_Weight, int main_Font_Size)
        {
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
        /// Copies another box's style field by field, so later changes to either box do not affect
        /// the other; BoxID and the two flags stay as they were, and a null box throws on the first
        /// read.
        /// </summary>
        public void SetBoxStyle(Box box)
        {
            Title = box.Title;
            Head_BG = box.Head_BG;
            Head_Color = box.Head_Color;
            Head_Font = box.Head_Font;
            Head_Font_Weight = box.Head_Font_Weight;
            Head_Font_Size = box.Head_Font_Size;
            Main_BG = box.Main_BG;
            Main_Color = box.Main_Color;
            Main_Font = box.Main_Font;
            Main_Font_Weight = box.Main_Font_Weight;
            Main_Font_Size = box.Main_Font_Size;
        }
    }
}
