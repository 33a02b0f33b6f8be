/*
 * Holds one subject's id, name, DOB and a list of boxes. The three-argument constructor fills the
 * list with ten boxes built from the id, while the parameterless one leaves it empty.
 */
using System.Collections.Generic;

namespace SBComServer
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "<Pending>")]
    public class Subject
    {
        public int Id { get; set; } = 88;

        public string Name { get; set; } = string.Empty;

        public string DOB { get; set; } = string.Empty;

        public List<BoxData> Boxes { get; } = new List<BoxData>();

        public Subject() { }

        public Subject(int id, string name, string dOB)
        {
            Id = id;
            Name = name;
            DOB = dOB;

            // Id is assigned above first, so id 5 yields boxes (5,0) through (5,9).
            for (int i = 0; i < 10; i++) {
                Boxes.Add(new BoxData(Id, i, ""));
            }
        }
    }
}
