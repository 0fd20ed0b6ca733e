using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace GestorHtm.Tests;

/// <summary>
/// Opens a page and posts its form back as a browser does: hidden fields, text boxes, text areas, the
/// checked boxes and radios, the clicked button and the chosen files; disabled fields are not sent. Each keeps
/// its own cookies, as a browser of its own.
/// </summary>
public sealed class Navegador
{
    private readonly HttpClient Cliente = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    private readonly string url;
    private List<KeyValuePair<string, string>> campos;
    private MultipartFormDataContent archivos = new MultipartFormDataContent();
    private bool conArchivos;

    public string Html { get; private set; }

    public Navegador(Sitio sitio, string pagina)
    {
        url = sitio.Url + pagina;
        Leer(Cliente.GetAsync(url).Result);
    }

    private void Leer(HttpResponseMessage respuesta)
    {
        Html = respuesta.Content.ReadAsStringAsync().Result;
        if (respuesta.StatusCode != HttpStatusCode.OK)
        {
            throw new InvalidOperationException(respuesta.StatusCode + "\n" + Html);
        }
        campos = new List<KeyValuePair<string, string>>();
        foreach (Match campo in Regex.Matches(Html, "<input ([^>]*)>|<textarea ([^>]*)>([^<]*)</textarea>"))
        {
            string atributos = campo.Groups[1].Value + campo.Groups[2].Value;
            string tipo = Atributo(atributos, "type") ?? "text";
            bool enviado = tipo is "text" or "hidden" or "password" || (tipo is "checkbox" or "radio" && atributos.Contains("checked="));
            if (Atributo(atributos, "name") is string nombre && !atributos.Contains("disabled=") && (enviado || campo.Groups[2].Success))
            {
                string valor = campo.Groups[2].Success ? Contenido(campo.Groups[3].Value) : Atributo(atributos, "value") ?? "";
                campos.Add(new KeyValuePair<string, string>(nombre, valor));
            }
        }
    }

    private static string Atributo(string atributos, string nombre)
    {
        Match valor = Regex.Match(atributos, "(?:^|\\s)" + nombre + "=\"([^\"]*)\"");
        return valor.Success ? WebUtility.HtmlDecode(valor.Groups[1].Value) : null;
    }

    /// <summary>Types into a box, or chooses a radio of a group (name = the group, value = the radio's ID).</summary>
    public Navegador Poner(string nombre, string valor)
    {
        campos.RemoveAll(c => c.Key == nombre);
        campos.Add(new KeyValuePair<string, string>(nombre, valor));
        return this;
    }

    /// <summary>Ticks the node of a tree whose value is given.</summary>
    public Navegador Marcar(string arbol, string valor)
    {
        campos.Add(new KeyValuePair<string, string>(arbol, valor));
        return this;
    }

    public Navegador Adjuntar(string nombre, string archivo, byte[] datos)
    {
        archivos.Add(new ByteArrayContent(datos), nombre, archivo);
        conArchivos = true;
        return this;
    }

    /// <summary>Clicks a button, or with null posts back as an auto-postback radio does.</summary>
    public Navegador Pulsar(string boton)
    {
        if (boton != null)
        {
            campos.Add(new KeyValuePair<string, string>(boton, "x"));
        }
        HttpContent contenido = new FormUrlEncodedContent(campos);
        if (conArchivos)
        {
            foreach (KeyValuePair<string, string> campo in campos)
            {
                StringContent parte = new StringContent(campo.Value);
                parte.Headers.ContentType = null;
                archivos.Add(parte, campo.Key);
            }
            contenido = archivos;
        }
        Leer(Cliente.PostAsync(url, contenido).Result);
        archivos = new MultipartFormDataContent();
        conArchivos = false;
        return this;
    }

    /// <summary>The text of the element with that id: a label's or text area's text, or an input's value.</summary>
    public string Texto(string id)
    {
        Match elemento = Regex.Match(Html, "<(\\w+)([^>]*\\sid=\"" + id + "\"[^>]*)>");
        if (elemento.Groups[1].Value == "input")
        {
            return Atributo(elemento.Groups[2].Value, "value") ?? "";
        }
        string resto = Html.Substring(elemento.Index + elemento.Length);
        string texto = resto.Substring(0, resto.IndexOf("</" + elemento.Groups[1].Value + ">"));
        return Contenido(texto);
    }

    /// <summary>Decoded text, without the line break that follows a text area's opening tag.</summary>
    private static string Contenido(string html)
    {
        return Regex.Replace(WebUtility.HtmlDecode(html), "^\r?\n", "");
    }

    /// <summary>The values of the nodes of a tree, in the order shown.</summary>
    public List<string> Nodos(string arbol)
    {
        return Regex.Matches(Html, "name=\"" + arbol + "\" value=\"([^\"]*)\"").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
    }

    public bool Existe(string id)
    {
        return Html.Contains("id=\"" + id + "\"");
    }
}
