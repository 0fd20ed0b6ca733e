/*
 * Tests the server-folder jobs of the image, sound and video managers. The jobs are listing,
 * uploading, deleting, creating folders, renaming and clearing the log. Rules that hold for all
 * three are run over the Paginas rows; others use one page as an example. Each test prepares files
 * through Sitio, drives the page with a Navegador and checks the disk and the tree RadTreeView1.
 * Deletes are typed into TextBox5, while creating and renaming act on the ticked node.
 */
using System.Text;
using Xunit;

namespace GestorHtm.Tests;

/// <summary>The server folder jobs of the three media managers; the rules they share are tested once.</summary>
[Collection("sitio")]
public class GestoresTests
{
    /// <summary>
    /// One row per manager: page, its root folder under the site, and one file of a type it
    /// accepts.
    /// </summary>
    public static readonly TheoryData<string, string, string> Paginas = new()
    {
        { "/GestorHtm/GestorImagen.aspx", "Imagenes", "a.png" },
        { "/GestorHtm/GestorSonidos.aspx", "Sonidos", "a.ogg" },
        { "/GestorHtm/GestorVideos.aspx", "Videos", "a.m4v" },
    };

    private readonly Sitio sitio;

    public GestoresTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
    }

    [Theory]
    [InlineData("/GestorHtm/GestorImagen.aspx", "Imagenes", "a.png", "b.mp3")]
    [InlineData("/GestorHtm/GestorSonidos.aspx", "Sonidos", "a.ogg", "b.jpg")]
    [InlineData("/GestorHtm/GestorVideos.aspx", "Videos", "a.m4v", "b.mp3")]
    public void OpensTheTreeOfItsFolderWithItsOwnFileTypes(string pagina, string carpeta, string medio, string otro)
    {
        sitio.Crear(carpeta + "/" + medio);
        sitio.Crear(carpeta + "/" + otro);
        sitio.Crear(carpeta + "/sub/" + medio);

        List<string> nodos = new Navegador(sitio, pagina).Nodos("RadTreeView1");

        // The exact order is checked: a subfolder and its contents come before the files in the
        // root folder, and the file of another type is left out.
        Assert.Equal(new[] { "/" + carpeta + "/sub", "/" + carpeta + "/sub/" + medio, "/" + carpeta + "/" + medio }, nodos);
    }

    [Fact]
    public void UploadsIntoTheRootAndIntoTheCheckedFolder()
    {
        // The folder is made before the page opens so it is in the tree for Marcar later.
        Directory.CreateDirectory(sitio.Ruta("Imagenes/fotos"));
        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorImagen.aspx")
            .Adjuntar("RadAsyncUpload1", "a.jpg", Encoding.ASCII.GetBytes("uno"))
            .Adjuntar("RadAsyncUpload1", "b.gif", Encoding.ASCII.GetBytes("dos"))
            .Adjuntar("RadAsyncUpload1", "leeme.txt", Encoding.ASCII.GetBytes("nota"))
            .Pulsar("Button4");

        Assert.Equal("uno", File.ReadAllText(sitio.Ruta("Imagenes/a.jpg")));
        Assert.Equal("dos", File.ReadAllText(sitio.Ruta("Imagenes/b.gif")));
        Assert.False(File.Exists(sitio.Ruta("Imagenes/leeme.txt")));
        Assert.Contains("No se  podido subir el sonido leeme.txt", navegador.Texto("TextBox1"));

        // Ticking a folder sends the next upload into it.
        navegador.Marcar("RadTreeView1", "/Imagenes/fotos").Adjuntar("RadAsyncUpload1", "c.png", Encoding.ASCII.GetBytes("tres")).Pulsar("Button4");

        Assert.Equal("tres", File.ReadAllText(sitio.Ruta("Imagenes/fotos/c.png")));
        Assert.Contains("/Imagenes/fotos/c.png", navegador.Nodos("RadTreeView1"));
        Assert.Contains("Se ha subido correctamente", navegador.Texto("TextBox1"));
    }

    [Fact]
    public void DeletesAFileAndAFolderWithItsContentsByPath()
    {
        sitio.Crear("Sonidos/a.mp3");
        sitio.Crear("Sonidos/musica/viejo/b.ogg");

        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorSonidos.aspx").Poner("TextBox5", "/Sonidos/a.mp3").Pulsar("Button3");
        Assert.False(File.Exists(sitio.Ruta("Sonidos/a.mp3")));

        // A folder is deleted together with all its subfolders, leaving an empty tree.
        navegador.Poner("TextBox5", "/Sonidos/musica").Pulsar("Button3");
        Assert.False(Directory.Exists(sitio.Ruta("Sonidos/musica")));
        Assert.Empty(navegador.Nodos("RadTreeView1"));
        Assert.Contains("Se ha borrado correctamente la carpeta /Sonidos/musica.", navegador.Texto("TextBox1"));
    }

    [Fact]
    public void ThePlaceholderPathGivesTheAlert()
    {
        // TextBox5 still holds its initial placeholder, which counts as nothing chosen.
        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorVideos.aspx").Pulsar("Button3");

        Assert.Contains("alert('Primero selecione un elemento de la lista')", navegador.Html);
    }

    [Theory]
    [MemberData(nameof(Paginas))]
    public void APathOutsideItsFolderDeletesNothing(string pagina, string carpeta, string medio)
    {
        sitio.Crear("Widgets/" + medio);

        // "/Carpeta/../Widgets" resolves to the site's Widgets folder, outside the manager's own
        // folder. It must stay, and the log reports the folder as not deleted.
        Navegador navegador = new Navegador(sitio, pagina).Poner("TextBox5", "/" + carpeta + "/../Widgets").Pulsar("Button3");

        Assert.True(File.Exists(sitio.Ruta("Widgets/" + medio)));
        Assert.Contains("No se podido borrar la carpeta", navegador.Texto("TextBox1"));
    }

    [Fact]
    public void CreatesAFolderAtTheRootAndInsideTheCheckedFolder()
    {
        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorImagen.aspx").Poner("TextBox3", "fotos").Pulsar("RadButton1");
        // With no "destino" radio chosen, no folder is made.
        Assert.EndsWith("Elige primero el destino de la carpeta.", navegador.Texto("TextBox1"));
        Assert.False(Directory.Exists(sitio.Ruta("Imagenes/fotos")));

        // RadioButton1 creates the folder in the manager's root, and RadioButton2 creates it
        // inside the ticked folder.
        navegador.Poner("destino", "RadioButton1").Poner("TextBox3", "fotos").Pulsar("RadButton1");
        Assert.True(Directory.Exists(sitio.Ruta("Imagenes/fotos")));

        navegador.Poner("destino", "RadioButton2").Marcar("RadTreeView1", "/Imagenes/fotos").Poner("TextBox3", "viaje").Pulsar("RadButton1");
        Assert.True(Directory.Exists(sitio.Ruta("Imagenes/fotos/viaje")));
        Assert.Equal(new[] { "/Imagenes/fotos", "/Imagenes/fotos/viaje" }, navegador.Nodos("RadTreeView1"));
    }

    [Fact]
    public void RenamesTheCheckedFileAndFolder()
    {
        sitio.Crear("Videos/clases/a.mp4", "video");

        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorVideos.aspx").Marcar("RadTreeView1", "/Videos/clases/a.mp4").Poner("TextBox4", "b.mp4").Pulsar("RadButton3");
        Assert.Equal("video", File.ReadAllText(sitio.Ruta("Videos/clases/b.mp4")));

        navegador.Marcar("RadTreeView1", "/Videos/clases").Poner("TextBox4", "cursos").Pulsar("RadButton3");
        Assert.Equal(new[] { "/Videos/cursos", "/Videos/cursos/b.mp4" }, navegador.Nodos("RadTreeView1"));
        // After a rename, TextBox4 returns to its hint text.
        Assert.Equal("Recuerda indicar la extension del archivo", navegador.Texto("TextBox4"));

        // A folder name with a dot is taken to have an extension, so "cursos.2024" is refused with
        // the alert and the folder is kept.
        navegador.Marcar("RadTreeView1", "/Videos/cursos").Poner("TextBox4", "cursos.2024").Pulsar("RadButton3");
        Assert.Contains("alert('Las extensiones permitidas son .mp4, .m4v, .avi y .wna')", navegador.Html);
        Assert.True(Directory.Exists(sitio.Ruta("Videos/cursos")));
    }

    [Theory]
    [MemberData(nameof(Paginas))]
    public void RenamesANestedFolderWhereItIs(string pagina, string carpeta, string medio)
    {
        // A folder inside a folder of the same name. Renaming the inner one must give
        // carpeta/fotos/viaje; a rename that replaced the first "fotos" in the path would give
        // carpeta/viaje/fotos.
        sitio.Crear(carpeta + "/fotos/fotos/" + medio);

        new Navegador(sitio, pagina).Marcar("RadTreeView1", "/" + carpeta + "/fotos/fotos").Poner("TextBox4", "viaje").Pulsar("RadButton3");

        Assert.True(File.Exists(sitio.Ruta(carpeta + "/fotos/viaje/" + medio)));
    }

    [Theory]
    [MemberData(nameof(Paginas))]
    public void RenamingAFileToAnotherTypeOrOntoAnotherFileKeepsIt(string pagina, string carpeta, string medio)
    {
        sitio.Crear(carpeta + "/" + medio, "uno");
        // A second file of the same type, used as a rename target that already exists.
        sitio.Crear(carpeta + "/b" + Path.GetExtension(medio), "dos");

        Navegador navegador = new Navegador(sitio, pagina).Marcar("RadTreeView1", "/" + carpeta + "/" + medio).Poner("TextBox4", "a.txt").Pulsar("RadButton3");
        Assert.Contains("alert('Las extensiones permitidas son", navegador.Html);
        Assert.False(File.Exists(sitio.Ruta(carpeta + "/a.txt")));

        navegador.Marcar("RadTreeView1", "/" + carpeta + "/" + medio).Poner("TextBox4", "b" + Path.GetExtension(medio)).Pulsar("RadButton3");
        // Renaming onto an existing file is refused, and both files keep their contents.
        Assert.EndsWith("No se podido renombrar " + medio + " a b" + Path.GetExtension(medio) + ".", navegador.Texto("TextBox1"));
        Assert.Equal("uno", File.ReadAllText(sitio.Ruta(carpeta + "/" + medio)));
        Assert.Equal("dos", File.ReadAllText(sitio.Ruta(carpeta + "/b" + Path.GetExtension(medio))));
    }

    [Fact]
    public void ClearsTheLog()
    {
        // Pressing RadButton1 with nothing chosen writes a line to the log, so there is text to
        // clear.
        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorSonidos.aspx").Pulsar("RadButton1");
        Assert.NotEqual("", navegador.Texto("TextBox1"));

        Assert.Equal("", navegador.Pulsar("RadButton2").Texto("TextBox1"));
    }
}
