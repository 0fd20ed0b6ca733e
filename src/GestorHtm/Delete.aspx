<%@ Page Language="C#" AutoEventWireup="true" Inherits="GestorHtm.GestorHTM" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Páginas guardadas</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label1" runat="server" Text="Páginas guardadas" /></h1>
        <asp:Label ID="Label3" runat="server" Text="Páginas y carpetas de PáginasUSER" />
        <telerik:RadTreeView ID="RadTreeView1" runat="server" />
        <p>
            <asp:Label ID="Label2" runat="server" Text="Ruta a borrar (p. ej. /PáginasUSER/informe):" />
            <asp:TextBox ID="TextBox5" runat="server" Columns="60" Text="Aqui aparecera la selecionada ruta" />
            <telerik:RadButton ID="Button3" runat="server" Text="Borrar" OnClick="Button3_Click" />
            <asp:Label ID="Label7" runat="server" Text="Aqui aparecera la selecionada ruta" />
        </p>
        <p>
            <asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" Rows="8" Columns="80" ReadOnly="true" />
            <telerik:RadButton ID="RadButton2" runat="server" Text="Limpiar" OnClick="RadButton2_Click" />
        </p>
    </form>
</body>
</html>
