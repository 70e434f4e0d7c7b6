/*
 * Tries to apply an Aspose.Imaging licence file and reports the outcome as a bool, logging the
 * exception when the licence cannot be set.
 */
using System;
using log4net;

namespace SysLocalLibrary
{
    public class FileProtectionAsposePDF
    {
        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(FileProtectionAsposePDF));
        private string m_strclassName = "FileProtectionAsposePDF";

        /// <summary>
        /// Sets the Aspose.Imaging licence from the given file; false when that fails.
        /// </summary>
        public bool IsValidAsposeLicense(string p_licPath)
        {
            try
            {
                Aspose.Imaging.License objLicense = new Aspose.Imaging.License();
                objLicense.SetLicense(p_licPath);
                return true;
            }
            catch (Exception ex)
            {
                // Logs the class and method names together with the exception; the caller sees
                // only false.
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : IsValidAsposeLicense()" + ex);
                return false;
            }
        }
    }
}
