/*
 * Lists the .htm/.html files and all folders under ~/PáginasUSER in a tree, and deletes the file
 * or folder whose site-relative path is typed into TextBox5. On the first request the tree is
 * filled recursively from disk. Button3_Click copies the typed path into Label7 and checks it
 * before acting. It maps the path with RutaDentroDePaginas, which refuses anything outside the
 * base folder, then deletes the file, or empties and removes the folder. It appends a status line
 * to TextBox1, which acts as a running log that RadButton2 clears, and then rebuilds the tree.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Telerik.Web.UI;

namespace GestorHtm
{
    public class GestorHTM : System.Web.UI.Page
    {
        protected RadStyleSheetManager RadStyleSheetManager1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected RadScriptManager RadScriptManager1;
        protected RadAjaxManager RadAjaxManager1;
        protected System.Web.UI.WebControls.Label Label3;
        protected RadTreeView RadTreeView1;
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected RadButton RadButton2;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.TextBox TextBox5;
        protected System.Web.UI.WebControls.Label Label7;
        protected RadButton Button3;
        protected System.Web.UI.WebControls.Label Label1;

        /// <summary>
        /// Being static, each of these holds one value shared by every request to the application,
        /// not one per page instance.
        /// </summary>
        public static string Ser, Usr, Ctr;

        public List<UploadedFileInfo> UploadedFiles
        {
            get { return uploadedFiles; }
            set { uploadedFiles = value; }
        }

        /// <summary>
        /// Created anew with each page instance, so it starts empty on every request.
        /// </summary>
        private List<UploadedFileInfo> uploadedFiles = new List<UploadedFileInfo>();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The tree is built only on the first request; after a delete, Button3_Click clears
            // and rebuilds it itself.
            if (!Page.IsPostBack)
            {
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/PáginasUSER"), "/PáginasUSER");
            }

        }

        /// <summary>
        /// Adds folders before files at each level and recurses into every folder, so empty folders
        /// are listed too. Value holds the site-relative path built from rutaplus: with
        /// "/PáginasUSER", folder "a" gets "/PáginasUSER/a" and file "x.htm" inside it gets
        /// "/PáginasUSER/a/x.htm". Only folder nodes get Category "Folder", and files failing
        /// IsSupportedFileType get no node.
        /// </summary>
        private void PopulateTreeViewFromDirectory(RadTreeNodeCollection nodes, string _path, string rutaplus)
        {
            string[] subDirectories = Directory.GetDirectories(_path);
            foreach (string subDirectory in subDirectories)
            {
                RadTreeNode node = new RadTreeNode();
                node.Text = Path.GetFileName(subDirectory);
                node.ImageUrl = "~/imagens/iconos/folder.gif";
                node.Attributes["Category"] = "Folder";
                node.Value = rutaplus + "/" + Path.GetFileName(subDirectory);
                nodes.Add(node);

                PopulateTreeViewFromDirectory(node.Nodes, subDirectory, rutaplus + "/" + Path.GetFileName(subDirectory));
            }

            string[] filePaths = Directory.GetFiles(_path);
            foreach (string filePath in filePaths)
            {
                if (IsSupportedFileType(filePath))
                {
                    RadTreeNode node = new RadTreeNode();
                    node.Text = Path.GetFileName(filePath);
                    node.ImageUrl = "~/imagens/iconos/html.gif";
                    node.Value = rutaplus + "/" + Path.GetFileName(filePath);
                    nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// The pattern is anchored at the end and ignores case, so "A.HTML" matches but "a.htm.bak"
        /// does not.
        /// </summary>
        private bool IsSupportedFileType(string file)
        {
            string patron = @"(\.htm|\.html)$";
            return Regex.IsMatch(file, patron, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns the Value of the one checked node; with zero or several checked nodes it logs
        /// the same warning to TextBox1 and returns null.
        /// </summary>
        protected string direccionNodo()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                foreach (RadTreeNode node in RadTreeView1.CheckedNodes)
                {
                    return node.Value;
                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text + "\n Has selecionado mas de un nodo!";
                return null;
            }
            return null;
        }

        /// <summary>
        /// Follows the same count rule as direccionNodo but returns the node's Text, the bare file
        /// or folder name.
        /// </summary>
        protected string NombreNodo()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                foreach (RadTreeNode node in RadTreeView1.CheckedNodes)
                {
                    return node.Text;
                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text + "\n Has selecionado mas de un nodo!";
                return null;
            }
            return null;
        }

        /// <summary>
        /// True only when exactly one node is checked and it carries Category "Folder"; file nodes
        /// give false.
        /// </summary>
        protected Boolean Nododirectory()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                foreach (RadTreeNode node in RadTreeView1.CheckedNodes)
                {
                    if (node.Attributes["Category"] == "Folder")
                    {
                        return true;
                    }
                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text + "\n Has selecionado mas de un nodo!";
                return false;
            }
            return false;
        }

        protected void Button3_Click(object sender, EventArgs e)
        {
            Label7.Text = TextBox5.Text;

            // The placeholder text and an empty box both mean nothing was chosen; the alert script
            // is written straight into the response.
            if (Label7.Text == "Aqui aparecera la selecionada ruta")
            {
                Response.Write("<script language=javascript>alert('Primero selecione un elemento de la lista');</script>");
            }
            else
            {
                if (Label7.Text == "")
                {
                    Response.Write("<script language=javascript>alert('Primero selecione un elemento de la lista');</script>");
                }
                else
                {
                    // Any path containing ".htm" in any letter case is treated as a file, including a folder whose
                    // name contains ".htm"; File.Delete on a folder path then fails and lands in
                    // the catch.
                    if (Label7.Text.IndexOf(".htm", StringComparison.OrdinalIgnoreCase) != -1 || Label7.Text.IndexOf(".html", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        try
                        {
                            // File.Delete does not throw for a missing file, so the explicit check
                            // sends that case to the catch and its failure message.
                            if (!File.Exists(RutaDentroDePaginas(Label7.Text))) throw new FileNotFoundException();
                            File.Delete(RutaDentroDePaginas(Label7.Text));
                            TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente la imagen " + Label7.Text + ".";
                        }
                        catch { TextBox1.Text = TextBox1.Text + "\n No se podido borrar el archivo o no hay ningun Imagen selecionado."; }
                    }
                    else
                    {
                        try
                        {
                            // Contents are removed first because Directory.Delete without the
                            // recursive flag throws on a non-empty folder.
                            string rutaCarpeta = RutaDentroDePaginas(Label7.Text);
                            Borradorecursivo(rutaCarpeta);
                            Directory.Delete(rutaCarpeta);
                            TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente la carpeta " + Label7.Text + ".";
                        }
                        catch { TextBox1.Text = TextBox1.Text + "\n No se podido borrar la carpeta o no hay ninguna carpeta selecionada."; }

                    }
                    // Runs after success or failure alike, resetting the label and redrawing the
                    // tree so removed entries disappear.
                    Label7.Text = "Aqui aparecera la selecionada ruta";

                    RadTreeView1.Nodes.Clear();
                    PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/PáginasUSER"), "/PáginasUSER");
                }
            }
        }

        /// <summary>
        /// Appends relativa to the site root and normalises it with GetFullPath, which collapses
        /// ".." segments. Example: "/PáginasUSER/../web.config" resolves to the root web.config,
        /// fails the prefix test and throws, and the caller's catch logs a failure. The trailing
        /// separator on baseDir also rejects the base folder itself and a sibling such as
        /// "PáginasUSER2".
        /// </summary>
        private string RutaDentroDePaginas(string relativa)
        {
            string baseDir = Path.GetFullPath(Server.MapPath("~/PáginasUSER")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string completa = Path.GetFullPath(Server.MapPath("~/") + relativa);
            if (!completa.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException();
            }
            return completa;
        }

        /// <summary>
        /// Deletes each file at this level, then recurses into each subfolder and removes it once
        /// it is empty; ruta itself is left for the caller. An exception stops the walk, and
        /// whatever was already deleted stays deleted.
        /// </summary>
        protected void Borradorecursivo(string ruta)
        {
            foreach (string archivo in Directory.GetFiles(ruta))
            {
                File.Delete(archivo);
            }
            foreach (string carpeta in Directory.GetDirectories(ruta))
            {
                Borradorecursivo(carpeta);
                Directory.Delete(carpeta);
            }
        }

        /// <summary>
        /// Clears only the log; the tree and Label7 are untouched.
        /// </summary>
        protected void RadButton2_Click(object sender, EventArgs e)
        {
            TextBox1.Text = "";
        }
    }
}
