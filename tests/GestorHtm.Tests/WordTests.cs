/*
 * Tests loading a Word document into the editor of /Default.aspx and saving it under PáginasUSER.
 * Each test drives the page through Navegador: it picks the document kind in the "documento" radio
 * group, attaches the file to RadAsyncUpload1, loads it with RadButton1 and saves it with
 * RadButton3. The test documents are produced at run time by converting a small HTML page with
 * soffice. All tests share one Sitio, and xUnit builds a new instance for each test, so the
 * constructor empties the site's folders before every test.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace GestorHtm.Tests;

/// <summary>Loading a Word document into the editor (RadioButton7), converted by the Word stand-in.</summary>
[Collection("sitio")]
public class WordTests
{
    private readonly Sitio sitio;

    public WordTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
    }

    /// <summary>informe.doc or informe.docx with a heading, accents and an embedded picture, made by LibreOffice.</summary>
    private static byte[] Documento(string filtro)
    {
        // A fresh folder holds the HTML, the soffice user profile given by -env:UserInstallation,
        // and the converted output.
        string carpeta = Path.Combine(Path.GetTempPath(), "word-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(carpeta);
        File.WriteAllText(Path.Combine(carpeta, "informe.html"), "<html><head><meta charset=\"utf-8\"></head><body><h1>Informe</h1>"
            + "<p>canción del año</p><img width=\"20\" height=\"20\" src=\"data:image/gif;base64,R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7\"></body></html>");
        // filtro is passed as soffice's --convert-to target. The part before the colon is the
        // output extension, so "doc:MS Word 97" yields informe.doc in salida.
        using (Process soffice = Process.Start("soffice", $"-env:UserInstallation=file://{carpeta}/perfil --headless --convert-to \"{filtro}\" --outdir {carpeta}/salida {carpeta}/informe.html"))
        {
            soffice.WaitForExit();
        }
        // Single throws unless the conversion left exactly one file, so a failed conversion fails
        // here.
        byte[] datos = File.ReadAllBytes(Directory.GetFiles(Path.Combine(carpeta, "salida")).Single());
        Directory.Delete(carpeta, true);
        return datos;
    }

    [Theory]
    [InlineData("informe.doc", "doc:MS Word 97")]
    [InlineData("informe.docx", "docx:MS Word 2007 XML")]
    public void LoadsAWordDocumentAndSavesItWithItsPicture(string archivo, string filtro)
    {
        // Choosing RadioButton7 selects the Word document kind. Because a file is attached, Pulsar
        // posts the form as multipart.
        Navegador navegador = new Navegador(sitio, "/Default.aspx").Poner("documento", "RadioButton7")
            .Adjuntar("RadAsyncUpload1", archivo, Documento(filtro)).Pulsar("RadButton1");

        Assert.Contains("canción del año", navegador.Texto("RadEditor1"));
        Assert.Contains("Informe</h1>", navegador.Texto("RadEditor1"));
        // Label3 holds the document name without its extension.
        Assert.Equal("informe", navegador.Texto("Label3"));

        navegador.Pulsar("RadButton3");
        // The file is read as UTF-8 so that the accented text compares correctly.
        Assert.Contains("canción del año", File.ReadAllText(sitio.Ruta("PáginasUSER/informe/informe.htm"), Encoding.UTF8));
        // Exactly one file starting with informe_html_ must sit beside the page, the saved
        // picture.
        Assert.Single(Directory.GetFiles(sitio.Ruta("PáginasUSER/informe"), "informe_html_*"));
    }

    [Fact]
    public void OnOneOpeningOfThePageAZipThenAWordDocumentThenAZipAreLoadedAndSaved()
    {
        // No kind is chosen here, so the form posts whichever "documento" radio the page had
        // checked.
        Navegador navegador = new Navegador(sitio, "/Default.aspx").Adjuntar("RadAsyncUpload1", "informe.zip", EditorTests.Zip())
            .Pulsar("RadButton1").Pulsar("RadButton3");
        Assert.True(File.Exists(sitio.Ruta("PáginasUSER/informe/informe_archivos/foto.jpg")));

        // RadButton2 comes before each new upload on the same Navegador, so one page session loads
        // a zip, then a Word document, then a zip.
        navegador.Pulsar("RadButton2").Poner("documento", "RadioButton7")
            .Adjuntar("RadAsyncUpload1", "memoria.doc", Documento("doc:MS Word 97")).Pulsar("RadButton1").Pulsar("RadButton3");
        Assert.Contains("alert('El htm se guardado correctamente en el servidor')", navegador.Html);
        Assert.Contains("canción del año", File.ReadAllText(sitio.Ruta("PáginasUSER/memoria/memoria.htm"), Encoding.UTF8));
        Assert.Single(Directory.GetFiles(sitio.Ruta("PáginasUSER/memoria"), "memoria_html_*"));

        navegador.Pulsar("RadButton2").Poner("documento", "RadioButton8")
            .Adjuntar("RadAsyncUpload1", "otra.zip", EditorTests.Zip("otra")).Pulsar("RadButton1");
        // The whole editor content must match exactly, with the image path pointing into the
        // otra_archivos folder.
        Assert.Equal("<p>canción del año</p><img src=\"otra_archivos/foto.jpg\">", navegador.Texto("RadEditor1"));
        navegador.Pulsar("RadButton3");
        Assert.True(File.Exists(sitio.Ruta("PáginasUSER/otra/otra_archivos/foto.jpg")));
    }

    [Fact]
    public void AFileThatIsNotAWordDocumentGivesTheAlert()
    {
        // Three ASCII bytes named .zip are uploaded while the Word kind is chosen.
        Navegador navegador = new Navegador(sitio, "/Default.aspx").Poner("documento", "RadioButton7")
            .Adjuntar("RadAsyncUpload1", "informe.zip", Encoding.ASCII.GetBytes("zip")).Pulsar("RadButton1");

        Assert.Contains("alert('El explorador de archivos no selecionado ningun elemento o el elemento es de una extension incorrecta, por favor añada un elemento con extensión .doc')", navegador.Html);
        // After the rejection, the editor is not rendered on the page.
        Assert.False(navegador.Existe("RadEditor1"));
    }
}
