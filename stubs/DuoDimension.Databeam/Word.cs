// Stand-in for DuoDimension.Databeam's Word, which drives Microsoft Word, a host program that can't run here:
// the conversion is handed on to LibreOffice (soffice --headless --convert-to html).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DuoDimension.Databeam
{
    public class Word
    {
        private string documento;

        public Word(string licencia)
        {
        }

        public bool IsWordInstalled
        {
            get { return Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator).Any(d => File.Exists(Path.Combine(d, "soffice"))); }
        }

        /// <summary>0 when the document exists and is taken for the conversion.</summary>
        public int OpenDoc(string path)
        {
            if (!File.Exists(path))
            {
                return 1;
            }
            documento = path;
            return 0;
        }

        /// <summary>
        /// Writes the open document as HTML at path, in Windows-1252 as Word writes it, with its images
        /// beside it; 0 when done, 1 when LibreOffice wrote nothing.
        /// </summary>
        public int DocToHtml(string path)
        {
            string carpeta = Path.GetDirectoryName(path);
            string perfil = Path.Combine(Path.GetTempPath(), "soffice-" + Guid.NewGuid().ToString("N"));
            ProcessStartInfo inicio = new ProcessStartInfo("soffice", "-env:UserInstallation=file://" + perfil
                + " --headless --convert-to html --outdir \"" + carpeta + "\" \"" + documento + "\"");
            inicio.UseShellExecute = false;
            using (Process proceso = Process.Start(inicio))
            {
                proceso.WaitForExit();
            }
            Directory.Delete(perfil, true);

            string salida = Path.Combine(carpeta, Path.GetFileNameWithoutExtension(documento) + ".html");
            if (!File.Exists(salida))
            {
                return 1;
            }
            string html = File.ReadAllText(salida, Encoding.UTF8);
            File.Delete(salida);
            File.WriteAllText(path, html.Replace("charset=utf-8", "charset=windows-1252"), Encoding.GetEncoding(1252));
            return 0;
        }
    }
}
