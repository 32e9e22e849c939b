/*
 * Loads SystemSettings.config from a folder and deserializes its XML into the static
 * SystemSettings property. Init must run before any code reads SystemSettings.
 */
using System.IO;
using VELLAREX.Helper;
using VELLAREX.Models;

namespace VELLAREX.BLL
{
    public class ConfigManager 
    {
        public static SystemSettings SystemSettings { get; set; }

        public static void Init(string folderPath)
        {
            SystemSettings = XmlSerializerHelper.ToObj<SystemSettings>(GetXml(folderPath, "SystemSettings.config"));
        }

        static string GetXml(string folderPath, string fileName)
        {
            // The folder path is joined by plain concatenation, so it needs a trailing separator:
            // "C:\cfg\" gives "C:\cfg\SystemSettings.config".
            string xmlFilePath = folderPath + fileName;
            if (File.Exists(xmlFilePath))
            {
                return File.ReadAllText(xmlFilePath);
            }
            else
            {
                throw new FileNotFoundException("Config File $" + xmlFilePath + " doesn't existed at all!");
            }
        }
    }
}
