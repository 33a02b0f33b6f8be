/*
 * Defines the shape written to and read from the XML data files: flat subject and box-text lists
 * plus box styles and columns. The IncidentData constructor flattens live subjects, but its Boxes
 * and Columns are the incident's own list objects, not copies.
 */
using System.Collections.Generic;

namespace SBComServer {
    public class SerializedData {
        public List<RawSubject> RawSubjects = new List<RawSubject>();
        public List<RawBoxData> RawBoxDatas = new List<RawBoxData>();
        public List<Box> Boxes = new List<Box>();
        public List<Column> Columns = new List<Column>();

        public SerializedData() {
        }

        public SerializedData(IncidentData data) {
            foreach (Subject subject in data.AllSubjects) {
                RawSubjects.Add(new RawSubject(subject.Id, subject.Name, subject.DOB));
                foreach (BoxData box in subject.Boxes)
                    RawBoxDatas.Add(new RawBoxData(box.BoxID, box.SubjectID, box.Text));
            }
            Boxes = data.Boxes;
            Columns = data.PrimaryLayout;
        }
    }
}
