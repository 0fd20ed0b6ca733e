/*
 * Manages an image folder tree under the site's ~/Imagenes directory, and lets a user copy images
 * into it from an FTP server. The tree views hold virtual paths such as "/Imagenes/sub/a.png" in
 * each node's Value, and every action rebuilds the local tree afterwards. Upload, delete,
 * create-folder and rename handlers get their target from the single checked node (direccionNodo,
 * NombreNodo, Nododirectory) or from text boxes, and most write targets go through RutaEnImagenes.
 * FTP connection data is kept in session state so that later postbacks (connect, list, download,
 * disconnect) reuse the same server and credentials. Each outcome is appended as a line of text to
 * TextBox1, which works as an activity log.
 */
namespace GestorHtm
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.IO;
    using Telerik.Web.UI;
    using System.Net;
    using System.Collections;

    public partial class GestorImagen : System.Web.UI.Page
    {
        public List<UploadedFileInfo> UploadedFiles
        {
            get { return uploadedFiles; }
            set { uploadedFiles = value; }
        }
        private List<UploadedFileInfo> uploadedFiles = new List<UploadedFileInfo>();
        /// <summary>
        /// Builds the local tree only on the first request, with the FTP panel hidden; on postbacks
        /// the tree keeps its nodes until a handler clears and rebuilds it.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                FTPMO.Visible = false; 
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"),"/Imagenes");
            }
        }

        //FUNCIONES PESTAÑA GESTION SERVIDOR

        private void PopulateTreeViewFromDirectory(RadTreeNodeCollection nodes, string _path, string rutaplus)
        {
                // Adds folders before files at each level, then recurses into each folder, so that
                // folder's contents become its child nodes. rutaplus grows with each level, so a
                // file two levels down gets a Value like "/Imagenes/a/b/c.jpg".
                string[] directories = Directory.GetDirectories(_path);

                foreach (var dir in directories)
                {
                    var childNode = new RadTreeNode()
                    {
                        Text = Path.GetFileName(dir),
                        ImageUrl = "~/imagens/iconos/folder.gif",

                    };
                    // The "Folder" attribute is what Nododirectory checks; file nodes never get
                    // it.
                    childNode.Attributes["Category"] = "Folder";
                    childNode.Value = rutaplus + "/" + Path.GetFileName(dir);
                    nodes.Add(childNode);

                    //call recursively to populate the children of the current node
                    PopulateTreeViewFromDirectory(childNode.Nodes, dir, rutaplus + "/" + Path.GetFileName(dir));
                }
                // Files whose extension is not an accepted image type are left out of the tree.
                string[] files = Directory.GetFiles(_path);
                {
                    foreach (var file in files)
                    {
                        if (this.IsSupportedFileType(file))
                        {
                            var childNode = new RadTreeNode()
                            {
                                Text = Path.GetFileName(file),
                                ImageUrl = "~/imagens/iconos/Imagen.gif",
                            };
                            childNode.Value = rutaplus + "/" + Path.GetFileName(file);
                            nodes.Add(childNode);
                        }
                    }
                }
        }
        private bool IsSupportedFileType(string file)
        {
            // The pattern is anchored with $ and ignores case, so "Foto.JPG" matches but
            // "a.png.txt" does not.
            const string fileExtensions = @"(\.gif|\.bmp|\.jpg|\.jpeg|\.png)$";
            return Regex.IsMatch(file, fileExtensions, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Saves each uploaded file into the checked folder node, or into ~/Imagenes if no single
        /// node is checked, then schedules cleanup of the upload copies and rebuilds the tree.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e) // Subir
        {
            string _path = Server.MapPath("~/Imagenes");
            

            if (direccionNodo() != null)
            {
                // The node Value starts with "/", so it is appended to the application root path
                // rather than to ~/Imagenes.
                _path = Server.MapPath("~/") + direccionNodo();
            }

            if (RadAsyncUpload1.UploadedFiles.Count > 0)
            {
                foreach (UploadedFile file in RadAsyncUpload1.UploadedFiles)
                {
                    try
                    {
                        // Throwing here sends a file with an unaccepted extension to the catch
                        // below, so it is logged as failed and the loop moves on to the next file.
                        if (!IsSupportedFileType(file.GetName())) throw new UnauthorizedAccessException();
                        // The true argument overwrites any file of the same name already in the
                        // folder.
                        file.SaveAs(Path.Combine(_path, file.GetName()), true);
                        TextBox1.Text = TextBox1.Text + "\n Se ha subido correctamente el sonido "+ file.GetName() + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se  podido subir el sonido " + file.GetName() + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                }
            }
            // Runs even when nothing was uploaded; an empty collection simply inserts no cache
            // entries.
            AddDeleteDependencyForFile(RadAsyncUpload1.UploadedFiles);
            // Resets the selection label and input boxes to their placeholder texts, which later
            // handlers compare against, and reloads the tree from disk.
            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");
        }

        /// <summary>
        /// Returns the Value (virtual path) of the checked node only when exactly one node is
        /// checked. Any other count, including zero, appends the warning to the log and returns
        /// null.
        /// </summary>
        protected string direccionNodo()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
                {
                    foreach (RadTreeNode nodo in RadTreeView1.CheckedNodes)
                    {
                        return nodo.Value;
                    }
                }
                else
                {
                TextBox1.Text = TextBox1.Text+"\n Has selecionado mas de un nodo!";
                    return null;
                }
            return null;
        }
        /// <summary>
        /// Same rule as direccionNodo, but returns the node's display text, i.e. the bare file or
        /// folder name.
        /// </summary>
        protected string NombreNodo()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                foreach (RadTreeNode nodo in RadTreeView1.CheckedNodes)
                {
                    return nodo.Text;
                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text+"\n Has selecionado mas de un nodo!";
                return null;
            }
            return null;
        }
        /// <summary>
        /// True only when exactly one node is checked and it carries the "Folder" attribute; a
        /// checked file node gives false without a log message.
        /// </summary>
        protected Boolean Nododirectory()
        {
            if (RadTreeView1.CheckedNodes.Count == 1)
            {
                foreach (RadTreeNode nodo in RadTreeView1.CheckedNodes)
                {
                    if(nodo.Attributes["Category"] == "Folder"){
                        return true;
                    }
                }
            }
            else
            {
                TextBox1.Text = TextBox1.Text+"\n Has selecionado mas de un nodo!";
                return false;
            }
            return false;
        }

        /// <summary>
        /// For each uploaded file, inserts a cache entry that expires after 10 minutes with no
        /// sliding expiration. When the entry is removed, the callback deletes the copy in the
        /// upload control's TargetFolder, so temporary copies do not pile up there.
        /// </summary>
        private void AddDeleteDependencyForFile(UploadedFileCollection uploadedFileCollection)
        {
            foreach (UploadedFile file in uploadedFileCollection)
            {
                TimeSpan timeSpan = TimeSpan.FromMinutes(10);
                // The cache passes the inserted value (the file path) back as the path argument,
                // which is why the callback can delete the file without capturing a loop variable.
                callBack = delegate(string key, object path, CacheItemRemovedReason reason)
                {
                    System.IO.File.Delete((string)path);
                };
                string filePath = System.IO.Path.Combine(Server.MapPath(RadAsyncUpload1.TargetFolder), file.GetName());
                // The key is the uploaded file name, so a second upload of the same name within 10
                // minutes replaces the earlier entry.
                this.Context.Cache.Insert(file.FileName,
                                          filePath,
                                          null,
                                          DateTime.Now.Add(timeSpan),
                                          TimeSpan.Zero,
                                          CacheItemPriority.Normal,
                                          callBack);
            }
        }

        /// <summary>
        /// Holds the last removal callback built by AddDeleteDependencyForFile; every cache entry
        /// it inserts points to an identical delegate.
        /// </summary>
        private System.Web.Caching.CacheItemRemovedCallback callBack;

        /// <summary>
        /// Deletes the image file or folder whose path is in TextBox5. The value is copied to
        /// Label7 first so the placeholder check and the later reset work on one label.
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)  // borrar
       {
            Label7.Text = TextBox5.Text;
            
            // The placeholder text means no path was chosen, so only a browser alert is written
            // and the tree is left as it is.
            if (Label7.Text == "Aqui aparecera la selecionada ruta")
            {
                Response.Write("<script language=javascript>alert('Primero selecione un elemento de la lista');</script>");
            }
            else
            {
                // A path containing any of the image extensions anywhere in it is treated as a
                // file. Anything else is treated as a folder.
                if ((Label7.Text.IndexOf(".gif") != -1 || Label7.Text.IndexOf(".jpeg") != -1 || Label7.Text.IndexOf(".jpg") != -1 || Label7.Text.IndexOf(".bmp") != -1 || Label7.Text.IndexOf(".png") != -1))
                {
                    try
                    {
                        // A missing file is turned into an exception so it is logged through the
                        // same failure message as other errors.
                        if (!System.IO.File.Exists(RutaEnImagenes(Label7.Text))) throw new FileNotFoundException();
                        System.IO.File.Delete(RutaEnImagenes(Label7.Text));
                        TextBox1.Text = TextBox1.Text+"\n Se ha borrado correctamente el sonido " + Label7.Text + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text+"\n No se podido borrar el sonido o no hay ningun Imagen selecionado.";
                    }
                }
                else
                {
                    try
                    {
                        // Directory.Delete without the recursive flag needs an empty folder, so
                        // Borradorecursivo empties it first; if either step fails the catch logs a
                        // failure.
                        string carpeta = RutaEnImagenes(Label7.Text);
                        Borradorecursivo(carpeta);
                        System.IO.Directory.Delete(carpeta);
                        TextBox1.Text = TextBox1.Text+"\n Se ha borrado correctamente la carpeta " + Label7.Text + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text+"\n No se podido borrar la carpeta o no hay ninguna carpeta selecionada.";
                    }
                }
                // Reset and rebuild run after both the file and the folder branches, whether the
                // delete succeeded or not.
                Label7.Text = "Aqui aparecera la selecionada ruta";
                TextBox3.Text = "";
                TextBox4.Text = "Recuerda indicar la extension del archivo";
                RadTreeView1.Nodes.Clear();
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");
            }
        }
        /// <summary>
        /// Turns a virtual path such as "/Imagenes/x/y.png" into a full physical path, and throws
        /// UnauthorizedAccessException unless the result lies inside the Imagenes directory.
        /// Example: "/Imagenes/../Web.config" normalises to the site root and is rejected.
        /// </summary>
        private string RutaEnImagenes(string relativa)
        {
            // The trailing separator stops a sibling such as "ImagenesOld" from passing the prefix
            // check. It also means the Imagenes directory itself ("...\Imagenes" without the
            // separator) is rejected.
            string baseDir = Path.GetFullPath(Server.MapPath("~/Imagenes")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments and mixed separators before the comparison, so
            // the prefix test sees the real target.
            string completa = Path.GetFullPath(Server.MapPath("~/") + relativa);
            if (!completa.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException();
            }
            return completa;
        }

        /// <summary>
        /// Deletes every file in ruta, then empties and removes each subfolder depth-first. The
        /// ruta folder itself is kept, and the caller must delete it.
        /// </summary>
        protected void Borradorecursivo(String ruta)
        {
            String[] subarchivos = System.IO.Directory.GetFiles(ruta);
            // Borrado de los subdirectorios y archivos del contenido.
            foreach (String subarchivo in subarchivos)
            {
                System.IO.File.Delete(subarchivo);
            }
            String[] subcarpetas = System.IO.Directory.GetDirectories(ruta);
            foreach (String subcarpeta in subcarpetas)
            {
                // The recursion must finish before Directory.Delete, because that call fails on a
                // folder that still has contents.
                Borradorecursivo(subcarpeta);
                System.IO.Directory.Delete(subcarpeta);
            }
        }

        /// <summary>
        /// Creates the folder named in TextBox3, either directly under /Imagenes (RadioButton1) or
        /// inside the checked folder node (RadioButton2). Both paths go through RutaEnImagenes, so
        /// names containing ".." that lead outside Imagenes fail and are logged.
        /// </summary>
        protected void RadButton1_Click(object sender, EventArgs e) // CrearCarpeta
        {
            if (RadioButton1.Checked)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(RutaEnImagenes("/Imagenes/" + TextBox3.Text));
                    TextBox1.Text = TextBox1.Text+"\nSe ha creardo la carpeta " + TextBox3.Text + " en la raíz.";

                }
                catch
                {
                    TextBox1.Text = TextBox1.Text+"\nNo se podido crear la carpeta en la raíz.";
                }
            }
            else
            {
                if (RadioButton2.Checked)
                {
                    // A checked file node, or zero or several checked nodes, ends up in the
                    // "choose destination first" message.
                    if (Nododirectory())
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(RutaEnImagenes(direccionNodo() + "/" + TextBox3.Text));
                            TextBox1.Text = TextBox1.Text+"\nSe ha creado la carpeta " + TextBox3.Text + " dentro de la carpeta " + direccionNodo();
                        }
                        catch
                        {
                            TextBox1.Text = TextBox1.Text + "\nNose podido crear la carpeta en " + direccionNodo() + ".";
                        }
                    }
                    else
                    {
                        TextBox1.Text = TextBox1.Text+"\nElige primero el destino de la carpeta.";
                    }
                }
                else
                {
                    TextBox1.Text = TextBox1.Text+"\nElige primero el destino de la carpeta.";
                }
            }
            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");

        }

        /// <summary>
        /// Clears only the activity log; the trees and inputs are left as they are.
        /// </summary>
        protected void RadButton2_Click(object sender, EventArgs e) // Limpiar
        {
            TextBox1.Text = "";
        }

        /// <summary>
        /// Renames the single checked node to the name in TextBox4, keeping it in the same parent
        /// folder. Nothing happens when direccionNodo returns null.
        /// </summary>
        protected void RadButton3_Click(object sender, EventArgs e) // Renombrar
        {
            if (direccionNodo() != null)
            {
                try
                {
                    // Cuts the node's own name off the end of its path to get the parent path with
                    // its trailing slash. Example: Value "/Imagenes/fotos/a.png" with name "a.png"
                    // gives "/Imagenes/fotos/".
                    string corta = direccionNodo().Substring(0, direccionNodo().LastIndexOf(NombreNodo()));
                    // The node counts as a file when its name contains one of the image
                    // extensions; otherwise it is handled as a folder.
                    if ((NombreNodo().IndexOf(".jpeg") != -1 || NombreNodo().IndexOf(".gif") != -1 || NombreNodo().IndexOf(".jpg") != -1 || NombreNodo().IndexOf(".bmp") != -1 || NombreNodo().IndexOf(".png") != -1))
                    {
                        // A renamed file must still end in an accepted image extension, otherwise
                        // only an alert is written.
                        if (IsSupportedFileType(TextBox4.Text))
                        {
                            // The destination goes through RutaEnImagenes, so a new name that
                            // climbs out of Imagenes throws and is logged by the catch.
                            System.IO.File.Move(Server.MapPath("~/") + direccionNodo(), RutaEnImagenes(corta + TextBox4.Text));
                            TextBox1.Text = TextBox1.Text + "\nSe ha renombrado el sonido " + NombreNodo() + " a " + TextBox4.Text;
                        }
                        else
                        {
                            Response.Write("<script language=javascript>alert('Las extensiones permitidas son .gif, .jpeg, .jpg, .png y .bmp');</script>");
                        }
                    }
                    else
                    {
                        // A new folder name may not contain a dot, which keeps it from looking
                        // like a file name with an extension.
                        if (TextBox4.Text.IndexOf(".") == -1)
                        {
                            System.IO.Directory.Move(Server.MapPath("~/") + direccionNodo(), RutaEnImagenes(corta + TextBox4.Text));
                            TextBox1.Text = TextBox1.Text + "\nSe ha renombrado la carpeta " + NombreNodo() + " a " + TextBox4.Text;
                        }
                        else
                        {
                            Response.Write("<script language=javascript>alert('Las extensiones permitidas son .gif, .jpeg, .jpg, .png y .bmp');</script>");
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
                PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");
            } 
        }
                                                                            

        //FUNCIONES PESTAÑA INTERCAMBIO ARCHIVOS FTP

        public string Ser { get { return (string)Session["GestorImagen.Ser"]; } set { Session["GestorImagen.Ser"] = value; } }
        /// <summary>
        /// Ser, Usr and Ctr (server, user, and the last one) are kept in session under
        /// page-specific keys, so they survive postbacks between connecting, browsing and
        /// downloading.
        /// </summary>
        public string Usr { get { return (string)Session["GestorImagen.Usr"]; } set { Session["GestorImagen.Usr"] = value; } }
        public string Ctr { get { return (string)Session["GestorImagen.Ctr"]; } set { Session["GestorImagen.Ctr"] = value; } }

        /// <summary>
        /// Connects to the FTP server, lists its root with NLST and fills RadTreeView2. On success
        /// it locks the connection inputs and turns on the download controls; any failure only
        /// shows the error label.
        /// </summary>
        protected void RadButton4_Click(object sender, EventArgs e) // Conectar ftp
        {
            // An empty box keeps the value already stored in session, so a postback with blank
            // fields reuses the previous connection data.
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
                System.Net.FtpWebRequest reqFTP;
                // NLST returns bare names, one per line, with no indication of which are folders;
                // CargartreeviewFTP decides that from the extension.
                reqFTP = (FtpWebRequest)WebRequest.Create("ftp://" + Ser);
                reqFTP.Method = "NLST";
                reqFTP.Credentials = new System.Net.NetworkCredential(Usr, Ctr);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                // Reads until ReadLine returns null at the end of the listing, collecting every
                // name.
                string names = reader.ReadLine();
                ArrayList _path = new ArrayList();
                while (names != null)
                {
                    _path.Add(names);
                    names = reader.ReadLine();
                }
                response.Close();
                // Passing Ser.Length lets CargartreeviewFTP strip the "server/" prefix from each
                // node Value.
                CargartreeviewFTP(RadTreeView2.Nodes, _path, Ser, Ser.Length);
                RadTextBox1.ReadOnly = true;
                RadTextBox2.ReadOnly = true;
                RadTextBox3.ReadOnly = true;
                RadButton4.Visible = false;
                RadButton6.Visible = true;
                Label13.Enabled = true;
                RadioButton3.Enabled = true;
                RadTextBox6.Enabled = true;
                RadButton7.Enabled = true;
            }
            catch
            {
                Label12.Text = "Los datos introducidos son incorrectos,por favor vuelva a intentarlo";
            }
        }
        /// <summary>
        /// Adds one node per listed name. Names with an accepted image extension become leaf nodes;
        /// every other name is treated as a folder and listed again through redirFTP, recursively.
        /// Example with Ser "host": "host/dir/a.png".Substring(5) gives the Value "dir/a.png".
        /// </summary>
        private void CargartreeviewFTP(RadTreeNodeCollection nodes, ArrayList _path, string rutaplus, int serv)
        {
            try
            {
            foreach(string path in _path)
            {
                if (this.IsSupportedFileType(path))
                    {
                        var childNode = new RadTreeNode()
                        {
                            Text = Path.GetFileName(path),
                            ImageUrl = "~/imagens/iconos/Imagen.png",
                            Value = (rutaplus + "/" + Path.GetFileName(path)).Substring(serv + 1)

                        };
                        nodes.Add(childNode);
                    }
                else
                    {
                        // Anything that is not an image, including other file types, gets a folder
                        // node and a listing attempt.
                        var childNode = new RadTreeNode()
                        {
                            Text = Path.GetFileName(path),
                            ImageUrl = "~/imagens/iconos/folder.gif",

                        };
                        childNode.Attributes["Category"] = "Folder";
                        childNode.Value = (rutaplus + "/" + Path.GetFileName(path)).Substring(serv + 1);
                        nodes.Add(childNode);
                        try
                        {
                            // When redirFTP fails it returns null; the foreach over null then
                            // throws inside the nested call and that call's outer catch swallows
                            // it, so the folder node just stays empty and the rest of the tree
                            // still loads.
                            CargartreeviewFTP(childNode.Nodes, redirFTP(rutaplus + "/" + Path.GetFileName(path)),(rutaplus + "/" + Path.GetFileName(path)), serv);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Lists one FTP path with NLST using the session credentials. Returns the names, or null
        /// after setting the error label if the request or read fails.
        /// </summary>
        protected ArrayList redirFTP(string path)
        {
            try
            {
                FtpWebRequest reqFTP;
                reqFTP = (FtpWebRequest)WebRequest.Create("ftp://" + path);
                reqFTP.Method = "NLST";
                reqFTP.Credentials = new System.Net.NetworkCredential(Usr, Ctr);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string names = reader.ReadLine();
                ArrayList _path = new ArrayList();
                while (names != null)
                {
                    _path.Add(names);
                    names = reader.ReadLine();
                }
                response.Close();
                return _path;
            }
            catch
            {
                Label12.Text = "Error al leer los archivos ftp";
            }
            return null;
        }

        /// <summary>
        /// Disconnects in the page's terms only: clears the session connection data, the inputs and
        /// the FTP tree, and restores the connect-state controls. No FTP session is held open
        /// between requests.
        /// </summary>
        protected void RadButton6_Click(object sender, EventArgs e) // recargarftp
        {
            Ser = "";
            Usr = "";
            Ctr = "";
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
            Label13.Enabled = false;
            RadioButton3.Enabled = false;
            RadTextBox6.Enabled = false;
            RadButton7.Enabled = false;
        }
        /// <summary>
        /// RadioButton3 (download under a new name) enables the new-name box; RadioButton4 disables
        /// it.
        /// </summary>
        protected void RadioButton3_CheckedChanged(object sender, EventArgs e)
        {
            RadTextBox6.Enabled = true;
        }
        protected void RadioButton4_CheckedChanged(object sender, EventArgs e)
        {
            RadTextBox6.Enabled = false;
        }
        /// <summary>
        /// Downloads the FTP file whose path is in RadTextBox5 into the checked local folder node,
        /// either under its own name or, when RadioButton3 is checked, under the name in
        /// RadTextBox6.
        /// </summary>
        protected void RadButton7_Click(object sender, EventArgs e)
        {
            Label13.Text = RadTextBox5.Text;
            Label14.Text = TextBox6.Text;
             
            // The texts compared here are the placeholders written at the end of this handler, so
            // leaving either one means that input was not filled in.
            if (Label14.Text != "Marque la casilla" && Label13.Text != " Seleciona el archivo de la lista a subir")
            {
                if (IsSupportedFileType(Label13.Text))
                {
                    // The local file name is the part after the last "/"; a path with no "/" gives
                    // -1 + 1 = 0 and keeps the whole text.
                    int ultimaBarra = Label13.Text.LastIndexOf("/");
                    string nombreArchivo=Label13.Text.Substring(ultimaBarra+1);

                    if (this.RadioButton3.Checked)
                    {
                        try
                        {
                            // Writes the physical target path to the log before the download
                            // starts.
                            TextBox1.Text = TextBox1.Text + "\n" + Server.MapPath("~") + direccionNodo() +"/"+ nombreArchivo;
                            // The new name must also end in an accepted image extension, otherwise
                            // the exception is logged as a failed transfer.
                            if (!IsSupportedFileType(RadTextBox6.Text)) throw new UnauthorizedAccessException();
                            string url = "ftp://" + Ser + Label13.Text;
                            
                            Uri u = new Uri(url);
                            // Returns without logging and without the label reset below, so a
                            // non-FTP URI leaves the labels as they were.
                            if (u.Scheme != Uri.UriSchemeFtp)
                            {
                                return;
                            }

                            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(u);
                            request.Credentials = new NetworkCredential(Usr, Ctr);
                            // Each request opens its own connection in binary, active mode with no
                            // proxy, and KeepAlive false closes the control connection once the
                            // transfer ends.
                            request.KeepAlive = false;
                            request.Method = WebRequestMethods.Ftp.DownloadFile;
                            request.UseBinary = true;
                            request.Proxy = null;
                            request.UsePassive = false;

                            // FileMode.Create overwrites a file of the same name. The target goes
                            // through RutaEnImagenes, so a path outside Imagenes throws before
                            // anything is written.
                            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                            using (Stream responseStream = response.GetResponseStream())
                            using (FileStream writeStream = new FileStream(RutaEnImagenes(direccionNodo() + "/" + RadTextBox6.Text), FileMode.Create))
                            {
                                int Length = 2048;
                                Byte[] buffer = new Byte[Length];
                                // Copies in 2048-byte blocks until Read returns 0 at the end of
                                // the stream; only the bytes actually read are written each time.
                                int leidos = responseStream.Read(buffer, 0, Length);
                                while (leidos > 0)
                                {

                                    writeStream.Write(buffer, 0, leidos);
                                    leidos = responseStream.Read(buffer, 0, Length);
                                }
                            }
                            // Rebuilds the local tree so the downloaded file appears in it.
                            RadTreeView1.Nodes.Clear();
                            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");
                            TextBox1.Text = TextBox1.Text +"\n Se descargado correctamente el sonido "+ nombreArchivo + " al servidor en la carpeta " + direccionNodo()+ "  y se ha renombrando a"+ RadTextBox6.Text + ".";
                        }
                        catch
                        {
                            TextBox1.Text = TextBox1.Text+"\n No se  podido subir el sonido " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";
                        }
                    }
                    else
                    {
                        
                        // Same download as above, but the local file keeps the name taken from the
                        // FTP path.
                        try
                        {
                            TextBox1.Text = TextBox1.Text + "\n"+ Server.MapPath("~") + direccionNodo() + "/" + nombreArchivo;

                            string url = "ftp://" + Ser + Label13.Text;
                            
                            Uri u = new Uri(url);
                            if (u.Scheme != Uri.UriSchemeFtp)
                            {
                                return;
                            }

                            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(u);
                            request.Credentials = new NetworkCredential(Usr, Ctr);
                            request.KeepAlive = false;
                            request.Method = WebRequestMethods.Ftp.DownloadFile;
                            request.UseBinary = true;
                            request.Proxy = null;
                            request.UsePassive = false;

                            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                            using (Stream responseStream = response.GetResponseStream())
                            using (FileStream writeStream = new FileStream(RutaEnImagenes(direccionNodo() + "/" + nombreArchivo), FileMode.Create))
                            {
                                int Length = 2048;
                                Byte[] buffer = new Byte[Length];
                                int leidos = responseStream.Read(buffer, 0, Length);
                                while (leidos > 0)
                                {

                                    writeStream.Write(buffer, 0, leidos);
                                    leidos = responseStream.Read(buffer, 0, Length);
                                }
                            }
                            RadTreeView1.Nodes.Clear();
                            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes");
                            TextBox1.Text = TextBox1.Text +"\n Se descargado correctamente el sonido "+ nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";
                        }
                        catch
                        {
                            TextBox1.Text = TextBox1.Text+"\n No se  podido subir el sonido " + nombreArchivo + " al servidor en la carpeta " + direccionNodo() + ".";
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
            // Resets both selection labels to their placeholders, which the check at the top of
            // this handler uses on the next click.
            Label14.Text = "Marque la casilla";
            Label13.Text = " Seleciona el archivo de la lista a subir";
        }
        /// <summary>
        /// Hides the FTP panel and shows the button that opens it again.
        /// </summary>
        protected void RadButton8_Click(object sender, EventArgs e)
        {
            this.RadButton5.Visible = true;
            this.FTPMO.Visible = false;
        }

        /// <summary>
        /// Shows the FTP panel and hides its open button, undoing RadButton8_Click.
        /// </summary>
        protected void RadButton5_Click(object sender, EventArgs e)
        {
            this.RadButton5.Visible = false;
            this.FTPMO.Visible = true;
        }
    }
}
