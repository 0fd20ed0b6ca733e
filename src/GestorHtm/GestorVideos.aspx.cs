/*
 * Lets a web page manage the video files under the site's ~/Videos folder, and copy videos into it
 * from an FTP server. The local folder tree is read from disk into RadTreeView1, and each node's
 * Value holds its app-relative path. The upload, delete, create-folder and rename handlers resolve
 * their target from the checked node or a typed path, check it with RutaDentroDeVideos, append the
 * outcome to the TextBox1 log, reset the inputs and rebuild the tree. The FTP side keeps the
 * server, user and password in session, lists the remote server with NLST into RadTreeView2, and
 * downloads a chosen file into the checked local folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Web.Caching;
using System.Web.SessionState;
using Telerik.Web.UI;
using System.Net;


namespace GestorHtm
{
    public partial class GestorVideos : System.Web.UI.Page
    {
        /// <summary>
        /// Backed by session under page-prefixed keys, so the FTP server, user and password survive
        /// postbacks and are shared by every handler of the same session; each reads as null until
        /// first assigned.
        /// </summary>
        public string Ser { get { return (string)Session["GestorVideos.Ser"]; } set { Session["GestorVideos.Ser"] = value; } }
        public string Usr { get { return (string)Session["GestorVideos.Usr"]; } set { Session["GestorVideos.Usr"] = value; } }
        public string Ctr { get { return (string)Session["GestorVideos.Ctr"]; } set { Session["GestorVideos.Ctr"] = value; } }

        /// <summary>
        /// Overwritten on each pass of AddDeleteDependencyForFile, so it ends up holding only the
        /// last callback; each cache entry keeps its own delegate reference passed to Cache.Insert.
        /// </summary>
        private CacheItemRemovedCallback callBack;

        private List<UploadedFileInfo> uploadedFiles = new List<UploadedFileInfo>();
        public List<UploadedFileInfo> UploadedFiles
        {
            get { return uploadedFiles; }
            set { uploadedFiles = value; }
        }

        /// <summary>
        /// The tree is built from disk only on the first request; on postbacks it keeps the nodes
        /// the control restores itself, and handlers that change the folder rebuild it themselves
        /// after clearing it.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {

            if (!Page.IsPostBack)
            {
                FTPMO.Visible = false;
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"),"/Videos");
            }

        }

        /// <summary>
        /// Walks the directory depth first: subfolders are added and filled before the files of the
        /// same level, so in each node collection folders come ahead of files. rutaplus carries the
        /// app-relative path that matches _path.
        /// </summary>
        private void PopulateTreeViewFromDirectory(RadTreeNodeCollection nodes, String _path, String rutaplus)
        {

            foreach (String strfolder in Directory.GetDirectories(_path))
            {
                // Create a new tree node for each folder
                RadTreeNode nodfolder = new RadTreeNode();

                nodfolder.Text = System.IO.Path.GetFileName(strfolder);
                nodfolder.ImageUrl = "~/imagens/iconos/folder.gif";
                // Only folder nodes get this attribute; Nododirectory tests it to tell folders
                // from files.
                nodfolder.Attributes["Category"] = "Folder";
                // Example: rutaplus "/Videos" and a folder "a" give Value "/Videos/a", and a file
                // clip.mp4 inside it later gets "/Videos/a/clip.mp4". Handlers rebuild physical
                // paths by prefixing Server.MapPath("~/") to this value.
                nodfolder.Value = rutaplus + "/" + System.IO.Path.GetFileName(strfolder);

                ///plegado de los nodos unidos a el nodo actual
                nodes.Add(nodfolder);
                PopulateTreeViewFromDirectory(nodfolder.Nodes, strfolder, rutaplus + "/" + System.IO.Path.GetFileName(strfolder));

            }


            // Files whose extension fails IsSupportedFileType are left out, so only videos and
            // folders appear in the tree.
            foreach (String strfile in Directory.GetFiles(_path))
            {

                if (IsSupportedFileType(strfile))
                {
                    RadTreeNode nodfile = new RadTreeNode();

                    nodfile.Text = System.IO.Path.GetFileName(strfile);
                    nodfile.ImageUrl = "~/imagens/iconos/iconoVideo.png";
                    nodfile.Value = rutaplus + "/" + System.IO.Path.GetFileName(strfile);

                    // Add a node for each file, 
                    nodes.Add(nodfile);
                }

            }

        }

        /// <summary>
        /// The pattern is anchored at the end and ignores case. Example: "clip.MP4" matches, while
        /// "clip.mp4.txt" and "clipmp4" do not.
        /// </summary>
        private bool IsSupportedFileType(string file)
        {
            // Add or remove extensions for the types of files that you want to show in the TreeView.
            string patron = @"(\.mp4|\.wna|\.avi|\.m4v)$";
            return Regex.IsMatch(file, patron, RegexOptions.IgnoreCase);
        }



        /// <summary>
        /// boton para el upload de los videos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Default target is the Videos root; when exactly one node is checked, its
            // app-relative Value is appended to the site root instead.
            String direccion = Server.MapPath("~/Videos");
            if (direccionNodo() != null)
            {
                direccion = Server.MapPath("~/") + direccionNodo();
            }
            // Any file with an unsupported extension is turned into an exception so that it lands
            // in the catch and is logged as a failure, while the rest of the batch continues.
            if (RadAsyncUpload1.UploadedFiles.Count > 0)
            {
                foreach (UploadedFile file in RadAsyncUpload1.UploadedFiles)
                {
                    try
                    {
                        if (!IsSupportedFileType(file.GetName())) throw new UnauthorizedAccessException();
                        // The true argument overwrites a file of the same name already in the
                        // target folder.
                        file.SaveAs(System.IO.Path.Combine(direccion, file.GetName()), true);
                        // direccionNodo() is re-read for the message; when not exactly one node is
                        // checked it returns null, so the folder part is empty, and it also
                        // appends the warning to the log again.
                        TextBox1.Text = TextBox1.Text + "\n Se ha subido correctamente el video " + file.GetName() + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se  podido subir el video " + file.GetName() + " al servidor en la carpeta " + direccionNodo() + ".";

                    }

                    
                }

            }

            // Runs after the loop for every uploaded file, whether it was saved or rejected,
            // scheduling deletion of the same-named file under the upload control's TargetFolder.
            AddDeleteDependencyForFile(RadAsyncUpload1.UploadedFiles);



            // Resets the path label and input boxes to their placeholder texts, which other
            // handlers compare against, then rebuilds the tree so the new files show up.
            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");
        }

        /// <summary>
        /// Returns the Value (app-relative path) of the single checked node. When the checked count
        /// is zero or several it appends the warning to TextBox1 and returns null; callers test for
        /// null or pass it into string concatenation, where it becomes empty.
        /// </summary>
        protected String direccionNodo()
        {//devuelve la direccion del nodo
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                // Iterate trought the RadTreeView checked nodes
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
        /// Same rule as direccionNodo, but returns the node's display Text, which is the bare file
        /// or folder name.
        /// </summary>
        protected String NombreNodo()
        {//devuelve el nombre del nodo
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                // Iterate trought the RadTreeView checked nodes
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
        /// True only when exactly one node is checked and it carries the Folder category; a single
        /// checked file node gives false without a message, while any other count also logs the
        /// warning.
        /// </summary>
        protected bool Nododirectory()
        {//indica si el nodo es una carpeta
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                // Iterate trought the RadTreeView checked nodes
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

        /// <summary>
        /// For each uploaded file, puts a cache entry keyed by the client file name whose value is
        /// the physical path; when the entry leaves the cache the callback deletes that path.
        /// </summary>
        private void AddDeleteDependencyForFile(UploadedFileCollection uploadedFileCollection)
        {

            foreach (UploadedFile file in uploadedFileCollection)
            {
                // With an absolute expiry of now plus 10 minutes and TimeSpan.Zero as the sliding
                // expiry, the entry expires 10 minutes after upload no matter how often it is
                // read.
                TimeSpan dependencyTimeout = TimeSpan.FromMinutes(10);

                // The callback
                this.callBack =
                    new CacheItemRemovedCallback((key, path, reason) =>
                    {
                        // The path argument is the cached value, which is the physical file path
                        // inserted below; File.Delete on a path that no longer exists does not
                        // throw.
                        System.IO.File.Delete((string)path);
                    });

                string filePath =
                    System.IO.Path.Combine(Server.MapPath(RadAsyncUpload1.TargetFolder), file.GetName());



                // Attach the dependency
                this.Context.Cache.Insert(file.FileName, filePath,
                    null, DateTime.Now.Add(dependencyTimeout), TimeSpan.Zero,
                    CacheItemPriority.Normal, this.callBack);
            }
        }

        /// <summary>
        /// Deletes the file or folder whose app-relative path the client placed in TextBox5; the
        /// path is copied to Label7 and compared with its placeholder text to detect that nothing
        /// was chosen.
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)
        {
            Label7.Text = TextBox5.Text;
            if (Label7.Text == "Aqui aparecera la selecionada ruta")
            {
                Response.Write("<script language=javascript>alert('Primero selecione un elemento de la lista');</script>");
            }
            else
            {
                // The extension test is a case-sensitive substring search anywhere in the path.
                // Example: "/Videos/a/clip.mp4" takes the file branch, while "/Videos/a" takes the
                // folder branch.
                if ((Label7.Text.IndexOf(".mp4") != -1) || (Label7.Text.IndexOf(".m4v") != -1) || (Label7.Text.IndexOf(".avi") != -1) || (Label7.Text.IndexOf(".wna") != -1))
                {

                    try
                    {
                        // Rejects any path that resolves outside the Videos folder, including the
                        // Videos root itself; the thrown exception is only there to reach the
                        // catch and log the failure.
                        if (!RutaDentroDeVideos(Server.MapPath("~/") + Label7.Text))
                        {
                            throw new UnauthorizedAccessException();
                        }
                        // Deleting a missing file would not throw, so this check is what turns a
                        // stale or mistyped path into the failure message.
                        if (!File.Exists(Server.MapPath("~/") + Label7.Text)) throw new FileNotFoundException();
                        File.Delete(Server.MapPath("~/") + Label7.Text);
                        TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente el video " + Label7.Text + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se podido borrar el video o no hay ningun video selecionado.";

                    }
                }
                else
                {
                    try
                    {
                        if (!RutaDentroDeVideos(Server.MapPath("~/") + Label7.Text))
                        {
                            throw new UnauthorizedAccessException();
                        }
                        // Directory.Delete without the recursive flag throws on a non-empty
                        // folder, so the contents are cleared first.
                        Borradorecursivo(Server.MapPath("~/") + Label7.Text);
                        Directory.Delete(Server.MapPath("~/") + Label7.Text);
                        TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente la carpeta " + Label7.Text + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se podido borrar la carpeta o no hay ninguna carpeta selecionada.";

                    }
                }
                // Reset and rebuild run in both branches, including after a failure, so the tree
                // always mirrors the disk afterwards.
                Label7.Text = "Aqui aparecera la selecionada ruta";
                TextBox3.Text = "";
                TextBox4.Text = "Recuerda indicar la extension del archivo";
                RadTreeView1.Nodes.Clear();
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");
            }
        }

        /// <summary>
        /// Normalises both paths with GetFullPath, which resolves ".." segments and mixed
        /// separators, then requires the candidate to start with the Videos folder plus a trailing
        /// separator. Example: with base C:\site\Videos\, C:\site\/Videos/a/clip.mp4 passes;
        /// C:\site\/Videos/../web.config resolves to C:\site\web.config and fails;
        /// C:\site\VideosX\f fails because of the separator; C:\site\Videos itself fails too.
        /// </summary>
        private bool RutaDentroDeVideos(String ruta)
        {
            string baseVideos = System.IO.Path.GetFullPath(Server.MapPath("~/Videos")).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string rutaCompleta = System.IO.Path.GetFullPath(ruta);
            return rutaCompleta.StartsWith(baseVideos, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes every file at this level, then recurses into each subfolder and removes it once
        /// it is empty; the folder passed in is left in place, and its caller deletes it.
        /// </summary>
        protected void Borradorecursivo(String ruta)
        {
            foreach (String archivo in Directory.GetFiles(ruta))
            {
                File.Delete(archivo);
            }

            foreach (String carpeta in Directory.GetDirectories(ruta))
            {
                Borradorecursivo(carpeta);
                Directory.Delete(carpeta);
            }
        }

        /// <summary>
        /// RadioButton1 creates the typed folder under the Videos root; RadioButton2 creates it
        /// inside the single checked folder node; with neither selected, only a prompt is logged.
        /// </summary>
        protected void RadButton1_Click(object sender, EventArgs e)
        {
            if (RadioButton1.Checked)
            {
                try
                {
                    // TextBox3 is user input, so a name containing ".." is caught here when it
                    // resolves outside Videos; an empty name resolves to the root itself and is
                    // rejected too.
                    if (!RutaDentroDeVideos(Server.MapPath("~/Videos/") + TextBox3.Text)) throw new UnauthorizedAccessException();
                    Directory.CreateDirectory(Server.MapPath("~/Videos/") + TextBox3.Text);
                    TextBox1.Text = TextBox1.Text + "\nSe ha creardo la carpeta " + TextBox3.Text + " en la raíz.";
                }
                catch
                {
                    TextBox1.Text = TextBox1.Text + "\nNo se podido crear la carpeta en la raíz.";
                }

            }
            else if (RadioButton2.Checked)
            {
                // Nododirectory requires exactly one checked node that is a folder; a checked file
                // leads to the "choose destination first" message.
                if (Nododirectory())
                {
                    try
                    {
                        if (!RutaDentroDeVideos(Server.MapPath("~/") + direccionNodo() + "/" + TextBox3.Text)) throw new UnauthorizedAccessException();
                        // CreateDirectory also creates missing intermediate folders and does
                        // nothing if the folder already exists.
                        Directory.CreateDirectory(Server.MapPath("~/") + direccionNodo() + "/" + TextBox3.Text);
                        TextBox1.Text = TextBox1.Text + "\nSe ha creado la carpeta " + TextBox3.Text + " dentro de la carpeta " + direccionNodo();
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\nNose podido crear la carpeta en " + direccionNodo() + ".";
                    }
                }
                else
                {
                    TextBox1.Text = TextBox1.Text + "\nElige primero el destino de la carpeta.";

                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text + "\nElige primero el destino de la carpeta.";
            }

            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");
        }

        /// <summary>
        /// Clears the whole operation log.
        /// </summary>
        protected void RadButton2_Click(object sender, EventArgs e)
        {
            TextBox1.Text = "";
        }

        /// <summary>
        /// Renames the single checked node to the name in TextBox4, keeping it in the same parent
        /// folder.
        /// </summary>
        protected void RadButton3_Click(object sender, EventArgs e)
        {
            if (direccionNodo() != null)
            {
                try
                {
                    // The parent path is the node value cut at the last occurrence of the node
                    // name. Example: Value "/Videos/a/clip.mp4" with name "clip.mp4" gives ruta
                    // "/Videos/a/", so a new name "b.mp4" targets "/Videos/a/b.mp4".
                    String ruta = direccionNodo().Substring(0, direccionNodo().LastIndexOf(NombreNodo()));
                    if (!RutaDentroDeVideos(Server.MapPath("~/") + ruta + TextBox4.Text))
                    {
                        throw new UnauthorizedAccessException();
                    }
                    // A node whose name contains a video extension is treated as a file, and the
                    // new name must itself pass IsSupportedFileType; otherwise the client gets an
                    // alert and nothing moves.
                    if ((NombreNodo().IndexOf(".m4v") != -1) || (NombreNodo().IndexOf(".mp4") != -1) || (NombreNodo().IndexOf(".avi") != -1) || (NombreNodo().IndexOf(".wna") != -1))
                    {
                        if (IsSupportedFileType(TextBox4.Text))
                        {
                            File.Move(Server.MapPath("~/") + direccionNodo(), Server.MapPath("~/") + ruta + TextBox4.Text);
                            TextBox1.Text = TextBox1.Text + "\nSe ha renombrado el video " + NombreNodo() + " a " + TextBox4.Text;
                        }
                        else
                        {
                            Response.Write("<script language=javascript>alert('Las extensiones permitidas son .mp4, .m4v, .avi y .wna');</script>");
                        }

                    }
                    else
                    {
                        // Folder nodes may only be renamed to names without a dot, and any dotted
                        // name gets the same extension alert.
                        if (TextBox4.Text.IndexOf(".") == -1)
                        {
                            // Directory.Move throws when the target already exists, and the catch
                            // turns that into the failure message.
                            Directory.Move(Server.MapPath("~/") + direccionNodo(), Server.MapPath("~/") + ruta + TextBox4.Text);
                            TextBox1.Text = TextBox1.Text + "\nSe ha renombrado la carpeta " + NombreNodo() + " a " + TextBox4.Text;
                        }
                        else
                        {
                            Response.Write("<script language=javascript>alert('Las extensiones permitidas son .mp4, .m4v, .avi y .wna');</script>");

                        }


                    }
                }
                catch
                {
                    TextBox1.Text = TextBox1.Text + "\nNo se podido renombrar " + NombreNodo() + " a " + TextBox4.Text + ".";
                }
                Label7.Text = "Aqui aparecera la selecionada ruta";
                TextBox3.Text = "";
                TextBox4.Text = "Recuerda indicar la extension del archivo";
                RadTreeView1.Nodes.Clear();
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");
            }
        }

        /// <summary>
        /// Connects to the FTP server: each session value is replaced only when its box is
        /// non-empty, so a blank box keeps the value from an earlier connect.
        /// </summary>
        protected void RadButton4_Click(object sender, EventArgs e)
        {
            if (RadTextBox2.Text != "")
            {
                Ser = RadTextBox2.Text;
            }
            if (RadTextBox1.Text != "")
            {
                Usr = RadTextBox1.Text;
            }
            if (RadTextBox3.Text != "")
            {
                Ctr = RadTextBox3.Text;

            }
            Label12.Text = "";
            try
            {

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + Ser);
                request.Method = "NLST";
                request.Credentials = new NetworkCredential(Usr, Ctr);
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string linea = reader.ReadLine();
                ArrayList ArrayFTP = new ArrayList();
                while (linea != null)
                {
                    ArrayFTP.Add(linea);
                    linea = reader.ReadLine();
                }
                response.Close();


                // Ser.Length is passed so that CargartreeviewFTP can strip the server prefix from
                // each node value.
                CargartreeviewFTP(RadTreeView2.Nodes, ArrayFTP, Ser, Ser.Length);

                #region datos ocultos
                // Only reached when the listing succeeded: it locks the credential boxes, swaps
                // the connect button for the disconnect one and enables the download controls; any
                // failure shows the error in Label12 instead.
                RadTextBox1.ReadOnly = true;
                RadTextBox2.ReadOnly = true;
                RadTextBox3.ReadOnly = true;

                RadButton4.Visible = false;
                RadButton6.Visible = true;

                Label13.Enabled = true;
                RadioButton3.Enabled = true;
                RadTextBox6.Enabled = true;
                RadButton7.Enabled = true;

                #endregion
            }
            catch
            {
                Label12.Text = "Los datos introducidos son incorrectos,por favor vuelva a intentarlo";
            }
        }

        /// <summary>
        /// Builds RadTreeView2 from one NLST listing. Names that pass IsSupportedFileType become
        /// file nodes, and every other name is treated as a folder and listed again with redirFTP,
        /// so each non-video entry costs one more FTP request.
        /// </summary>
        private void CargartreeviewFTP(RadTreeNodeCollection nodes, ArrayList _path, String rutaplus, int serv)
        {


            try
            {
                foreach (string linea in _path)
                {
                    if (IsSupportedFileType(linea))
                    {
                        RadTreeNode nodfile = new RadTreeNode();

                        nodfile.Text = System.IO.Path.GetFileName(linea);
                        nodfile.ImageUrl = "~/imagens/iconos/iconoVideo.png";
                        string rutatotal2 = rutaplus + "/" + System.IO.Path.GetFileName(linea);
                        // Drops the server name and the following slash. Example: Ser "host"
                        // (length 4), rutaplus "host", name "clip.mp4" give "host/clip.mp4", and
                        // Substring(5) is "clip.mp4"; one level down, "host/dir/clip.mp4" gives
                        // "dir/clip.mp4".
                        nodfile.Value = rutatotal2.Substring(serv + 1);

                        // Add a node for each file, 
                        nodes.Add(nodfile);
                    }
                    else
                    {
                        RadTreeNode nodfolder = new RadTreeNode();

                        nodfolder.Text = System.IO.Path.GetFileName(linea);
                        nodfolder.ImageUrl = "~/imagens/iconos/folder.gif";
                        nodfolder.Attributes["Category"] = "Folder";
                        string rutatotal = rutaplus + "/" + System.IO.Path.GetFileName(linea);
                        nodfolder.Value = rutatotal.Substring(serv + 1);

                        ///plegado de los nodos unidos a el nodo actual
                        nodes.Add(nodfolder);
                        try
                        {
                            // When the listing fails, redirFTP returns null, and the inner call's
                            // foreach over null throws into its own outer catch, leaving this
                            // folder node with no children while its siblings still load.
                            CargartreeviewFTP(nodfolder.Nodes, redirFTP(rutaplus + "/" + System.IO.Path.GetFileName(linea)), rutaplus + "/" + System.IO.Path.GetFileName(linea), serv);
                        }
                        catch
                        {

                        }
                    }


                }
            }
            catch
            { }

        }
        /// <summary>
        /// Issues NLST on the given "server/path" with the session credentials and returns the
        /// lines; on any error it reports in Label12 and returns null.
        /// </summary>
        protected ArrayList redirFTP(String path)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + path);
                request.Method = "NLST";
                request.Credentials = new NetworkCredential(Usr, Ctr);
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string linea = reader.ReadLine();
                ArrayList ArrayFTP = new ArrayList();
                while (linea != null)
                {
                    ArrayFTP.Add(linea);
                    linea = reader.ReadLine();
                }
                response.Close();



                return ArrayFTP;
            }
            catch
            {
                Label12.Text = "Error al leer los archivos ftp";
                return null;
            }
        }

        /// <summary>
        /// Disconnects from the FTP side by blanking the session credentials, unlocking and
        /// clearing the boxes, emptying the remote tree and disabling the download controls, which
        /// undoes the connect handler.
        /// </summary>
        protected void RadButton6_Click(object sender, EventArgs e)
        {
            Ser = "";
            Usr = "";
            Ctr = "";

            #region visibilidad de los parametros ftp


            RadTextBox1.ReadOnly = false;
            RadTextBox2.ReadOnly = false;
            RadTextBox3.ReadOnly = false;


            RadTextBox1.Text = "";
            RadTextBox2.Text = "";
            RadTextBox3.Text = "";
            RadTreeView2.Nodes.Clear();


            RadButton4.Visible = true;
            RadButton6.Visible = false;
            Label12.Text = "";


            RadTextBox6.Enabled = false;


            #endregion
            Label13.Enabled = false;
            RadioButton3.Enabled = false;
            RadTextBox6.Enabled = false;
            RadButton7.Enabled = false;


        }


        /// <summary>
        /// The rename option enables the box for the new local file name.
        /// </summary>
        protected void RadioButton3_CheckedChanged(object sender, EventArgs e)
        {
            RadTextBox6.Enabled = true;
        }

        /// <summary>
        /// The other option disables it, and the download then keeps the remote file name.
        /// </summary>
        protected void RadioButton4_CheckedChanged(object sender, EventArgs e)
        {
            RadTextBox6.Enabled = false;
        }

        /// <summary>
        /// Downloads the remote file whose path the client placed in RadTextBox5 into the single
        /// checked local folder. Label13 and Label14 hold the two chosen values, and their
        /// placeholder texts mean that nothing was chosen.
        /// </summary>
        protected void RadButton7_Click(object sender, EventArgs e)
        {
            Label13.Text = RadTextBox5.Text;
            Label14.Text = TextBox6.Text;
            if (Label14.Text != "Marque la casilla" && Label13.Text != " Seleciona el archivo de la lista a subir")
            {
                // Only video extensions are downloaded; anything else, such as a remote folder
                // path, is logged as an invalid file.
                if (IsSupportedFileType(Label13.Text))
                {
                    // Takes the text after the last slash. Example: "/dir/clip.mp4" gives
                    // "clip.mp4"; with no slash, LastIndexOf returns -1 and the whole text is
                    // kept.
                    int ultimobarra = Label13.Text.LastIndexOf("/");
                    string nombreArchivo = Label13.Text.Substring(ultimobarra + 1);
                    if (RadioButton3.Checked == true)
                    {
                        try
                        {
                            TextBox1.Text = TextBox1.Text + "\n" + Server.MapPath("~") + direccionNodo() + "/" + nombreArchivo;
                            // The new name must be a video and stay inside Videos. When not
                            // exactly one node is checked, direccionNodo() is null and
                            // concatenates as empty, so the target falls in the application root
                            // and fails this check.
                            if (!IsSupportedFileType(RadTextBox6.Text) || !RutaDentroDeVideos(Server.MapPath("~") + direccionNodo() + "/" + RadTextBox6.Text))
                            {
                                throw new UnauthorizedAccessException();
                            }

                            string sentencia = "ftp://" + Ser + Label13.Text;
                            Uri uri = new Uri(sentencia);
                            // This return leaves the method directly, skipping both the log
                            // message and the label reset at the end.
                            if (uri.Scheme != Uri.UriSchemeFtp)
                            {
                                return;
                            }
                            FtpWebRequest reqFTP;
                            // Create FtpWebRequest object 
                            reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);

                            // Set Credintials
                            reqFTP.Credentials = new NetworkCredential(Usr, Ctr);

                            // By default KeepAlive is true, where the control connection is 
                            // not closed after a command is executed.
                            reqFTP.KeepAlive = false;

                            // Set the requeststate to a downloadfile operation.
                            reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;

                            // Set the Option to use Binary 
                            reqFTP.UseBinary = true;

                            // Set the proxy to null. Under current settings
                            //this would use the ieproxy.
                            reqFTP.Proxy = null;

                            // Now specify the connection type
                            // if set to true then use passive connection
                            // if set to false then use actrive connection
                            reqFTP.UsePassive = false;
                            // Retrieve the response from the FTP request and catch the stream
                            // containing the response into a responseReader.
                            using (FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse())
                            using (Stream InputStream = response.GetResponseStream())
                            using (FileStream OutputStream = new FileStream(Server.MapPath("~") + direccionNodo() + "/" + RadTextBox6.Text, FileMode.Create))
                            {
                                int readCount;

                                // Copies in 2048-byte chunks until Read returns 0 at end of
                                // stream. FileMode.Create overwrites an existing local file, and
                                // the using blocks close the file, stream and response even when a
                                // read fails.
                                int bufferSize = 2048;
                                byte[] buffer = new byte[bufferSize];
                                readCount = InputStream.Read(buffer, 0, bufferSize);
                                while (readCount > 0)
                                {
                                    OutputStream.Write(buffer, 0, readCount);
                                    readCount = InputStream.Read(buffer, 0, bufferSize);
                                }
                            }

                            // Rebuilt only after a successful copy, so the downloaded file appears
                            // in the local tree.
                            RadTreeView1.Nodes.Clear();
                            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");

                            TextBox1.Text = TextBox1.Text + "\n Se descargado correctamente el video " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + "  y se ha renombrando a" + RadTextBox6.Text + ".";


                        }
                        catch
                        {
                            TextBox1.Text = TextBox1.Text + "\n No se  podido subir el video " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";
                        }
                    }
                    else
                    {
                        // Same download, but the local file keeps the remote name taken above.
                        string sentencia = "ftp://" + Ser + Label13.Text;

                        try
                        {
                            TextBox1.Text = TextBox1.Text + "\n" + Server.MapPath("~") + direccionNodo() + "/" + nombreArchivo;
                            // Checks the same local target that the FileStream below opens, so a
                            // remote name cannot place the file outside Videos.
                            if (!RutaDentroDeVideos(Server.MapPath("~") + direccionNodo() + "/" + nombreArchivo))
                            {
                                throw new UnauthorizedAccessException();
                            }

                            Uri uri = new Uri(sentencia);
                            if (uri.Scheme != Uri.UriSchemeFtp)
                            {
                                return;
                            }
                            FtpWebRequest reqFTP;

                            // Create FtpWebRequest object 
                            reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);

                            // Set Credintials
                            reqFTP.Credentials = new NetworkCredential(Usr, Ctr);

                            // By default KeepAlive is true, where the control connection is 
                            // not closed after a command is executed.
                            reqFTP.KeepAlive = false;

                            // Set the requeststate to a downloadfile operation.
                            reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;

                            // Set the Option to use Binary 
                            reqFTP.UseBinary = true;

                            // Set the proxy to null. Under current settings
                            //this would use the ieproxy.
                            reqFTP.Proxy = null;

                            // Now specify the connection type
                            // if set to true then use passive connection
                            // if set to false then use actrive connection
                            reqFTP.UsePassive = false;
                            // Retrieve the response from the FTP request and catch the stream
                            // containing the response into a responseReader.
                            using (FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse())
                            using (Stream InputStream = response.GetResponseStream())
                            using (FileStream OutputStream = new FileStream(Server.MapPath("~") + direccionNodo() + "/" + nombreArchivo, FileMode.Create))
                            {
                                int readCount;

                                int bufferSize = 2048;
                                byte[] buffer = new byte[bufferSize];
                                readCount = InputStream.Read(buffer, 0, bufferSize);
                                while (readCount > 0)
                                {
                                    OutputStream.Write(buffer, 0, readCount);
                                    readCount = InputStream.Read(buffer, 0, bufferSize);
                                }
                            }

                            // Rebuilds the local tree after the copy, as the rename branch does.
                            RadTreeView1.Nodes.Clear();
                            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos");

                            TextBox1.Text = TextBox1.Text + "\n Se descargado correctamente el video " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";


                        }
                        catch
                        {
                            TextBox1.Text = TextBox1.Text + "\n No se  podido subir el video " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";
                        }
                    }
                }
                else
                {
                    TextBox1.Text = TextBox1.Text + "\n La ruta elegida no tiene un archivo válido";
                }

            }
            else
            {
                TextBox1.Text = TextBox1.Text + "\n No se han elegido alguno o ambas rutas de origen i destino";

            }
            // Puts both labels back to the placeholder texts that the test at the top of this
            // handler checks.
            Label14.Text = "Marque la casilla";
            Label13.Text = " Seleciona el archivo de la lista a subir";
        }

        /// <summary>
        /// Hides the FTP panel and shows the button that reopens it.
        /// </summary>
        protected void RadButton8_Click(object sender, EventArgs e)
        {
            RadButton5.Visible = true;
            FTPMO.Visible = false;
        }

        /// <summary>
        /// Shows the FTP panel, which Page_Load hides on first load, and hides the button that
        /// opened it.
        /// </summary>
        protected void RadButton5_Click(object sender, EventArgs e)
        {

            RadButton5.Visible = false;
            FTPMO.Visible = true;

        }
    }
}
