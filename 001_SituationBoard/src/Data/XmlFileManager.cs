using SituationBoard.Models;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using System;
using SituationBoard.TCP;


namespace SituationBoard.Data
{
    /// <summary>
    /// Legacy from VB.  Only get function for now.  Future could be converting data file to a database and populating data sets.
    /// </summary>
    public static class XmlFileManager
    {
        /// <summary>
        /// Reads SBData.xml from the working directory. A missing file, a failed read or a null
        /// result each return an empty SerializedData. Errors are logged, not thrown.
        /// </summary>
        public static SerializedData GetIncidentData()
        {
            SerializedData serializedData = new();
            string xmlfile = ".\\SBData.xml";
            if (File.Exists(xmlfile))
            {
                try
                {
                    XmlSerializer serializer = new(typeof(SerializedData));
                    // These handlers are called for XML that has no matching member. They do
                    // nothing, so that content is skipped and the read carries on.
                    serializer.UnknownNode += new  //could  add some data to the UI with this
                        XmlNodeEventHandler(serializer_UnknownNode);
                    serializer.UnknownAttribute +=   //could  add some data to the UI with this
                        new XmlAttributeEventHandler(serializer_UnknownAttribute);


                    using FileStream fs = new(xmlfile, FileMode.Open, FileAccess.Read);
                    SerializedData? deserialized = (SerializedData?)serializer.Deserialize(fs);
                    
                    if(deserialized is not null)
                    {
                        serializedData = deserialized;
                    }                   
                    fs.Close();
                    fs.Dispose();
                }
                catch (Exception ex)
                {
                    TCPLogging.Log($"Error retrieving data file: <Message> - {ex.Message}");
                }
            }
            return serializedData;
        }

        private static void serializer_UnknownNode(object? sender, XmlNodeEventArgs e)
        {
            
        }
        private static void serializer_UnknownAttribute(object? sender, XmlAttributeEventArgs e)
        {
            
        }

        
    }
}
