/*
 * Plain data classes shaped for XmlSerializer: a root holding lists of raw subjects, raw box texts
 * and boxes, where each raw box text points to its subject through SubjectId. Every class keeps a
 * parameterless constructor, which XmlSerializer needs to create instances.
 */
using SituationBoard.Models;
using System.Collections.Generic;

namespace SituationBoard.Data
{
    public class SerializedData
    {
        public List<RawSubject> RawSubjects = new();
        public List<RawBoxData> RawBoxDatas = new();
        public List<Box> Boxes = new();
    }

    public class RawSubject
    {
        /// <summary>
        /// Defaults to 88 when no Id is supplied.
        /// </summary>
        public int Id { get; set; } = 88;
        public string Name { get; set; } = string.Empty;
        public string DOB { get; set; } = string.Empty;


        public RawSubject() { }
        public RawSubject(int id, string name, string dOB)
        {
            Id = id;
            Name = name;
            DOB = dOB;
        }
    }
    public class RawBoxData
    {
        
        public int Id { get; set; }
        public int SubjectId { get; set; }
        public string Text { get; set; } = string.Empty;

        public RawBoxData() { }
        public RawBoxData(int id, int subjectId, string text)
        {
            Id = id;
            SubjectId = subjectId;
            Text = text;
        }
    }
}
