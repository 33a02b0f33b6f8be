/*
 * Flat records that SerializedData stores in XML: one per subject with id, name and DOB, and one
 * per box text keyed by box id and subject id.
 */
namespace SBComServer {
    public class RawSubject {
        public int Id { get; set; } = 88;

        public string Name { get; set; } = string.Empty;

        public string DOB { get; set; } = string.Empty;

        public RawSubject() {
        }

        public RawSubject(int id, string name, string dOB) {
            Id = id;
            Name = name;
            DOB = dOB;
        }
    }

    public class RawBoxData {
        /// <summary>
        /// Used as a list position into the subject's Boxes when IncidentData loads it.
        /// </summary>
        public int Id { get; set; }

        public int SubjectId { get; set; }

        public string Text { get; set; } = string.Empty;

        public RawBoxData() {
        }

        public RawBoxData(int id, int subjectId, string text) {
            Id = id;
            SubjectId = subjectId;
            Text = text;
        }
    }
}
