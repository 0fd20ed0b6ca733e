/*
 * Tests the FTP panel of the three media managers against a pyftpdlib server on loopback. Each
 * test gets its own server with a temporary root holding a "fotos" folder. Conectar opens the
 * panel, fills in the server, user and password, and connects. Downloads then move a remote file
 * into the folder checked in the local tree RadTreeView1. Dispose stops the server and removes its
 * root.
 */
using System.Diagnostics;
using System.Net.Sockets;
using Xunit;

namespace GestorHtm.Tests;

/// <summary>The FTP panel of the media managers, against Debian's pyftpdlib on loopback.</summary>
[Collection("sitio")]
public sealed class FtpTests : IDisposable
{
    private readonly Sitio sitio;
    /// <summary>
    /// The FTP server's root; Remoto writes the remote files here.
    /// </summary>
    private readonly string remota = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
    private readonly string servidor;
    private readonly Process ftp;

    public FtpTests(Sitio sitio)
    {
        this.sitio = sitio;
        sitio.Vaciar();
        Directory.CreateDirectory(Path.Combine(remota, "fotos"));
        int puerto = Sitio.PuertoLibre();
        servidor = "127.0.0.1:" + puerto;
        ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {puerto} -d {remota} -u usuario -P clave")
        {
            RedirectStandardError = true,
        });
        ftp.ErrorDataReceived += (s, e) => { };
        ftp.BeginErrorReadLine();
        // Waits until the server accepts connections, retrying every 100 ms. The exception filter
        // catches attempts 0 to 99; the attempt numbered 100 lets the SocketException leave the
        // constructor, so about ten seconds at most.
        for (int intento = 0; ; intento++)
        {
            try
            {
                new TcpClient("127.0.0.1", puerto).Dispose();
                break;
            }
            catch (SocketException) when (intento < 100)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        ftp.Kill();
        ftp.WaitForExit();
        Directory.Delete(remota, true);
    }

    /// <summary>
    /// The path is relative to the FTP root, e.g. "fotos/a.jpg".
    /// </summary>
    private void Remoto(string relativa, string contenido = "remoto")
    {
        File.WriteAllText(Path.Combine(remota, relativa), contenido);
    }

    private Navegador Conectar(string pagina, string clave = "clave")
    {
        // RadButton5 shows the panel, RadTextBox2 takes the server, RadTextBox1 the user and
        // RadTextBox3 the password, and RadButton4 connects.
        return new Navegador(sitio, pagina).Pulsar("RadButton5")
            .Poner("RadTextBox2", servidor).Poner("RadTextBox1", "usuario").Poner("RadTextBox3", clave).Pulsar("RadButton4");
    }

    [Fact]
    public void ShowsAndHidesThePanel()
    {
        Navegador navegador = new Navegador(sitio, "/GestorHtm/GestorImagen.aspx");
        Assert.False(navegador.Existe("FTPMO"));

        Assert.True(navegador.Pulsar("RadButton5").Existe("FTPMO"));
        Assert.False(navegador.Existe("RadButton5"));

        Assert.False(navegador.Pulsar("RadButton8").Existe("FTPMO"));
        Assert.True(navegador.Existe("RadButton5"));
    }

    [Theory]
    [InlineData("/GestorHtm/GestorImagen.aspx", "a.jpeg", "b.ogg")]
    [InlineData("/GestorHtm/GestorSonidos.aspx", "a.wma", "b.png")]
    [InlineData("/GestorHtm/GestorVideos.aspx", "a.avi", "b.mp3")]
    public void ConnectsAndListsTheRemoteTreeWithItsOwnMediaAsLeaves(string pagina, string medio, string otro)
    {
        Remoto("fotos/" + medio);
        Remoto("fotos/" + otro);

        Navegador navegador = Conectar(pagina);

        List<string> nodos = navegador.Nodos("RadTreeView2");
        Assert.Contains("fotos", nodos);
        Assert.Contains("fotos/" + medio, nodos);
        // A media file of the page's type must be a leaf with no child nodes.
        Assert.DoesNotContain(nodos, n => n.StartsWith("fotos/" + medio + "/"));
        // A remote file of another type is expected as a node with a child of its own name, e.g.
        // "fotos/b.ogg/b.ogg".
        Assert.Contains("fotos/" + otro + "/" + otro, nodos);
        Assert.True(navegador.Existe("RadButton6"));
        Assert.False(navegador.Existe("RadButton4"));
        // The window starts 80 characters before the id so that a readonly attribute written
        // before or after it is found.
        Assert.Contains("readonly", navegador.Html.Substring(navegador.Html.IndexOf("id=\"RadTextBox2\"") - 80, 200));
    }

    [Fact]
    public void AWrongPasswordSaysTheDataAreWrong()
    {
        Navegador navegador = Conectar("/GestorHtm/GestorSonidos.aspx", "otra");

        Assert.Equal("Los datos introducidos son incorrectos,por favor vuelva a intentarlo", navegador.Texto("Label12"));
        Assert.Empty(navegador.Nodos("RadTreeView2"));
    }

    [Fact]
    public void DisconnectsEmptyingTheBoxesAndTheTree()
    {
        Remoto("fotos/a.mp4");
        Navegador navegador = Conectar("/GestorHtm/GestorVideos.aspx").Pulsar("RadButton6");

        Assert.Empty(navegador.Nodos("RadTreeView2"));
        Assert.Equal("", navegador.Texto("RadTextBox2"));
        Assert.Equal("", navegador.Texto("RadTextBox1"));
        Assert.True(navegador.Existe("RadButton4"));
        // Uses the same window as the connect test, now expecting no readonly.
        Assert.DoesNotContain("readonly", navegador.Html.Substring(navegador.Html.IndexOf("id=\"RadTextBox2\"") - 80, 200));
    }

    [Fact]
    public void DownloadsIntoTheCheckedFolderKeepingOrChangingTheName()
    {
        Remoto("fotos/a.mp3", "sonido");
        Directory.CreateDirectory(sitio.Ruta("Sonidos/musica"));
        Navegador navegador = Conectar("/GestorHtm/GestorSonidos.aspx");

        // Each download ticks the local folder, names it in TextBox6, names the remote file in
        // RadTextBox5, and presses RadButton7.
        navegador.Marcar("RadTreeView1", "/Sonidos/musica").Poner("TextBox6", "/Sonidos/musica").Poner("RadTextBox5", "/fotos/a.mp3").Pulsar("RadButton7");
        Assert.Equal("sonido", File.ReadAllText(sitio.Ruta("Sonidos/musica/a.mp3")));
        Assert.Contains("/Sonidos/musica/a.mp3", navegador.Nodos("RadTreeView1"));
        Assert.Contains("Se descargado correctamente el sonido a.mp3", navegador.Texto("TextBox1"));

        navegador.Marcar("RadTreeView1", "/Sonidos/musica").Poner("TextBox6", "/Sonidos/musica").Poner("RadTextBox5", "/fotos/a.mp3")
            .Poner("nombre", "RadioButton3").Poner("RadTextBox6", "b.mp3").Pulsar("RadButton7");
        Assert.Equal("sonido", File.ReadAllText(sitio.Ruta("Sonidos/musica/b.mp3")));

        navegador.Marcar("RadTreeView1", "/Sonidos/musica").Poner("TextBox6", "/Sonidos/musica").Poner("RadTextBox5", "/fotos/a.mp3")
            .Poner("nombre", "RadioButton3").Poner("RadTextBox6", "b.txt").Pulsar("RadButton7");
        Assert.False(File.Exists(sitio.Ruta("Sonidos/musica/b.txt")));
        // Renaming to another type is refused. The expected log text must match the page's
        // character for character, double space included.
        Assert.EndsWith("No se  podido subir el sonido a.mp3 al servidor en la carpeta /Sonidos/musica.", navegador.Texto("TextBox1"));
    }

    [Theory]
    [InlineData("/GestorHtm/GestorImagen.aspx", "Imagenes", "a.jpg")]
    [InlineData("/GestorHtm/GestorSonidos.aspx", "Sonidos", "a.mp3")]
    [InlineData("/GestorHtm/GestorVideos.aspx", "Videos", "a.mp4")]
    public void EachUserDownloadsWithTheirOwnConnection(string pagina, string carpeta, string medio)
    {
        Remoto("fotos/" + medio, "remoto");
        Directory.CreateDirectory(sitio.Ruta(carpeta + "/fotos"));
        Navegador uno = Conectar(pagina);
        // A second browser logs in with a wrong password after the first has connected. The first
        // one's download must still use its own connection.
        Conectar(pagina, "otra");

        uno.Marcar("RadTreeView1", "/" + carpeta + "/fotos").Poner("TextBox6", "/" + carpeta + "/fotos").Poner("RadTextBox5", "/fotos/" + medio).Pulsar("RadButton7");

        Assert.Equal("remoto", File.ReadAllText(sitio.Ruta(carpeta + "/fotos/" + medio)));
    }

    [Fact]
    public void RefusesADownloadWithoutAMediaFileOrADestination()
    {
        Remoto("fotos/a.jpg");
        Navegador navegador = Conectar("/GestorHtm/GestorImagen.aspx");

        navegador.Poner("TextBox6", "/Imagenes").Poner("RadTextBox5", "/fotos/leeme.txt").Pulsar("RadButton7");
        Assert.EndsWith("La ruta elegida no tiene un archivo válido", navegador.Texto("TextBox1"));

        // The check goes by the final extension, so "a.jpg.txt" counts as no media file.
        navegador.Poner("TextBox6", "/Imagenes").Poner("RadTextBox5", "/fotos/a.jpg.txt").Pulsar("RadButton7");
        Assert.EndsWith("La ruta elegida no tiene un archivo válido", navegador.Texto("TextBox1"));

        // The placeholder text of the destination box counts as no destination chosen.
        navegador.Poner("TextBox6", "Marque la casilla").Poner("RadTextBox5", "/fotos/a.jpg").Pulsar("RadButton7");
        Assert.EndsWith("No se han elegido alguno o ambas rutas de origen i destino", navegador.Texto("TextBox1"));
        // None of the three refused downloads left a file in Imagenes.
        Assert.Empty(Directory.GetFiles(sitio.Ruta("Imagenes")));
    }
}
