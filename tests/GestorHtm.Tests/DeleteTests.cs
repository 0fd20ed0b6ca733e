/*
 * Tests the page that lists and deletes saved pages under PáginasUSER. Each test builds files
 * through the shared Sitio fixture, drives Delete.aspx through a Navegador, and checks the disk,
 * the log box TextBox1, the tree RadTreeView1 and the path label. Paths are typed into TextBox5
 * and Button3 deletes them. Paths that climb out of PáginasUSER with ".." must leave files in
 * place.
 */
using Xunit;

namespace GestorHtm.Tests;

[Collection("sitio")]
public class DeleteTests
{
    private const string Pagina = "/GestorHtm/Delete.aspx";
    private readonly Sitio sitio;

    public DeleteTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
    }

    [Fact]
    public void ListsSavedPagesAndTheirFolders()
    {
        // Both extension cases are created so the tree must match .htm regardless of case, while
        // notas.txt must be left out.
        sitio.Crear("PáginasUSER/informe/informe.htm");
        sitio.Crear("PáginasUSER/informe/informe.HTML");
        sitio.Crear("PáginasUSER/informe/notas.txt");

        List<string> nodos = new Navegador(sitio, Pagina).Nodos("RadTreeView1");

        // Order() on both sides makes the check ignore the tree's order; the folder itself is
        // listed as a node too.
        Assert.Equal(new[] { "/PáginasUSER/informe", "/PáginasUSER/informe/informe.HTML", "/PáginasUSER/informe/informe.htm" }.Order(), nodos.Order());
    }

    [Fact]
    public void DeletesAPage()
    {
        string pagina = sitio.Crear("PáginasUSER/informe/informe.htm");

        Navegador navegador = new Navegador(sitio, Pagina).Poner("TextBox5", "/PáginasUSER/informe/informe.htm").Pulsar("Button3");

        Assert.False(File.Exists(pagina));
        Assert.Contains("Se ha borrado correctamente", navegador.Texto("TextBox1"));
        // Only the emptied folder stays in the tree once the page is gone.
        Assert.Equal(new[] { "/PáginasUSER/informe" }, navegador.Nodos("RadTreeView1"));
        // The path label returns to its placeholder text after a delete.
        Assert.Equal("Aqui aparecera la selecionada ruta", navegador.Texto("Label7"));
    }

    [Fact]
    public void DeletesAFolderWithItsContents()
    {
        sitio.Crear("PáginasUSER/informe/informe_archivos/a.jpg");
        sitio.Crear("PáginasUSER/informe/informe.htm");

        Navegador navegador = new Navegador(sitio, Pagina).Poner("TextBox5", "/PáginasUSER/informe").Pulsar("Button3");

        Assert.False(Directory.Exists(sitio.Ruta("PáginasUSER/informe")));
        Assert.Contains("Se ha borrado correctamente la carpeta /PáginasUSER/informe.", navegador.Texto("TextBox1"));
        // The tree is empty because the deleted folder was its only entry.
        Assert.Empty(navegador.Nodos("RadTreeView1"));
    }

    [Theory]
    [InlineData("Aqui aparecera la selecionada ruta")]
    [InlineData("")]
    public void NothingChosenGivesTheAlert(string ruta)
    {
        Navegador navegador = new Navegador(sitio, Pagina).Poner("TextBox5", ruta).Pulsar("Button3");

        Assert.Contains("alert('Primero selecione un elemento de la lista')", navegador.Html);
    }

    [Theory]
    [InlineData("/PáginasUSER/../Web.config", "Web.config")]
    [InlineData("/PáginasUSER/../Imagenes/a.htm", "Imagenes/a.htm")]
    public void APathOutsideTheSavedPagesDeletesNothing(string ruta, string archivo)
    {
        sitio.Crear("Imagenes/a.htm");

        Navegador navegador = new Navegador(sitio, Pagina).Poner("TextBox5", ruta).Pulsar("Button3");

        Assert.True(File.Exists(sitio.Ruta(archivo)));
        Assert.Contains("No se podido borrar", navegador.Texto("TextBox1"));
    }

    [Fact]
    public void ClearsTheLog()
    {
        // A path that does not exist is used only to get some text into the log.
        Navegador navegador = new Navegador(sitio, Pagina).Poner("TextBox5", "/PáginasUSER/nada").Pulsar("Button3");
        Assert.NotEqual("", navegador.Texto("TextBox1"));

        // RadButton2 empties the log.
        Assert.Equal("", navegador.Pulsar("RadButton2").Texto("TextBox1"));
    }
}
