/*
 * Checks that each of the editor page's three media trees makes its nodes draggable and points
 * them at a page function chosen by a pair of radios. The test opens Default.aspx, reads the
 * data-drop attribute of one node, then posts each radio of the pair in turn. After each post it
 * reads the attribute again. The function name only ever comes from the rendered HTML, found by a
 * regular expression.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace GestorHtm.Tests;

/// <summary>The drop-mode radios of the editor page's media trees.</summary>
[Collection("sitio")]
public class ArrastrarTests
{
    /// <summary>
    /// The fixture shared by every class in the "sitio" collection; xUnit runs those classes one
    /// after another, so Vaciar here is not racing another test.
    /// </summary>
    private readonly Sitio sitio;

    public ArrastrarTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
    }

    /// <summary>
    /// Returns the data-drop value of the span whose title is the node's path, or an empty string
    /// when no such span is found. The pattern expects title, draggable and data-drop in that
    /// order, adjacent, as the tree writes them.
    /// </summary>
    private static string Funcion(Navegador navegador, string nodo)
    {
        return Regex.Match(navegador.Html, "title=\"" + nodo + "\" draggable=\"true\" data-drop=\"([^\"]*)\"").Groups[1].Value;
    }

    [Theory]
    [InlineData("/Videos/a.mp4", "videos", "RadioButton1", "RadioButton2", "OnClientNodeDropping", "OnClientNodeDroppingV")]
    [InlineData("/Imagenes/a.jpg", "imagenes", "RadioButton3", "RadioButton4", "OnClientNodeDropping2", "OnClientNodeDropping2V")]
    [InlineData("/Sonidos/a.mp3", "sonidos", "RadioButton5", "RadioButton6", "OnClientNodeDropping3", "OnClientNodeDropping3V")]
    public void EachRadioSetsTheFunctionThatADroppedNodeCalls(string nodo, string grupo, string insertar, string ver, string alInsertar, string alVer)
    {
        // Substring(1) drops the leading slash, e.g. "/Videos/a.mp4" becomes the site path
        // "Videos/a.mp4".
        sitio.Crear(nodo.Substring(1));

        Navegador navegador = new Navegador(sitio, "/Default.aspx");
        // Before any radio is posted, the tree uses the insert function.
        Assert.Equal(alInsertar, Funcion(navegador, nodo));

        // Posting the "view" radio switches the function, and posting the "insert" radio switches
        // it back, on the same browser session.
        Assert.Equal(alVer, Funcion(navegador.Poner(grupo, ver).Pulsar(null), nodo));
        Assert.Equal(alInsertar, Funcion(navegador.Poner(grupo, insertar).Pulsar(null), nodo));
    }
}
