/*
 * Holds the live incident: subjects with their per-box text, the box styles and the column layout.
 * AssignSerializedData builds it from file data, and GetVisibleBoxes lists the box ids that the
 * layout refers to.
 */
using System.Collections.Generic;
using System.Linq;

namespace SBComServer {
    public class IncidentData {
        public List<Subject> AllSubjects = new List<Subject>();
        public List<Box> Boxes = new List<Box>();
        public List<Column> PrimaryLayout = new List<Column>();

        public IncidentData() {
        }

        public void AssignSerializedData(SerializedData data) {
            foreach (RawSubject rawSubject in data.RawSubjects)
                AllSubjects.Add(new Subject(rawSubject.Id, rawSubject.Name, rawSubject.DOB));
            foreach (RawBoxData rawBoxData in data.RawBoxDatas)
                AllSubjects[rawBoxData.SubjectId].Boxes[rawBoxData.Id].Text = rawBoxData.Text;
            Boxes = data.Boxes;
            PrimaryLayout = data.Columns;
        }

        public List<string> GetVisibleBoxes() {
            List<string> visibleBoxes = new List<string>();
            if (PrimaryLayout.Count < 1)
                return visibleBoxes;
            foreach (Column column in PrimaryLayout) {
                visibleBoxes.Add(column.Box1.ToString());
                if (column.Box2.HasValue)
                    visibleBoxes.Add(column.Box2.ToString());
            }
            return visibleBoxes.Distinct().ToList();
        }
    }
}
