// Stand-in for the Telerik.Web.UI control suite (commercial, not served by any registry here): plain Web
// Forms controls with only the members that the site's pages use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadButton : Button
    {
    }

    public class RadTextBox : TextBox
    {
    }

    /// <summary>The page's HTML, shown in a multi-line box and posted back as edited.</summary>
    public class RadEditor : TextBox
    {
        public RadEditor()
        {
            TextMode = TextBoxMode.MultiLine;
        }

        public string Content
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>A file input that takes several files; UploadedFiles are the files posted in it.</summary>
    public class RadAsyncUpload : WebControl
    {
        public string TargetFolder { get; set; }

        public UploadedFileCollection UploadedFiles
        {
            get
            {
                UploadedFileCollection archivos = new UploadedFileCollection();
                HttpFileCollection enviados = Page.Request.Files;
                string[] nombres = enviados.AllKeys;
                for (int i = 0; i < enviados.Count; i++)
                {
                    if (nombres[i] == UniqueID && enviados[i].FileName != "")
                    {
                        archivos.Add(new UploadedFile(enviados[i]));
                    }
                }
                return archivos;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.Form.Enctype = "multipart/form-data";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute("multiple", "multiple");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }

    public class UploadedFile
    {
        private readonly HttpPostedFile archivo;

        internal UploadedFile(HttpPostedFile archivo)
        {
            this.archivo = archivo;
        }

        public string FileName
        {
            get { return archivo.FileName; }
        }

        public string GetName()
        {
            return Path.GetFileName(FileName);
        }

        public string GetNameWithoutExtension()
        {
            return Path.GetFileNameWithoutExtension(FileName);
        }

        public string GetExtension()
        {
            return Path.GetExtension(FileName);
        }

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException(fileName);
            }
            archivo.SaveAs(fileName);
        }
    }

    public class UploadedFileCollection : List<UploadedFile>
    {
    }

    // Declared by the pages; nothing calls them.
    public class UploadedFileInfo
    {
    }

    public class RadStyleSheetManager : Control
    {
    }

    public class RadScriptManager : Control
    {
    }

    public class RadAjaxManager : Control
    {
    }

    public class RadTabStrip : Control
    {
    }

    public class RadProgressArea : Control
    {
    }
}

namespace Telerik.Web.UI.Widgets
{
    // The editor page imports this namespace; nothing in it is called.
    internal static class Espacio
    {
    }
}
