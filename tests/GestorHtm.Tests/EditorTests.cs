/*
 * Tests the page editor, Default.aspx. It builds a zip as a browser saves a page, uploads it
 * through RadAsyncUpload1 and loads it with RadButton1. It then checks the editor text, the temp
 * folder HTMTemp and what is left at the site root. Cancel (RadButton2) and save (RadButton3)
 * follow a load. A save goes either to PáginasUSER or to a folder the test makes under the user
 * profile, selected by the "guardar" radios.
 */
using System.IO.Compression;
using System.Text;
using Xunit;

namespace GestorHtm.Tests;

/// <summary>The editor page: open, load a zipped page, cancel, save.</summary>
[Collection("sitio")]
public class EditorTests
{
    private const string Pagina = "/Default.aspx";
    private readonly Sitio sitio;

    static EditorTests()
    {
        // .NET Core knows only a few encodings by default; without this provider,
        // Encoding.GetEncoding(1252) in Zip throws NotSupportedException.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public EditorTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
    }

    /// <summary>nombre.zip as a browser saves a page: nombre.htm in Windows-1252, and nombre_archivos/; and a note beside them.</summary>
    internal static byte[] Zip(string nombre = "informe")
    {
        // The ZipArchive must be disposed before ToArray so the central directory is written.
        // MemoryStream.ToArray still works after the archive has closed the stream.
        MemoryStream datos = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(datos, ZipArchiveMode.Create))
        {
            using (Stream htm = zip.CreateEntry(nombre + ".htm").Open())
            {
                // In Windows-1252, ó and ñ take one byte each. The load test expects them back
                // intact, so the page must read the file with that code page.
                htm.Write(Encoding.GetEncoding(1252).GetBytes("<p>canción del año</p><img src=\"" + nombre + "_archivos/foto.jpg\">"));
            }
            using (Stream foto = zip.CreateEntry(nombre + "_archivos/foto.jpg").Open())
            {
                foto.Write(Encoding.ASCII.GetBytes("foto"));
            }
            // An extra file beside the page, which the load test expects not to be extracted to
            // the site root.
            using (Stream nota = zip.CreateEntry("leeme.txt").Open())
            {
                nota.Write(Encoding.ASCII.GetBytes("nota"));
            }
        }
        return datos.ToArray();
    }

    private Navegador Cargar()
    {
        return new Navegador(sitio, Pagina).Adjuntar("RadAsyncUpload1", "informe.zip", Zip()).Pulsar("RadButton1");
    }

    [Fact]
    public void OpensClearingTheTempFilesAndListingTheFourTrees()
    {
        // Files in HTMTemp and a stray image at the site root, both expected to be gone once the
        // page opens.
        sitio.Crear("HTMTemp/viejo.htm");
        sitio.Crear("viejo.jpg");
        sitio.Crear("Videos/clases/a.mp4");
        // Each media folder gets one file of another type, which its tree must leave out; in the
        // editor, .png is not listed under Imagenes.
        sitio.Crear("Videos/b.txt");
        sitio.Crear("Imagenes/a.jpeg");
        sitio.Crear("Imagenes/b.png");
        sitio.Crear("Sonidos/a.wma");
        sitio.Crear("Sonidos/b.jpg");
        sitio.Crear("Widgets/reloj.html");

        Navegador navegador = new Navegador(sitio, Pagina);

        Assert.Empty(Directory.GetFileSystemEntries(sitio.Ruta("HTMTemp")));
        Assert.False(File.Exists(sitio.Ruta("viejo.jpg")));
        Assert.Equal(new[] { "/Videos/clases", "/Videos/clases/a.mp4" }, navegador.Nodos("RadTreeView1"));
        Assert.Equal(new[] { "/Imagenes/a.jpeg" }, navegador.Nodos("RadTreeView2"));
        Assert.Equal(new[] { "/Sonidos/a.wma" }, navegador.Nodos("RadTreeView3"));
        Assert.Equal(new[] { "/Widgets/reloj.html" }, navegador.Nodos("RadTreeView4"));
        // A widget node shows its name without extension, while its title holds the full path.
        Assert.Contains("title=\"/Widgets/reloj.html\">reloj</span>", navegador.Html);
    }

    [Fact]
    public void LoadsAZippedPageIntoTheEditor()
    {
        Navegador navegador = new Navegador(sitio, Pagina);
        // Created after the page has opened, so the opening clean-up cannot remove it. The load
        // must still show the zip's page and not this file.
        sitio.Crear("HTMTemp/zeta.doc");
        navegador.Adjuntar("RadAsyncUpload1", "informe.zip", Zip()).Pulsar("RadButton1");

        Assert.Equal("<p>canción del año</p><img src=\"informe_archivos/foto.jpg\">", navegador.Texto("RadEditor1"));
        Assert.Equal("informe.zip", navegador.Texto("Label2"));
        Assert.Equal("informe", navegador.Texto("Label3"));
        // The upload button is gone once a page is in the editor.
        Assert.False(navegador.Existe("RadButton1"));
        // The page's image folder ends up at the site root, beside where the editor's relative src
        // points; the note and the .htm itself do not.
        Assert.True(File.Exists(sitio.Ruta("informe_archivos/foto.jpg")));
        Assert.False(File.Exists(sitio.Ruta("leeme.txt")));
        Assert.False(File.Exists(sitio.Ruta("informe.htm")));
    }

    [Fact]
    public void LoadingNothingOrAFileThatIsNotAZipGivesTheAlert()
    {
        Navegador navegador = new Navegador(sitio, Pagina).Pulsar("RadButton1");
        Assert.Contains("alert('El explorador de archivos no selecionado ningun elemento", navegador.Html);

        // A file that is not a zip gives the same alert as no file at all, and the page stays in
        // its upload state.
        navegador.Adjuntar("RadAsyncUpload1", "informe.htm", Encoding.ASCII.GetBytes("<p>x</p>")).Pulsar("RadButton1");
        Assert.Contains("alert('El explorador de archivos no selecionado ningun elemento", navegador.Html);
        Assert.True(navegador.Existe("RadButton1"));
        Assert.False(navegador.Existe("RadEditor1"));
    }

    [Fact]
    public void CancelEmptiesTheEditorAndTheTempFiles()
    {
        Navegador navegador = Cargar().Pulsar("RadButton2");

        // Cancel empties HTMTemp and removes the image folder that the load put at the site root.
        Assert.Empty(Directory.GetFileSystemEntries(sitio.Ruta("HTMTemp")));
        Assert.False(Directory.Exists(sitio.Ruta("informe_archivos")));
        Assert.True(navegador.Existe("RadButton1"));
        Assert.False(navegador.Existe("RadEditor1"));
    }

    [Fact]
    public void SavesTheEditedPageOnTheServer()
    {
        Navegador navegador = Cargar().Poner("RadEditor1", "<p>editado</p>").Pulsar("RadButton3");

        Assert.Contains("alert('El htm se guardado correctamente en el servidor')", navegador.Html);
        // ReadAllText uses UTF-8 by default; the edited text is ASCII, so the encoding the page
        // writes with does not affect this check.
        Assert.Equal("<p>editado</p>", File.ReadAllText(sitio.Ruta("PáginasUSER/informe/informe.htm")));
        Assert.True(File.Exists(sitio.Ruta("PáginasUSER/informe/informe_archivos/foto.jpg")));
        // A fresh Navegador on the delete page shows that its tree picks up the saved page.
        Assert.Contains("/PáginasUSER/informe/informe.htm", new Navegador(sitio, "/GestorHtm/Delete.aspx").Nodos("RadTreeView1"));
    }

    [Fact]
    public void SavesTheEditedPageInALocalFolder()
    {
        // A random folder name under the user profile, so runs do not collide.
        string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "local-" + Guid.NewGuid().ToString("N"));
        Navegador navegador = Cargar();

        // Posting the radio first, with no button, shows the local-path box; saving with it empty
        // gives the alert.
        navegador.Poner("guardar", "RadioButton9").Pulsar(null).Pulsar("RadButton3");
        Assert.Contains("alert('Primero elige una ruta')", navegador.Html);

        // A folder inside the site is taken to lie outside the user profile, so the save is
        // refused and nothing is created.
        navegador.Poner("TextBox3", sitio.Ruta("local")).Pulsar("RadButton3");
        Assert.Contains("alert('La ruta local debe estar dentro de " + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "')", navegador.Html);
        Assert.False(Directory.Exists(sitio.Ruta("local")));

        navegador.Poner("TextBox3", carpeta).Poner("RadEditor1", "<p>local</p>").Pulsar("RadButton3");
        Assert.Equal("<p>local</p>", File.ReadAllText(Path.Combine(carpeta, "informe/informe.htm")));
        Directory.Delete(carpeta, true);
    }
}
