/*
 * Runs a page that turns an uploaded Word document or zipped HTML page into editable content and
 * then saves it with its resource files. On the first request it clears leftovers in the site root
 * and HTMTemp, then fills four tree views from the Videos, Imagenes, Sonidos and Widgets folders,
 * filtered by extension. The upload button saves files into HTMTemp, converts .doc/.docx to HTML
 * through the Databeam Word type or unpacks chosen zip entries, loads the HTML into RadEditor1 and
 * keeps the names in Label2 and Label3. The save button later reads Label3 to move HTMTemp's files
 * and write the editor content to a local folder or to PáginasUSER, and the reset button deletes
 * the temporaries.
 */
#region Referencias

using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.NetworkInformation;
using System.Security;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Caching;
using Telerik.Web.UI;

using Telerik.Web;
using Telerik.Web.UI.Widgets;

using Ionic.Zip;

using DuoDimension.Databeam;

#endregion
public partial class Default : System.Web.UI.Page
{
    /// <summary>
    /// Backing list for UploadedFiles; it starts empty, and the setter replaces it wholesale
    /// without a null check.
    /// </summary>
    private List<Telerik.Web.UI.UploadedFileInfo> uploadedFiles = new List<UploadedFileInfo>();
    /// <summary>
    /// Holds the removal callback most recently built by AddDeleteDependencyForFile; each cache
    /// entry keeps its own reference to the delegate it was inserted with.
    /// </summary>
    private System.Web.Caching.CacheItemRemovedCallback callBack;

    public System.Collections.Generic.List<Telerik.Web.UI.UploadedFileInfo> UploadedFiles
    {

        get
        {
            return uploadedFiles;
        }
        set
        {
            uploadedFiles = value;
        }
    }

    /// <summary>
    /// On the first request only, cleanup runs before the trees are built, so stale images and
    /// _archivos folders in the site root and files in HTMTemp are gone before anything is shown.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {

        if (!this.Page.IsPostBack)
        {

            // No try/catch here, so an I/O failure while deleting root images or _archivos folders
            // propagates out of Page_Load.
            borrartemporales_archivos(Server.MapPath("~/"));

            // Empties HTMTemp but keeps the folder itself; failures are reported through an alert
            // script, not an exception.
            borrartemporales(Server.MapPath("~/HTMTemp"));

            //Videos
            PopulateTreeViewFromDirectory(RadTreeView1.Nodes, Server.MapPath("~/Videos"), "/Videos", 1);

            //Imagenes jpg,gif
            PopulateTreeViewFromDirectory(RadTreeView2.Nodes, Server.MapPath("~/Imagenes"), "/Imagenes", 2);

            //sonidos mp3
            PopulateTreeViewFromDirectory(RadTreeView3.Nodes, Server.MapPath("~/Sonidos"), "/Sonidos", 3);

            //widgets
            PopulateTreeViewFromDirectory(RadTreeView4.Nodes, Server.MapPath("~/Widgets"), "/Widgets", 4);



        }

    }


    /// <summary>
    /// Recursively mirrors a physical folder into tree nodes, adding all subfolders first and then
    /// the files, so folders always sort above files at each level. Node values carry the virtual
    /// path built from rutaplus, for example "/Videos/clases/intro.mp4" for
    /// Videos\clases\intro.mp4. The id picks the filter: 1 video, 2 image, 3 sound, 4 every file;
    /// any other id yields folders only.
    /// </summary>
    private void PopulateTreeViewFromDirectory(RadTreeNodeCollection nodes, string _path, string rutaplus, int id)
    {


        string[] directories = System.IO.Directory.GetDirectories(_path);
        foreach (string directory in directories)
        {
            RadTreeNode node = new RadTreeNode();

            node.Text = System.IO.Path.GetFileName(directory);
            node.ImageUrl = @"~/imagens/iconos/folder.gif";
            // Only folder nodes get this Category attribute, which lets client script tell folders
            // from media files.
            node.Attributes["Category"] = "Folder";
            node.Value = rutaplus + "/" + System.IO.Path.GetFileName(directory);
            nodes.Add(node);

            // Recursion passes the extended rutaplus so deeper nodes keep the full relative path;
            // the same id is used at every depth.
            PopulateTreeViewFromDirectory(node.Nodes, directory, rutaplus + "/" + System.IO.Path.GetFileName(directory), id);

        }


        string[] files = System.IO.Directory.GetFiles(_path);

        foreach (string file in files)
        {
            //Seleccion de la media
            if (id == 1)
            {
                if (IsSupportedVideoType(file))
                {
                    RadTreeNode node = new RadTreeNode();
                    node.Text = System.IO.Path.GetFileName(file);
                    node.ImageUrl = @"~/imagens/iconos/iconoVideo.png";
                    node.Value = rutaplus + "/" + System.IO.Path.GetFileName(file);
                    nodes.Add(node);

                }
            }
            else
            {
                if (id == 2)
                {
                    if (IsSupportedImageType(file))
                    {
                        RadTreeNode node = new RadTreeNode();
                        node.Text = System.IO.Path.GetFileName(file);
                        node.ImageUrl = @"~/imagens/iconos/Imagen.gif";
                        node.Value = rutaplus + "/" + System.IO.Path.GetFileName(file);
                        nodes.Add(node);

                    }

                }
                else
                {
                    if (id == 3)
                    {
                        if (IsSupportedSoundType(file))
                        {
                            RadTreeNode node = new RadTreeNode();
                            node.Text = System.IO.Path.GetFileName(file);
                            node.ImageUrl = @"~/imagens/iconos/sonido.gif";
                            node.Value = rutaplus + "/" + System.IO.Path.GetFileName(file);
                            nodes.Add(node);

                        }

                    }
                    else
                    {
                        // Widget folders accept every file, unfiltered, and show the name without
                        // its extension while the value keeps it.
                        if (id == 4)
                        {
                            RadTreeNode node = new RadTreeNode();
                            node.Text = System.IO.Path.GetFileNameWithoutExtension(file);
                            node.ImageUrl = @"~/imagens/iconos/widgets.gif";
                            node.Value = rutaplus + "/" + System.IO.Path.GetFileName(file);
                            nodes.Add(node);


                        }

                    }
                }

            }


        }
    }

    /// <summary>
    /// The pattern is anchored at the end and case-insensitive, so "tema.MP3" matches but
    /// "tema.mp3.bak" does not.
    /// </summary>
    private bool IsSupportedSoundType(string file)
    {
        string patt = @"(\.mp3|\.ac3|\.wma|\.ogg)$";
        return Regex.IsMatch(file, patt, RegexOptions.IgnoreCase);
    }

    private bool IsSupportedImageType(string file)
    {
        string patt = @"(\.jpeg|\.jpg|\.jpg|\.bmp|\.gif)$";
        return Regex.IsMatch(file, patt, RegexOptions.IgnoreCase);
    }

    private bool IsSupportedVideoType(string file)
    {
        string patt = @"(\.mp4|\.wna|\.avi|\.m4v)$";
        return Regex.IsMatch(file, patt, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// The RadioButton handlers set which client-side JavaScript function handles a node drop on
    /// each tree; each pair of buttons switches one tree between two functions.
    /// </summary>
    protected void RadioButton2_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView1.OnClientNodeDropping = "OnClientNodeDroppingV";
    }
    protected void RadioButton1_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView1.OnClientNodeDropping = "OnClientNodeDropping";
    }

    protected void RadioButton3_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView2.OnClientNodeDropping = "OnClientNodeDropping2";
    }
    protected void RadioButton4_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView2.OnClientNodeDropping = "OnClientNodeDropping2V";
    }

    protected void RadioButton5_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView3.OnClientNodeDropping = "OnClientNodeDropping3";
    }
    protected void RadioButton6_CheckedChanged(object sender, EventArgs e)
    {
        RadTreeView3.OnClientNodeDropping = "OnClientNodeDropping3V";

    }

    /// <summary>
    /// Handles the upload: RadioButton7 selects Word mode (.doc/.docx converted to HTML), otherwise
    /// zip mode (an .htm page plus its _archivos folder). The si flag becomes 1 once content has
    /// been loaded into the editor, which swaps the upload panel for the save panel.
    /// </summary>
    protected void RadButton1_Click(object sender, EventArgs e)
    {

        int si = 0;

        // Written straight into the response stream, so the script call lands ahead of the page
        // markup.
        Response.Write("<script language=javascript>Paraview();</script>");


        if (RadioButton7.Checked)
        {
            string ruta = Server.MapPath("~/HTMTemp");           

            if (RadAsyncUpload1.UploadedFiles.Count > 0)
            {
                foreach(UploadedFile archivo in RadAsyncUpload1.UploadedFiles){

                    // The extension test is an exact string comparison, so ".DOC" in upper case
                    // falls through to the alert branch.
                    if ((archivo.GetExtension() == ".doc") ||(archivo.GetExtension()==".docx"))
                    {

                        // Saved into HTMTemp, overwriting a file of the same name, because
                        // convertirInforme opens it from there by name plus extension.
                        archivo.SaveAs(Path.Combine(ruta, archivo.GetName()), true);

                        if (convertirInforme(Server.MapPath("~/HTMTemp"), archivo.GetNameWithoutExtension(), archivo.GetExtension()))
                        {



                            File.Delete(Server.MapPath("~/")+ archivo.GetName());

                            Label2.Text = archivo.GetName();

                            Label3.Text = archivo.GetNameWithoutExtension();

                            // Copies the images in HTMTemp to the site root; text it appends to
                            // the editor is replaced when the converted HTML is loaded just below.
                            Imagestemporales(ruta);

                            // Busy-waits about two seconds before reading the converted HTML; the
                            // loop body is empty, so the request thread spins for the whole
                            // interval.
                            DateTime t = DateTime.Now;
                            DateTime t2 = t.AddSeconds(2);
                            while (t2 > System.DateTime.Now)
                            {
                            }

                            try
                            {
                                // ReadFile returns an empty string for a missing file, so si still
                                // becomes 1 and the panels switch; only a read error lands in the
                                // catch.
                                RadEditor1.Content = ReadFile(Server.MapPath("~/HTMTemp/") + archivo.GetNameWithoutExtension() + ".html");
                                si = 1;

                            }
                            catch
                            {
                                RadEditor1.Content = "El arhivo no se puede cargar " + Server.MapPath("~/HTMTemp/") + archivo.GetNameWithoutExtension() + ".html";
                            }
                        
                        }
                    }
                    else
                    {
                        Response.Write("<script language=javascript>alert('El explorador de archivos no selecionado ningun elemento o el elemento es de una extension incorrecta, por favor añada un elemento con extensión .doc');</script>");
                    }
                }
                // Runs after every file in the batch, including those rejected by extension, so
                // each upload gets a deletion entry.
                AddDeleteDependencyForFile(RadAsyncUpload1.UploadedFiles);
            }
            else
            {
                Response.Write("<script language=javascript>alert('El explorador de archivos no selecionado ningun elemento o el elemento es de una extension incorrecta, por favor añada un elemento con extensión .zip');</script>");
            }

        }
        else
        {

            string ruta = Server.MapPath("~/HTMTemp");

            if (RadAsyncUpload1.UploadedFiles.Count > 0)
            {
                foreach (UploadedFile archivo in RadAsyncUpload1.UploadedFiles)
                {

                    if (archivo.GetExtension() == ".zip")
                    {

                        archivo.SaveAs(Path.Combine(ruta, archivo.GetName()), true);

                        string archivosubido = Path.Combine(ruta, archivo.GetName());
                        // Entries kept from the zip are either "<name>.htm" or anything under
                        // "<name>_archivos/", where name is the zip's name without extension; for
                        // informe.zip that is informe.htm and informe_archivos/.
                        string recursos = archivo.GetNameWithoutExtension() + "_archivos/";

                        using (ZipFile zip = ZipFile.Read(archivosubido))
                        {
                            foreach (ZipEntry entrada in zip)
                            {
                                // An entry is extracted only if its resolved path stays inside
                                // both TargetFolder/HTMTemp and TargetFolder and it is one of the
                                // two expected kinds; a name such as "../web.config" resolves
                                // outside and is skipped.
                                if (!DentroDeCarpeta(Server.MapPath(RadAsyncUpload1.TargetFolder) + "/HTMTemp", entrada.FileName) ||
                                    !DentroDeCarpeta(Server.MapPath(RadAsyncUpload1.TargetFolder), entrada.FileName) ||
                                    (entrada.FileName != archivo.GetNameWithoutExtension() + ".htm" && !entrada.FileName.StartsWith(recursos)))
                                {
                                    continue;
                                }
                                // Every accepted entry lands under HTMTemp; resource entries are
                                // extracted a second time into TargetFolder so the page's relative
                                // links resolve from there too.
                                entrada.Extract(Server.MapPath(RadAsyncUpload1.TargetFolder) + "/HTMTemp", ExtractExistingFileAction.OverwriteSilently);
                                if (entrada.FileName.StartsWith(recursos))
                                {
                                    entrada.Extract(Server.MapPath(RadAsyncUpload1.TargetFolder), ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                        }
                        

                        File.Delete(Server.MapPath("~/")+archivo.GetName());

                        Label2.Text = archivo.GetName();

                        // Strips the extension by length: "informe.zip" is 11 characters minus 4
                        // for ".zip" gives 7, so Label3 becomes "informe", the name the save and
                        // reset buttons rely on.
                        int largoSinExtension = archivo.GetName().Length - archivo.GetExtension().Length;

                        Label3.Text = archivo.GetName().Substring(0, largoSinExtension);

                        try
                        {
                            // Zip mode reads "<name>.htm", whereas Word mode reads the ".html"
                            // file produced by the converter.
                            RadEditor1.Content = ReadFile(Server.MapPath("~/HTMTemp/") + Label3.Text + ".htm");
                            si = 1;
                        }
                        catch
                        {
                            RadEditor1.Content = "El arhivo no se puede cargar o ya existe";
                        }
                    }
                    else
                    {
                        Response.Write("<script language=javascript>alert('El explorador de archivos no selecionado ningun elemento o el elemento es de una extension incorrecta, por favor añada un elemento con extensión .zip');</script>");
                    }
                }
                AddDeleteDependencyForFile(RadAsyncUpload1.UploadedFiles);
            }
            else
            {
                Response.Write("<script language=javascript>alert('El explorador de archivos no selecionado ningun elemento o el elemento es de una extension incorrecta, por favor añada un elemento con extensión .zip');</script>");
            }

        }

        if (si == 1)
        {
            subirDIV.Visible = false;
            guardarDIV.Visible = true;

        }


    }
    /// <summary>
    /// Schedules deletion of each uploaded file: a cache entry keyed by the file name holds the
    /// full path in TargetFolder and expires ten minutes after insertion, with no sliding renewal.
    /// When the entry leaves the cache, the callback receives that stored path as its value
    /// argument and deletes the file.
    /// </summary>
    private void AddDeleteDependencyForFile(UploadedFileCollection uploadedFileCollection)
    {
        foreach (Telerik.Web.UI.UploadedFile validFile in uploadedFileCollection)
        {
            TimeSpan timeOut = TimeSpan.FromMinutes(10);


            callBack = new CacheItemRemovedCallback(
            (string key, object path, CacheItemRemovedReason reason) =>
            {
                File.Delete((string)path);
            });

            string pathToFile = Path.Combine(Server.MapPath(RadAsyncUpload1.TargetFolder), validFile.GetName());

            this.Context.Cache.Insert(validFile.FileName, pathToFile, null,
                                      DateTime.Now.Add(timeOut), Cache.NoSlidingExpiration,
                                      CacheItemPriority.Normal, callBack);
        }
    }

    /// <summary>
    /// Tests whether nombreEntrada, resolved against carpeta, stays inside carpeta. A separator is
    /// appended to the base so a sibling such as "HTMTemp2" does not pass as "HTMTemp". Example:
    /// carpeta "C:\web\HTMTemp" and entry "img/a.gif" give "C:\web\HTMTemp\img\a.gif", which
    /// passes; an absolute nombreEntrada replaces carpeta in Path.Combine, so only its own location
    /// is tested.
    /// </summary>
    private static bool DentroDeCarpeta(string carpeta, string nombreEntrada)
    {
        string baseCompleta = Path.GetFullPath(carpeta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string destino = Path.GetFullPath(Path.Combine(carpeta, nombreEntrada));
        return destino.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads the whole file as code page 1252 text; a missing file yields an empty string instead
    /// of an exception.
    /// </summary>
    protected string ReadFile(string path)
    {
        if (!File.Exists(path))
        {
            return string.Empty;
        }

        using (StreamReader sr = new StreamReader(path, System.Text.Encoding.GetEncoding(1252)))
        {
            return sr.ReadToEnd();
        }
    }

    /// <summary>
    /// Returns the last file name, relative to ruta, after sorting the folder's full paths; an
    /// empty folder gives "". The Substring assumes ruta has no trailing separator, so "C:\x"
    /// holding a.htm and b.htm gives "b.htm".
    /// </summary>
    protected string nombre(string ruta)
    {
        String directorio = "";
        string[] files = System.IO.Directory.GetFiles(ruta);
        Array.Sort(files);
        foreach (string file in files)
        {
            directorio = file.Substring(ruta.Length+1);

        }

        return directorio;

    }

    /// <summary>
    /// Opens ruta/archivo+extension with the Databeam Word type and writes ruta/archivo.html. Only
    /// return code 0 from both calls yields true; code 1, any other conversion code, Word not being
    /// installed, or an exception all end in false. An exception also triggers an alert script.
    /// </summary>
    protected bool convertirInforme(string ruta, string archivo, string extension)
    {
        Label1.Text = "";

        Word db;

        try
        {
            // Both the constructor and the conversion calls are inside the try, so any failure
            // here shows the "Word not installed" alert whatever its actual cause.
            db = new Word("");

            if (db.IsWordInstalled)
            {
                int returnCode;

                returnCode = db.OpenDoc(Path.Combine(ruta, archivo+extension));

                if (returnCode == 0)
                {

                    returnCode = db.DocToHtml(Path.Combine(ruta, archivo+".html"));

                    switch (returnCode)
                    {

                        case 0:

                            return true;

                        case 1:

                            return false;
                    }
                }

                else
                {

                    Label1.Text = "Error abrir archivo";

                    return false;
                }

            }

        }
        catch
        {
            Response.Write("<script language=javascript>alert('No tiene instalado el Microsoft Word por lo que no se puede realizar la conversion.');</script>");
            return false;
        }

        return false;



    }

    /// <summary>
    /// Resets the page for a new upload: clears the preview panes, label and editor, deletes the
    /// temporaries in the site root and HTMTemp, and shows the upload panel again. Each cleanup is
    /// wrapped so that one failure does not stop the next.
    /// </summary>
    protected void RadButton2_Click(object sender, EventArgs e)
    {

        Response.Write("<script language=javascript>previewPane.innerHTML = '<p><br /><br /><br /><br />Seleciona un  video o imagen para verlo...</p>'</script>");
        Response.Write("<script language=javascript>previewPane2.innerHTML = '<p> <br /><br /><br /><br /> Seleciona un sonido para oirlo...<br />o un widget para que se muestre su explicación</p>'</script>");

        

        Label1.Text = "";
        RadEditor1.Content = "";
        try
        {
            borrartemporales_archivos(Server.MapPath("~/"));
        }
        catch
        {
        }

        if (RadioButton7.Checked)
        {

        }
        else
        {
            // In zip mode the resource folder name comes from Label3, which RadButton1_Click set
            // from the zip name.
            borrartemporales(Server.MapPath("~/"+Label3.Text+"_archivos"));
        }

        try
        {
            borrartemporales(Server.MapPath("~/HTMTemp"));
        }
        catch { }
        
        subirDIV.Visible = true;
        guardarDIV.Visible = false;
    }

    /// <summary>
    /// Empties a folder depth-first: files first, then each subfolder is emptied recursively and
    /// removed, which is needed because Directory.Delete without the recursive flag requires an
    /// empty folder. The root folder itself is kept. The file and folder phases have separate try
    /// blocks, so a failure in one still lets the other run.
    /// </summary>
    private void borrartemporales(string ruta)
    {
        try
        {

        string[] files = System.IO.Directory.GetFiles(ruta);
        foreach (string file in files)
        {
            File.Delete(file);
        }


        }
        catch
        {
            Response.Write("<script language=javascript>alert('No se podido borrar los archivos temporales.');</script>");
        }


        try
        {

            string[] directorios = System.IO.Directory.GetDirectories(ruta);
            foreach (string directorio in directorios)
            {
                borrartemporales(directorio);
                System.IO.Directory.Delete(directorio);
            }


        }
        catch
        {
            Response.Write("<script language=javascript>alert('No se podido borrar los archivos temporales.');</script>");
        }
    }

    /// <summary>
    /// Deletes image files directly in ruta and every immediate subfolder whose full path contains
    /// "_archivos". The test runs on the full path, so if ruta itself contained that text every
    /// subfolder would match.
    /// </summary>
    private void borrartemporales_archivos(string ruta)
    {

        string[] files = System.IO.Directory.GetFiles(ruta);
        foreach (string file in files)
        {
            if (IsSupportedImageType(file))
            {
                File.Delete(file);
            }
        }


        string[] directorios = System.IO.Directory.GetDirectories(ruta);
        foreach (string directorio in directorios)
        {
            if (!(directorio.IndexOf("_archivos") == -1))
            {
                borrartemporales(directorio);
                System.IO.Directory.Delete(directorio);
            }
        }
    }

    /// <summary>
    /// Copies each image at the top level of ruta into the site root under the same file name,
    /// overwriting existing copies.
    /// </summary>
    private void Imagestemporales(string ruta)
    {


        string[] files = System.IO.Directory.GetFiles(ruta);
        foreach (string file in files)
        {
            if (IsSupportedImageType(file))
            {
                RadEditor1.Content = RadEditor1.Content + file;

                // nr keeps the leading separator from Substring, so the destination is root path
                // plus "\foto.jpg"; with no separator, LastIndexOf gives -1 and the whole name is
                // used.
                int inicio = file.LastIndexOf(Path.DirectorySeparatorChar);

                RadEditor1.Content = RadEditor1.Content+inicio+"/n";

                string nr;

                if (inicio > 1)
                {
                    nr = file.Substring(inicio);

                }
                else
                {
                    nr = file.Substring(0);
                }

                string d = Server.MapPath("~/") + nr;

                File.Copy(file, d, true);
            }
        }
    }

    /// <summary>
    /// Saves the edited page: RadioButton9 selects a local folder typed in TextBox3, otherwise
    /// PáginasUSER on the server. A folder named after Label3 is created, the resources are moved
    /// from HTMTemp into it, and the editor content is written as "&lt;name&gt;.htm" in UTF-8,
    /// overwriting an existing file.
    /// </summary>
    protected void RadButton3_Click(object sender, EventArgs e)
    {

        Response.Write("<script language=javascript>previewPane.innerHTML = '<p><br /><br /><br /><br />Seleciona un  video o imagen para verlo...</p>'</script>");
        Response.Write("<script language=javascript>previewPane2.innerHTML = '<p> <br /><br /><br /><br /> Seleciona un sonido para oirlo...<br />o un widget para que se muestre su explicación</p>'</script>");

        Label1.Text = "";

        string archivo = Label2.Text;
        string archivo2 = Label3.Text;
        string explicativo;
        if (RadioButton9.Checked)
        {

            // Compares against the placeholder text exactly; any other text, including an empty
            // box, goes on to the path check.
            if (TextBox3.Text == "Seleciona ruta en la lista desplegable para")
            {

                Response.Write("<script language=javascript>alert('Primero elige una ruta');</script>");

            }
            else if (!DentroDeCarpeta(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.GetFullPath(TextBox3.Text + "/" + archivo2)))
            {
                Response.Write("<script language=javascript>alert('La ruta local debe estar dentro de " + Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "');</script>");
            }
            else
            {
                try
                {

                    try
                    {

                        Directory.CreateDirectory(TextBox3.Text + "/" + archivo2);
                    }
                    catch
                    {
                        Response.Write("<script language=javascript>alert('fallo al crear"+TextBox3.Text+"/"+archivo2+"');</script>");
                    }
                    try
                    {
                        
                        
                        // With RadioButton8 the whole "<name>_archivos" folder is moved; otherwise
                        // only files at the top level of HTMTemp are moved and its subfolders stay
                        // behind.
                        if (RadioButton8.Checked)
                        {


                        // Directory.Move fails if the destination already exists, which lands in
                        // the catch and shows the move alert.
                        System.IO.Directory.Move(Server.MapPath("~/HTMTemp/") + archivo2 + "_archivos", TextBox3.Text + "/" + archivo2 + "/" + archivo2 + "_archivos");

                        }else
                        {
                        string[] files = Directory.GetFiles(Server.MapPath("~/HTMTemp/"));
                        foreach (string file3 in files)
                        {
                            int inicio = file3.LastIndexOf(Path.DirectorySeparatorChar);

                            string nr = file3.Substring(inicio);

                            

                            System.IO.File.Move(file3, TextBox3.Text + "/" + archivo2 + "/" + nr);

                        }
                        
                        

                        }

                        explicativo = TextBox3.Text + "/" + archivo2 + "/" + archivo2 + ".htm";

                        // The page is written as UTF-8, while ReadFile loaded it as code page
                        // 1252, so the saved file's encoding can differ from the upload's.
                        using (StreamWriter writer = new StreamWriter(explicativo, false, System.Text.Encoding.UTF8))
                        {
                            writer.Write(RadEditor1.Content);
                        }
                        Response.Write("<script language=javascript>alert('El htm se guardado correctamente en la direccion local " + TextBox3.Text + "');</script>");

                    }
                    catch
                    {
                        Response.Write("<script language=javascript>alert('fallo al mover "+TextBox3.Text +"/"+ archivo2+"');</script>");
                    }
                
                }
                catch
                {
                    // The outer catch falls back to writing the editor content to SinInforme.txt
                    // in the chosen folder.
                    explicativo = TextBox3.Text + "/" + "SinInforme.txt";

                    using (StreamWriter writer = new StreamWriter(explicativo, false, System.Text.Encoding.UTF8))
                    {
                        writer.Write(RadEditor1.Content);
                    }

                }
            }
            

            
        }
        else
        {
         // Same sequence as the local branch, but rooted at ~/PáginasUSER with no placeholder or
         // Personal-folder check.
         try
                {
                    try
                    {

                        Directory.CreateDirectory(Server.MapPath("~/PáginasUSER") + "/" + archivo2);
                    
                    }
                    catch
                    {
                        Response.Write("<script language=javascript>alert('falla crear"+ Server.MapPath("~/PáginasUSER") + "/" + archivo2+"');</script>");
                    }

                    try
                    {
                        
                        if (RadioButton8.Checked)
                        {

                            System.IO.Directory.Move(Server.MapPath("~/HTMTemp/") + archivo2 + "_archivos", Server.MapPath("~/PáginasUSER") + "/" + archivo2 + "/"+archivo2+"_archivos");

                        }else
                        {
                            string[] files = Directory.GetFiles(Server.MapPath("~/HTMTemp/"));
                        foreach (string file3 in files)
                        {
                            int inicio = file3.LastIndexOf(Path.DirectorySeparatorChar);

                            string nr = file3.Substring(inicio);

                            // nr starts with a separator, so the path holds both "/" and "\"
                            // between the folder and the file name.
                            System.IO.File.Move(file3, Server.MapPath("~/PáginasUSER/") + archivo2 + "/" + nr);

                        }

                        }
                        


                      

                        explicativo = Server.MapPath("~/PáginasUSER") + "/" + archivo2 + "/" + archivo2 + ".htm";

                        using (StreamWriter writer = new StreamWriter(explicativo, false, System.Text.Encoding.UTF8))
                        {
                            writer.Write(RadEditor1.Content);
                        }
                        Response.Write("<script language=javascript>alert('El htm se guardado correctamente en el servidor');</script>");
                    
                    }
                    catch
                    {
                        Response.Write("<script language=javascript>alert('falla mover" + Server.MapPath("~/PáginasUSER/") + archivo2 + "');</script>");
                    }
                
                }
                catch
                {
                    // Fallback write of the editor content to SinInforme.txt in the PáginasUSER
                    // root.
                    explicativo = Server.MapPath("~/PáginasUSER") + "/" + "SinInforme.txt";

                    using (StreamWriter writer = new StreamWriter(explicativo, false, System.Text.Encoding.UTF8))
                    {
                        writer.Write(RadEditor1.Content);
                    }
                }
            
        }
    }
    /// <summary>
    /// TextBox3 is editable only while the local-save option is selected; RadioButton10 disables it
    /// again.
    /// </summary>
    protected void RadioButton9_CheckedChanged(object sender, EventArgs e)
    {
        TextBox3.Enabled = true;

    }
    protected void RadioButton10_CheckedChanged(object sender, EventArgs e)
    {
        TextBox3.Enabled = false;
    }
}
