/*
 * Serves a private copy of the site for the tests in the "sitio" collection, which xUnit builds
 * once and shares among them. The constructor copies the repository's src folder into a unique
 * temp folder, runs start.sh on it with the ports and settings passed as environment variables,
 * and waits until the site answers. Tests then reset or write files through Vaciar, Crear and
 * Ruta. Dispose stops the server and its children and deletes the copy.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace GestorHtm.Tests;

[CollectionDefinition("sitio")]
public class ColeccionSitio : ICollectionFixture<Sitio>
{
}

/// <summary>A copy of the built site, served by the repository's start.sh on free ports.</summary>
public sealed class Sitio : IDisposable
{
    public static readonly string[] Carpetas = { "Videos", "Imagenes", "Sonidos", "Widgets", "HTMTemp", "PáginasUSER" };

    private readonly Process servidor;
    private readonly StringBuilder salida = new StringBuilder();

    public string Raiz { get; }
    public string Url { get; }

    public Sitio()
    {
        string repo = AppContext.BaseDirectory;
        // Walks up from the test output folder until it reaches the folder that holds start.sh,
        // which is taken to be the repository root.
        while (!File.Exists(Path.Combine(repo, "start.sh")))
        {
            repo = Path.GetDirectoryName(repo);
        }
        Raiz = Path.Combine(Path.GetTempPath(), "gestorhtm-" + Guid.NewGuid().ToString("N"));
        Copiar(Path.Combine(repo, "src"), Raiz);

        // Binding to port 0 lets the operating system choose a free port, which is released again
        // before start.sh binds it. Two calls give the HTTP port and the FastCGI port.
        int puerto = PuertoLibre();
        Url = "http://127.0.0.1:" + puerto;
        ProcessStartInfo inicio = new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "start.sh") + "\"")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        inicio.Environment["SITE"] = Raiz;
        inicio.Environment["PORT"] = puerto.ToString();
        inicio.Environment["FCGI_PORT"] = PuertoLibre().ToString();
        inicio.Environment["NO_BUILD"] = "1";
        servidor = Process.Start(inicio);
        // Output and error lines arrive on other threads, so they are appended under a lock. The
        // text is only shown if startup fails.
        servidor.OutputDataReceived += (s, e) => { lock (salida) salida.AppendLine(e.Data); };
        servidor.ErrorDataReceived += (s, e) => { lock (salida) salida.AppendLine(e.Data); };
        servidor.BeginOutputReadLine();
        servidor.BeginErrorReadLine();

        using HttpClient cliente = new HttpClient();
        // Polls every 500 ms for up to three minutes. A refused connection surfaces as an
        // AggregateException from .Result and just means another try. A server that has already
        // exited fails at once, without waiting out the limit.
        for (DateTime limite = DateTime.Now.AddMinutes(3); ; Thread.Sleep(500))
        {
            try
            {
                if (cliente.GetAsync(Url + "/GestorHtm/Delete.aspx").Result.StatusCode == HttpStatusCode.OK)
                {
                    break;
                }
            }
            catch (AggregateException)
            {
            }
            if (DateTime.Now > limite || servidor.HasExited)
            {
                throw new InvalidOperationException("The site did not start:\n" + salida);
            }
        }
    }

    public static int PuertoLibre()
    {
        TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
        escucha.Stop();
        return puerto;
    }

    private static void Copiar(string origen, string destino)
    {
        Directory.CreateDirectory(destino);
        foreach (string archivo in Directory.GetFiles(origen))
        {
            File.Copy(archivo, Path.Combine(destino, Path.GetFileName(archivo)));
        }
        // Every folder except obj is copied, at any depth.
        foreach (string carpeta in Directory.GetDirectories(origen).Where(c => Path.GetFileName(c) != "obj"))
        {
            Copiar(carpeta, Path.Combine(destino, Path.GetFileName(carpeta)));
        }
    }

    /// <summary>The physical path of a site path such as "Imagenes/a.jpg".</summary>
    public string Ruta(string relativa)
    {
        return Path.Combine(Raiz, relativa);
    }

    /// <summary>Empties the site's folders, so that each test starts from a known site.</summary>
    public void Vaciar()
    {
        foreach (string carpeta in Carpetas)
        {
            // Each folder in Carpetas must already exist, because Directory.Delete throws on a
            // missing path. Recreating it leaves it empty.
            Directory.Delete(Ruta(carpeta), true);
            Directory.CreateDirectory(Ruta(carpeta));
        }
    }

    /// <summary>Writes a file into the site, creating its folders.</summary>
    public string Crear(string relativa, string contenido = "x")
    {
        string ruta = Ruta(relativa);
        Directory.CreateDirectory(Path.GetDirectoryName(ruta));
        File.WriteAllText(ruta, contenido);
        return ruta;
    }

    public void Dispose()
    {
        // Passing true kills the whole process tree, so servers launched by start.sh stop as well,
        // not just bash.
        servidor.Kill(true);
        servidor.WaitForExit();
        Directory.Delete(Raiz, true);
    }
}
