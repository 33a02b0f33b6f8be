using System.Runtime.InteropServices;

namespace SBComServer
{
    /// <summary>
	/// Interface for Com object
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IComSucksInterface
    {
        /// <summary>
        /// For Demo Only.
        /// </summary>
        /// <returns>A string to ascertain connectivity in your machine.</returns>
        string ConfirmComSucks();

        /// <summary>
        /// Allows for the Server to "Start" an incident and create all the needed directories and files for an incident instance.
        /// </summary>
        /// <param name="filePath">This is the destination folder of where the files need to be created.</param>
        /// <returns>String value designating success.</returns>
        string StartSBServer(string filePath);

        /// <summary>
        /// Opens the various SituationBoard windows if they are closed
        /// </summary>
        /// <param name="windowtype">C for Compiled; A for Archived</param>
        void OpenSBWindow(string windowtype);

        /// <summary>
        /// Ends the current incident
        /// </summary>
        void EndIncident();

        /// <summary>
        /// Save a copy of incident data to another place
        /// </summary>
        bool ExportIncidentData(string filePath);

        /// <summary>
        /// Returns a string value for server status (See notes below)
        /// </summary>
        /// <returns>Status of the server: 00 = Not Started, 01 = Started, 02 = Active</returns>
        string GetServerStatus();


        /// <summary>
        /// Adds new subject to incident
        /// </summary>
        /// <returns>String value designating success. 
        /// <br> "00" = Success </br>
        /// <br> "01" = SB Server is not iniitalized (Start the SB Server) </br>
        /// <br> "02" = SB Server has already been initialized (Connection will be refused)</br>
        /// <br> "10" = Cannot add id 0</br>
        /// <br> "11" = Subject ID Is Empty </br>
        /// <br> "12" = Subject ID already exists</br>
        /// <br> "21" = Subject Name empty </br>
        /// </returns>
        string AddSubject(string subjectID = "", string subjectName = "", string subjectDOB = "");

        /// <summary>
        /// Used to update subject data but NOT the ID
        /// </summary>
        /// <returns>String value designating success. "00" = Success, None = Fail</returns>
        string UpdateSubject(string subjectID = "", string subjectName = "", string subjectDOB = "");

        /// <summary>
        /// Used to choose which subject ID the client should display at instantiation
        /// </summary>
        string SwitchActiveSubject(string subjectID = "");

        /// <summary>
        /// Used to track incident event
        /// </summary>
        void SetLogFile(bool enabled, string filepath = "");

        /// <summary>
        /// Returns last error recorded during or before the event
        /// </summary>
        /// <returns>String value that returns the last logged error message (if collected)</returns>
        string GetLastError();

    }
}
