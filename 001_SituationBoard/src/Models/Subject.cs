/*
 * A subject record with name, date of birth and box data. The id constructor fills Boxes with ten
 * BoxData entries numbered 0 to 9; the parameterless one leaves Boxes empty and Id at 0.
 */
using System.Collections.Generic;

namespace SituationBoard.Models
{
    public class Subject
    {
        public int Id { get; }
        public string Name { get; set; }
        public string DOB { get; set; }
        public  List<BoxData> Boxes { get; }

        public Subject()
        {
            Name = string.Empty;
            DOB = string.Empty;
            Boxes = new List<BoxData>();
        }
        public Subject(int id, string name, string dOB)
        {
            Id = id;
            Name = name;
            DOB = dOB;
            Boxes = new List<BoxData>();
            for(int b=0; b < 10; b++)
            {
                Boxes.Add(new BoxData(Id, b));
            }
        }
    }
}
