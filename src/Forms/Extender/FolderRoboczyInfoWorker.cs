using System;
using System.IO;
using Soneta.Business;
using Soneta.Business.UI;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.FolderRoboczyInfoWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class FolderRoboczyInfoWorker
    {
        [Action("/&SaldeoSMART/&Folder roboczy",
            Description = "Import dokumentów z Saldeo",
            Priority = 11000,
            Icon = ActionIcon.Synchronize,
            Mode = ActionMode.SingleSession,
            Target = ActionTarget.ToolbarWithText
            )]
        public MessageBoxInformation ToDo()
        {
            return new MessageBoxInformation("Czy wykonać operację ?")
            {
                Text = "Opis operacji",
                YesHandler = () => folder(),
                NoHandler = () => "Operacja przerwana",
            };
        }

        /// <summary>
        /// Returns the first failure it meets, or the directory path when every check passes.
        /// </summary>
        private string folder()
        {
            string roboczyDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            roboczyDir += @"\saldeo";
            if (!Directory.Exists(roboczyDir))
                return "Katalog roboczy " + roboczyDir + " nie istnieje";
            try
            {
                // The file list is discarded; the call only proves the directory can be read.
                Directory.GetFiles(roboczyDir);
            }
            catch (Exception ex)
            {
                return "Katalog roboczy: " + roboczyDir + "\n" + ex.Message;
            }
            string testFilePath = roboczyDir + @"\test.txt";
            bool utworzony = false;
            try
            {
                if (!File.Exists(testFilePath))
                {
                    // Disposing the writer at once leaves an empty file and releases its handle,
                    // so the delete below can succeed.
                    using (File.CreateText(testFilePath))
                    {
                        // Plik utworzony
                    }
                    // Records that this method created the file, so a test.txt that was already
                    // there is never deleted. In that case no write check is made.
                    utworzony = true;
                }
            }
            catch (Exception ex)
            {
                return "Katalog roboczy: " + roboczyDir + "\nBłąd tworzenia pliku testowego " + ex.Message;
            }

            try
            {
                if (utworzony)
                    File.Delete(testFilePath);
            }
            catch (Exception ex)
            {
                return "Katalog roboczy: " + roboczyDir + "Błąd usuwania pliku testowego\n" + ex.Message;
            }
            return "Katalog roboczy: " + roboczyDir;
        }
    }
}
