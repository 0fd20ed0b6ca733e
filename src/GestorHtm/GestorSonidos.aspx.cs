/*
 * Manages sound files under the site's ~/Sonidos folder and copies sound files from an FTP server
 * into it. RadTreeView1 is built recursively from disk, and each node value holds a site-relative
 * path such as "/Sonidos/Rock/a.mp3". The upload, delete, create-folder, rename and FTP-download
 * handlers read the checked node or a typed path, change the disk, append a line to the TextBox1
 * log, and then clear and rebuild the tree. The FTP host, user and password are kept in session
 * through Ser, Usr and Ctr: RadButton4 sets them and the listing and download methods read them.
 * Target paths for delete, folder creation, rename and download pass through RutaDentroDeSonidos,
 * which throws when they leave ~/Sonidos, and the handlers' catch blocks turn that into a log
 * line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Telerik.Web.UI;

namespace GestorHtm
{
public class GestorSonidos : System.Web.UI.Page
{
    /// <summary>
    /// Set in AddDeleteDependencyForFile. Each loop pass overwrites it, but every Cache.Insert
    /// receives the delegate assigned just before it, so each cache entry keeps its own callback.
    /// </summary>
    private CacheItemRemovedCallback callBack;
    public string Ser { get { return (string)Session["GestorSonidos.Ser"]; } set { Session["GestorSonidos.Ser"] = value; } }
    public string Usr { get { return (string)Session["GestorSonidos.Usr"]; } set { Session["GestorSonidos.Usr"] = value; } }
    public string Ctr { get { return (string)Session["GestorSonidos.Ctr"]; } set { Session["GestorSonidos.Ctr"] = value; } }
    protected global::Telerik.Web.UI.RadStyleSheetManager RadStyleSheetManager1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected global::Telerik.Web.UI.RadTabStrip RadTabStrip2;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::Telerik.Web.UI.RadTreeView RadTreeView1;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::Telerik.Web.UI.RadAsyncUpload RadAsyncUpload1;
    protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;
    protected global::System.Web.UI.WebControls.Label Label5;
    protected global::Telerik.Web.UI.RadButton Button4;
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::Telerik.Web.UI.RadButton RadButton2;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
    protected global::System.Web.UI.WebControls.Label Label6;
    protected global::System.Web.UI.WebControls.TextBox TextBox3;
    protected global::Telerik.Web.UI.RadButton RadButton1;
    protected global::System.Web.UI.WebControls.TextBox TextBox4;
    protected global::Telerik.Web.UI.RadButton RadButton3;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.TextBox TextBox5;
    protected global::System.Web.UI.WebControls.Label Label7;
    protected global::Telerik.Web.UI.RadButton Button3;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::Telerik.Web.UI.RadButton RadButton5;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl FTPMO;
    protected global::Telerik.Web.UI.RadButton RadButton8;
    protected global::System.Web.UI.WebControls.Label Label8;
    protected global::Telerik.Web.UI.RadTextBox RadTextBox2;
    protected global::System.Web.UI.WebControls.Label Label9;
    protected global::Telerik.Web.UI.RadTextBox RadTextBox1;
    protected global::System.Web.UI.WebControls.Label Label10;
    protected global::Telerik.Web.UI.RadTextBox RadTextBox3;
    protected global::Telerik.Web.UI.RadButton RadButton4;
    protected global::Telerik.Web.UI.RadButton RadButton6;
    protected global::System.Web.UI.WebControls.Label Label12;
    protected global::Telerik.Web.UI.RadTreeView RadTreeView2;
    protected global::System.Web.UI.WebControls.Label Label13;
    protected global::Telerik.Web.UI.RadTextBox RadTextBox5;
    protected global::System.Web.UI.WebControls.Label Label14;
    protected global::System.Web.UI.WebControls.TextBox TextBox6;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton3;
    protected global::Telerik.Web.UI.RadTextBox RadTextBox6;
    protected global::Telerik.Web.UI.RadButton RadButton7;
    /// <summary>
    /// Starts as an empty list on each request, because a new page object is created for every
    /// request.
    /// </summary>
    private List<UploadedFileInfo> uploadedFiles = new List<UploadedFileInfo>();

    public List<UploadedFileInfo> UploadedFiles
    {
        get { return uploadedFiles; }
        set { uploadedFiles = value; }
    }

    /// <summary>
    /// Runs its body only on the first request. On postbacks the handlers that change the disk
    /// rebuild the tree themselves.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (!this.Page.IsPostBack)
        {
            FTPMO.Visible=false;
            //Procedimiento que llena el TreeView1
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"),"/Sonidos");
        }
    }
    #region procedimiento llenar TREEVIEW
    //Procedimiento que difine las carpetas y los archivos de un directorio
    private void PopulateTreeViewFromDirectory(RadTreeNodeCollection nodes, string _path,string rutaplus)
    {
        // Depth-first: one node per subdirectory, each filled by recursion, then one node per
        // supported sound file, so folders come before files at every level. _path is the physical
        // directory and rutaplus is the matching site-relative prefix. Starting from "/Sonidos",
        // the file Rock\a.mp3 gets the value "/Sonidos/Rock/a.mp3". Only folder nodes carry
        // Category=Folder, which Nododirectory checks.
        foreach (string _directoryPath in System.IO.Directory.GetDirectories(_path))
        {
            RadTreeNode node = new RadTreeNode();
            node.Text = System.IO.Path.GetFileName(_directoryPath);
            node.ImageUrl = "~/imagens/iconos/folder.gif";
            node.Attributes.Add("Category", "Folder");
            // Callers append this value to Server.MapPath("~/") to get back to the physical
            // location.
            node.Value = rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath);
            nodes.Add(node);
            //Metodo recursivo
            PopulateTreeViewFromDirectory(node.Nodes, _directoryPath, rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath));
        }

        // Files with other extensions are left out, so an empty or non-sound folder shows as a
        // node with no children.
        string[] filePaths = System.IO.Directory.GetFiles(_path);

        foreach (string filePath in filePaths)
        {
            if (IsSupportedFileType(filePath))
            {
                RadTreeNode node = new RadTreeNode();
                node.Text = System.IO.Path.GetFileName(filePath);
                node.ImageUrl = "~/imagens/iconos/sonido.gif";
                node.Value = rutaplus + "/" + System.IO.Path.GetFileName(filePath);
                nodes.Add(node);
            }
        }
    }

    private bool IsSupportedFileType(string file)
    {
        // Anchored at the end of the string and case-insensitive: "a.MP3" matches, while
        // "a.mp3.txt" and "mp3" do not. The same test is used on disk names, on names the user
        // types, and to tell files from folders in FTP listings.
        string pattern = @"(\.mp3|\.ac3|\.wma|\.ogg)$";
        return System.Text.RegularExpressions.Regex.IsMatch(
                  file, pattern,
                      System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }
    #endregion

    #region Asinc Upload Confirmación
    //Boton que sube los sonidos selecionados a la carpeta elegida
    protected void Button1_Click(object sender, EventArgs e)
    {
            //Selecionamos el directorio en el cual queremos el upload, por defecto el directorio Sonidos
            String origen = Server.MapPath("~/Sonidos");
            // direccionNodo returns null unless exactly one node is checked, and then the upload
            // stays in ~/Sonidos.
            if (direccionNodo() != null)
            {
                // MapPath("~/") ends with a separator and the node value starts with "/", so the
                // result mixes separators, for example "C:\site\" + "/Sonidos/Rock". Windows path
                // APIs accept both.
                origen = Server.MapPath("~/") + direccionNodo();
            }

            if (RadAsyncUpload1.UploadedFiles.Count > 0)
            {
                foreach (UploadedFile file in RadAsyncUpload1.UploadedFiles)
                {
                    try
                    {
                        // A name without a supported extension is sent to the catch, so it gets
                        // the failure log line instead of being saved. SaveAs with true overwrites
                        // an existing file of the same name.
                        if (!IsSupportedFileType(file.GetName())) throw new UnauthorizedAccessException();
                        file.SaveAs(System.IO.Path.Combine(origen, file.GetName()), true);
                        // direccionNodo is called again for the message. Each call also appends
                        // its own warning line when the checked count is not one.
                        TextBox1.Text = TextBox1.Text + "\n Se ha subido correctamente el sonido " + file.GetName() + " al servidor en la carpeta " + direccionNodo()+".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se  podido subir el sonido " + file.GetName() + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                }
            }
            // Runs for every file in the collection, including files rejected above.
            AddDeleteDependencyForFile(RadAsyncUpload1.UploadedFiles);
            // Resets the inputs to their placeholder texts. Button3 compares Label7 against this
            // exact literal to detect that nothing was chosen, so the string must stay identical
            // in every handler.
            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"),"/Sonidos");
    }
    //obtener el Nodo
    protected string direccionNodo()
    {
        // The foreach only fetches the single checked node and returns its Value. For any other
        // count, zero included, it appends the warning line and returns null.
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
    //obtener Nombre Nodo
    protected string NombreNodo()
    {
        // Same rule as direccionNodo, but returns the node's Text, which is the bare name such as
        // "a.mp3" without the parent path.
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

    //Comprovar si el nodo es un carpeta como destino del upload
    protected bool Nododirectory()
    {
        // True only when exactly one node is checked and it carries Category=Folder. A single
        // checked file returns false without a log line, and any other count logs the warning.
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


    //Temporatización de archivos
    private void AddDeleteDependencyForFile(UploadedFileCollection uploadedFileCollection)
    {
        // Each file gets a cache entry keyed by its FileName, whose value is a path under
        // RadAsyncUpload1.TargetFolder. The entry expires ten minutes from now. Its removal
        // callback deletes that path, so the file goes once the entry leaves the cache for any
        // reason. Inserting again under the same key removes the earlier entry, and that entry's
        // callback also runs.
        foreach (UploadedFile uploadedFile in uploadedFileCollection)
        {

            //Ponemos 10 minutos de duración a todos los archivos uploadados
            TimeSpan DeleteFileAfter = TimeSpan.FromMinutes(10);

            callBack = delegate(string key, object path, CacheItemRemovedReason reason)
            {
                // The reason argument is ignored, so expiry, replacement and memory-pressure
                // removal all delete the file. File.Delete does not throw when the file is already
                // gone.
                System.IO.File.Delete((string)path);
            };

            //Se que es un archivo esta creada la ruta de forma correcta
            string filePath = System.IO.Path.Combine(Server.MapPath(RadAsyncUpload1.TargetFolder), uploadedFile.GetName());
            //Vinculamos el archivo a la temporitzacion i borrar los archivos que han durado 10 minutos
            this.Context.Cache.Insert(uploadedFile.FileName, filePath,
                    null, DateTime.Now.Add(DeleteFileAfter), TimeSpan.Zero,
                    CacheItemPriority.Normal, callBack);
        }
    }
    #endregion

    #region Botonos para el Gestion de Sonidos
    //Branch del Button3 o branch Borrar
    protected void Button3_Click(object sender, EventArgs e)
    {
        // TextBox5 holds the path the user chose, copied into Label7. If it still equals the
        // placeholder, nothing was selected and an alert script is written straight into the
        // response.
        Label7.Text = TextBox5.Text;
        if (Label7.Text == "Aqui aparecera la selecionada ruta")
        {
            Response.Write("<script language=javascript>alert('Primero selecione un elemento de la lista');</script>");
        }else{

            // This is a case-sensitive substring test anywhere in the path. "/Sonidos/Rock/a.mp3"
            // takes the file branch and "/Sonidos/Rock" takes the folder branch.
            if (Label7.Text.IndexOf(".mp3") != -1 || Label7.Text.IndexOf(".ogg") != -1 || Label7.Text.IndexOf(".wma") != -1 || Label7.Text.IndexOf(".ac3") != -1)
            {
                try
                {
                    // File.Delete does not throw for a missing file, so the explicit check makes a
                    // missing or unselected file produce the failure message.
                    if (!System.IO.File.Exists(RutaDentroDeSonidos(Server.MapPath("~/") + Label7.Text))) throw new System.IO.FileNotFoundException();
                    System.IO.File.Delete(RutaDentroDeSonidos(Server.MapPath("~/") + Label7.Text));
                    TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente el sonido " + Label7.Text + ".";

                }
                catch
                {
                    TextBox1.Text = TextBox1.Text + "\n No se podido borrar el sonido o no hay ningun Imagen selecionado.";
                }
            }
            else
            {
                try
                {
                    // Borradorecursivo empties the folder first, because Directory.Delete without
                    // the recursive flag throws on a non-empty directory.
                    string rutaCarpeta = RutaDentroDeSonidos(Server.MapPath("~/") + Label7.Text);
                    Borradorecursivo(rutaCarpeta);
                    System.IO.Directory.Delete(rutaCarpeta);
                    TextBox1.Text = TextBox1.Text + "\n Se ha borrado correctamente la carpeta " + Label7.Text + ".";
                }
                catch
                {
                    TextBox1.Text = TextBox1.Text + "\n No se podido borrar la carpeta o no hay ninguna carpeta selecionada.";
                }
            }
            Label7.Text = "Aqui aparecera la selecionada ruta";
            TextBox3.Text = "";
            TextBox4.Text = "Recuerda indicar la extension del archivo";
            RadTreeView1.Nodes.Clear();
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"),"/Sonidos");
        }
    }

    //Devuelve la ruta completa si queda dentro de la carpeta Sonidos
    private string RutaDentroDeSonidos(string ruta)
    {
        // Trims any trailing separator and adds exactly one, so "C:\site\Sonidos" becomes
        // "C:\site\Sonidos\". The trailing separator keeps a sibling such as
        // "C:\site\SonidosX\a.mp3" from passing the prefix test.
        string baseSonidos = System.IO.Path.GetFullPath(Server.MapPath("~/Sonidos")).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        // GetFullPath resolves ".." and mixed separators. For example,
        // "C:\site\/Sonidos/../Web.config" becomes "C:\site\Web.config", which fails the
        // case-insensitive prefix test and throws. "C:\site\Sonidos" itself, with no trailing
        // separator, also fails.
        string completa = System.IO.Path.GetFullPath(ruta);
        if (!completa.StartsWith(baseSonidos, StringComparison.OrdinalIgnoreCase))
        {
            throw new UnauthorizedAccessException();
        }
        return completa;
    }

    //Metodo recursivo para borrar las carpetas i ficheros que tenga adjuntos
    protected void Borradorecursivo(string ruta)
    {
        // Deletes the files at this level, then for each subfolder recurses and removes the
        // now-empty subfolder. ruta itself is left for the caller to delete. The first failure
        // propagates and leaves the tree partly emptied.
        string[] Ficheros = System.IO.Directory.GetFiles(ruta);
        foreach (string Fichero in Ficheros)
        {
            System.IO.File.Delete(Fichero);
        }
        string[] SubCarpetas = System.IO.Directory.GetDirectories(ruta);
        foreach (string SubCarpeta in SubCarpetas)
        {
            Borradorecursivo(SubCarpeta);
            System.IO.Directory.Delete(SubCarpeta);
        }
    }
    //Creación de una nueva carpeta
    protected void RadButton1_Click(object sender, EventArgs e)
    {
        // RadioButton1 means create under the ~/Sonidos root. CreateDirectory also creates
        // intermediate folders, so "a/b" gives nested folders, and it does not throw when the
        // folder already exists, so that case logs success.
        if (RadioButton1.Checked == true)
        {
            try
            {
                System.IO.Directory.CreateDirectory(RutaDentroDeSonidos(Server.MapPath("~/Sonidos/") + TextBox3.Text));
                TextBox1.Text = TextBox1.Text + "\n" + "Se ha creardo la carpeta " + TextBox3.Text + " en la raíz.";
            }
            catch
            {
                TextBox1.Text = TextBox1.Text + "\n" + "No se podido crear la carpeta en la raíz.";
            }
        }
        else if (RadioButton2.Checked == true)
        {
            // Needs exactly one checked folder node. The new name is joined to that node's
            // site-relative path with "/".
            if (Nododirectory()){
                try
                {
                    System.IO.Directory.CreateDirectory(RutaDentroDeSonidos(Server.MapPath("~/") + direccionNodo() + "/" + TextBox3.Text));
                    TextBox1.Text = TextBox1.Text + "\n" + "Se ha creado la carpeta " + TextBox3.Text + " dentro de la carpeta " + direccionNodo();
                }
                catch
                {
                    TextBox1.Text = TextBox1.Text + "\n" + "Nose podido crear la carpeta en " + direccionNodo() + ".";
                }                
            }else
            {
                TextBox1.Text = TextBox1.Text + "\n" + "Elige primero el destino de la carpeta.";
            }
        }
        else
        {
            TextBox1.Text = TextBox1.Text + "\n" + "Elige primero el destino de la carpeta.";
        }
        Label7.Text = "Aqui aparecera la selecionada ruta";
        TextBox3.Text = "";
        TextBox4.Text = "Recuerda indicar la extension del archivo";
        RadTreeView1.Nodes.Clear();
        PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"),"/Sonidos");
    }

    //Limpiar log
    protected void RadButton2_Click(object sender, EventArgs e)
    {
        TextBox1.Text = "";
    }

    //Renombrar archivos i carpetas
    protected void RadButton3_Click(object sender, EventArgs e)
    {
        // Does nothing unless exactly one node is checked.
        if (direccionNodo() != null)
        {
            try
            {
                // Strips the node's own name from its value to get the parent prefix. With Value
                // "/Sonidos/Rock/a.mp3" and Text "a.mp3", LastIndexOf gives 14 and the prefix is
                // "/Sonidos/Rock/".
                string direccionSinNombre = direccionNodo().Substring(0, direccionNodo().LastIndexOf(NombreNodo()));
                // Whether the node is a file or a folder is decided from extension substrings in
                // its name. Files must be renamed to a supported extension, and folders to a name
                // without a dot.
                if (NombreNodo().IndexOf(".ogg") != -1 || NombreNodo().IndexOf(".mp3") != -1 || NombreNodo().IndexOf(".wma") != -1 || NombreNodo().IndexOf(".ac3") != -1)
                {
                    if (IsSupportedFileType(TextBox4.Text))
                    {
                        // Only the destination goes through the ~/Sonidos check. File.Move throws
                        // if the destination already exists, and the catch logs the failure.
                        System.IO.File.Move(Server.MapPath("~/") + direccionNodo(), RutaDentroDeSonidos(Server.MapPath("~/") + direccionSinNombre + TextBox4.Text));
                        TextBox1.Text = TextBox1.Text + "\nSe ha renombrado el sonido " + NombreNodo() + " a " + TextBox4.Text;
                    }
                    else
                    {
                        Response.Write("<script language=javascript>alert('Las extensiones permitidas son .mp3, .ogg, .wma y .ac3');</script>");
                    }
                }
                else
                {
                    // Any dot in a new folder name is refused with the same extensions alert used
                    // for files.
                    if (TextBox4.Text.IndexOf(".") == -1)
                    {
                        System.IO.Directory.Move(Server.MapPath("~/") + direccionNodo(), RutaDentroDeSonidos(Server.MapPath("~/") + direccionSinNombre + TextBox4.Text));
                        TextBox1.Text = TextBox1.Text + "\nSe ha renombrado la carpeta " + NombreNodo() + " a " + TextBox4.Text;
                    }
                    else
                    {
                        Response.Write("<script language=javascript>alert('Las extensiones permitidas son .mp3, .ogg, .wma y .ac3');</script>");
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
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"),"/Sonidos");
        }
    }
    #endregion

    /// <summary>
    /// Empty boxes keep the previous session values, so reconnecting does not require retyping.
    /// Ser, Usr and Ctr are then read back from session for the request.
    /// </summary>
    protected void RadButton4_Click(object sender, EventArgs e)
    {
         if(RadTextBox2.Text!=""){
            Ser = RadTextBox2.Text;
        }
        if(RadTextBox1.Text!=""){
            Usr = RadTextBox1.Text;            
        }
        if(RadTextBox3.Text!=""){
            Ctr = RadTextBox3.Text;
        }
        Label12.Text = "";
        try
        {
            System.Net.FtpWebRequest request = (System.Net.FtpWebRequest)
            System.Net.WebRequest.Create("ftp://" + Ser);//ip del servidor
            // NLST returns bare names one per line and does not mark which are directories. This
            // is why CargartreeviewFTP decides file or folder by extension.
            request.Method = System.Net.WebRequestMethods.Ftp.ListDirectory;//utilizamos el metodo NLST       
            request.Credentials = new System.Net.NetworkCredential(Usr, Ctr);//credenciales del usuario                     
            System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)request.GetResponse();//obtenemos la respuesta del FTP
            System.IO.Stream respStream = response.GetResponseStream();//Obtenemos el Stream            
            System.IO.StreamReader reader = new System.IO.StreamReader(respStream);
            string line = reader.ReadLine();
            System.Collections.ArrayList arr = new System.Collections.ArrayList();
            while (line != null)
            {
                arr.Add(line);
                line = reader.ReadLine();
            }
            response.Close();

            // Ser is passed as the starting prefix and, through its length, as the amount to strip
            // from each node value.
            CargartreeviewFTP(RadTreeView2.Nodes, arr,Ser,Ser.Length);
            // After a successful listing, the connection fields are locked, Connect is swapped for
            // Disconnect and the download controls are enabled. Any exception above skips all of
            // this and shows the error label.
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
     /// Names with a sound extension become file nodes. Every other name is treated as a folder,
     /// listed with redirFTP and filled by recursion.
     /// </summary>
     private void CargartreeviewFTP(RadTreeNodeCollection nodes, System.Collections.ArrayList _path, string rutaplus,int serv)
     {
         try
         {
             foreach (string _directoryPath in _path) //Con el foreach de directorios toda
             {
                 if (IsSupportedFileType(_directoryPath))
                 {
                     RadTreeNode node = new RadTreeNode();
                     node.Text = System.IO.Path.GetFileName(_directoryPath);
                     node.ImageUrl = "~/imagens/iconos/iconoImagen.png";
                     string temporal = rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath);
                     // Drops the host and the slash after it. With Ser "srv" (length 3),
                     // "srv/musica/a.mp3".Substring(4) gives "musica/a.mp3".
                     node.Value = temporal.Substring(serv + 1);
                     nodes.Add(node);
                 }
                 else
                 {
                     RadTreeNode node = new RadTreeNode();
                     node.Text = System.IO.Path.GetFileName(_directoryPath);
                     node.ImageUrl = "~/imagens/iconos/folder.gif";
                     node.Attributes.Add("Category", "Folder");
                     string temporal = rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath);
                     node.Value = temporal.Substring(serv + 1);
                     nodes.Add(node);
                     try
                     {
                         // redirFTP returns null on failure. The foreach over null then throws,
                         // and the empty catch swallows it, so a folder that cannot be read stays
                         // empty and the loop goes on.
                         CargartreeviewFTP(node.Nodes, redirFTP(rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath)), rutaplus + "/" + System.IO.Path.GetFileName(_directoryPath),serv);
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
     protected System.Collections.ArrayList redirFTP(String path)
     {
         try
         {
             System.Net.FtpWebRequest request = (System.Net.FtpWebRequest)
             System.Net.WebRequest.Create("ftp://" + path);//ip del servidor
             request.Method = System.Net.WebRequestMethods.Ftp.ListDirectory;//utilizamos el metodo NLST       
             request.Credentials = new System.Net.NetworkCredential(Usr, Ctr);//credenciales del usuario                     
             System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)request.GetResponse();//obtenemos la respuesta del FTP
             System.IO.Stream respStream = response.GetResponseStream();//Obtenemos el Stream            
             System.IO.StreamReader reader = new System.IO.StreamReader(respStream);
             string line = reader.ReadLine();
             System.Collections.ArrayList arr = new System.Collections.ArrayList();            
             while (line != null)
             {
                 arr.Add(line);
                 line = reader.ReadLine();
             }             
             response.Close();
             return arr;
         }
         catch{
             Label12.Text = "Error al leer los archivos ftp";
         }
         return null;
     }
     /// <summary>
     /// Resets the session values to empty strings, unlocks and clears the connection fields,
     /// empties the FTP tree and disables the download controls. This reverses what a successful
     /// RadButton4 enabled.
     /// </summary>
     protected void RadButton6_Click(object sender, EventArgs e)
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
     /// RadTextBox6, the new local name, is only enabled while the rename option is selected.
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
     /// Label13 gets the FTP source path from RadTextBox5 and Label14 gets TextBox6. Both are
     /// compared against their placeholders to detect a missing choice. The local destination
     /// folder itself comes from the checked node in RadTreeView1, through direccionNodo.
     /// </summary>
     protected void RadButton7_Click(object sender, EventArgs e)
     {
         Label13.Text = RadTextBox5.Text;
         Label14.Text = TextBox6.Text;
         if (Label14.Text != "Marque la casilla" && Label13.Text != " Seleciona el archivo de la lista a subir")
         {
             if (IsSupportedFileType(Label13.Text))
             {
                 // Keeps the last path segment, so "musica/a.mp3" gives "a.mp3".
                 int indice =Label13.Text.LastIndexOf("/");
                 String file = Label13.Text.Substring(indice + 1);
                 if (RadioButton3.Checked)
                 {
                     try
                     {
                         TextBox1.Text = TextBox1.Text + "\n" + Server.MapPath("~") + direccionNodo() + "/" + file;
                         // When renaming, the new name must also have a supported extension, or
                         // the code goes to the catch.
                         if (!IsSupportedFileType(RadTextBox6.Text)) throw new UnauthorizedAccessException();
                         // Builds the URI by plain concatenation of Ser and Label13, with no
                         // separator added between them.
                         string ftpfullpath = "ftp://" +Ser+ Label13.Text;
                         Uri uri = new Uri(ftpfullpath);
                         // This early return skips the log line and the label reset at the end of
                         // the method.
                         if (uri.Scheme != Uri.UriSchemeFtp)
                             return;
                         System.Net.FtpWebRequest ftp = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(uri);
                         ftp.Credentials = new System.Net.NetworkCredential(Usr, Ctr);
                         ftp.KeepAlive = false;
                         ftp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
                         ftp.UseBinary = true;
                         ftp.Proxy = null;
                         // Active-mode, binary transfer with no proxy, and the connection is not
                         // kept alive afterwards.
                         ftp.UsePassive = false;
                         // The destination is checked against ~/Sonidos. With no node checked,
                         // direccionNodo gives null and the path lands directly in the site root,
                         // so the check throws. FileMode.Create overwrites an existing file.
                         using (System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)ftp.GetResponse())
                         using (System.IO.Stream responseStream = response.GetResponseStream())
                         using (System.IO.FileStream fs = new System.IO.FileStream(RutaDentroDeSonidos(Server.MapPath("~") + direccionNodo() + "/" + RadTextBox6.Text), System.IO.FileMode.Create))
                         {
                             // Copies in 2048-byte chunks until Read returns 0 at the end of the
                             // stream.
                             int buffer_size = 2048;
                             byte[] buffer = new byte[buffer_size];
                             int read_byte_count = responseStream.Read(buffer, 0, buffer_size);
                             while (read_byte_count > 0)
                             {
                                 fs.Write(buffer, 0, read_byte_count);
                                 read_byte_count = responseStream.Read(buffer, 0, buffer_size);
                             }
                         }
                         RadTreeView1.Nodes.Clear();
                         PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Sonidos"), "/Sonidos");
                         TextBox1.Text = TextBox1.Text + "\n Se descargado correctamente el sonido " + file + " al servidor en la carpeta " + direccionNodo() + "  y se ha renombrando a" + RadTextBox6.Text + ".";
                     }
                     catch
                     {
                         TextBox1.Text = TextBox1.Text + "\n No se  podido subir el sonido " + file + " al servidor en la carpeta " + direccionNodo() + ".";
                     }
                 }else{
                    // Without the rename option, the local file keeps the FTP file's own name.
                    try
                    {
                        TextBox1.Text = TextBox1.Text + "\n" + Server.MapPath("~") + direccionNodo() + "/" +file;
                        string ftpfullpath = "ftp://" + Ser + Label13.Text;
                        Uri uri = new Uri(ftpfullpath);
                        if (uri.Scheme != Uri.UriSchemeFtp)
                            return;
                        System.Net.FtpWebRequest ftp = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(uri);
                        ftp.Credentials = new System.Net.NetworkCredential(Usr, Ctr);
                        ftp.KeepAlive = false;
                        ftp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
                        ftp.UseBinary = true;
                        ftp.Proxy = null;
                        ftp.UsePassive = false;
                        using (System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)ftp.GetResponse())
                        using (System.IO.Stream responseStream = response.GetResponseStream())
                        using (System.IO.FileStream fs = new System.IO.FileStream(RutaDentroDeSonidos(Server.MapPath("~") + direccionNodo() + "/" + file), System.IO.FileMode.Create))
                        {
                            int buffer_size = 2048;
                            byte[] buffer = new byte[buffer_size];
                            int read_byte_count = responseStream.Read(buffer, 0, buffer_size);
                            while (read_byte_count > 0)
                            {
                                fs.Write(buffer, 0, read_byte_count);
                                read_byte_count = responseStream.Read(buffer, 0, buffer_size);
                            }
                        }
                        RadTreeView1.Nodes.Clear();
                        PopulateTreeViewFromDirectory(RadTreeView1.Nodes,Server.MapPath("~/Sonidos"), "/Sonidos");
                        TextBox1.Text = TextBox1.Text + "\n Se descargado correctamente el sonido " + file + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                    catch
                    {
                        TextBox1.Text = TextBox1.Text + "\n No se  podido subir el sonido " + file + " al servidor en la carpeta " + direccionNodo() + ".";
                    }
                 }
             }else{
                 TextBox1.Text = TextBox1.Text + "\n La ruta elegida no tiene un archivo válido";
             }
         }
         else
         {
             TextBox1.Text = TextBox1.Text + "\n No se han elegido alguno o ambas rutas de origen i destino";
         }
         // Restores both placeholders whatever the outcome, so the next click needs a fresh
         // choice.
         Label14.Text = "Marque la casilla";
         Label13.Text = " Seleciona el archivo de la lista a subir";
     }
    /// <summary>
    /// Hides the FTP panel and shows the button that opens it again. RadButton5 below does the
    /// reverse.
    /// </summary>
    protected void RadButton8_Click(object sender, EventArgs e)
     {
        RadButton5.Visible =true;
        FTPMO.Visible = false;
     }
     protected void RadButton5_Click(object sender, EventArgs e)
     {
         RadButton5.Visible = false;
         FTPMO.Visible = true;
     }
}
}
