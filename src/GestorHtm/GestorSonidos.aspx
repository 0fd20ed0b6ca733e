<%@ Page Language="C#" AutoEventWireup="true" Inherits="GestorHtm.GestorSonidos" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Gestor de sonidos</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label1" runat="server" Text="Gestor de sonidos" /></h1>
        <asp:Label ID="Label3" runat="server" Text="Carpeta Sonidos (marque una carpeta como destino)" />
        <telerik:RadTreeView ID="RadTreeView1" runat="server" />
        <p>
            <asp:Label ID="Label4" runat="server" Text="Subir sonidos (.mp3, .ac3, .wma, .ogg):" />
            <telerik:RadAsyncUpload ID="RadAsyncUpload1" runat="server" TargetFolder="~/HTMTemp" />
            <telerik:RadButton ID="Button4" runat="server" Text="Subir" OnClick="Button1_Click" />
        </p>
        <p>
            <asp:Label ID="Label6" runat="server" Text="Nueva carpeta:" />
            <asp:TextBox ID="TextBox3" runat="server" />
            <asp:RadioButton ID="RadioButton1" runat="server" GroupName="destino" Text="en la raíz" />
            <asp:RadioButton ID="RadioButton2" runat="server" GroupName="destino" Text="dentro de la carpeta marcada" />
            <telerik:RadButton ID="RadButton1" runat="server" Text="Crear carpeta" OnClick="RadButton1_Click" />
        </p>
        <p>
            <asp:Label ID="Label5" runat="server" Text="Nuevo nombre de lo marcado:" />
            <asp:TextBox ID="TextBox4" runat="server" Columns="40" Text="Recuerda indicar la extension del archivo" />
            <telerik:RadButton ID="RadButton3" runat="server" Text="Renombrar" OnClick="RadButton3_Click" />
        </p>
        <p>
            <asp:Label ID="Label2" runat="server" Text="Ruta a borrar (p. ej. /Sonidos/musica/a.mp3):" />
            <asp:TextBox ID="TextBox5" runat="server" Columns="60" Text="Aqui aparecera la selecionada ruta" />
            <telerik:RadButton ID="Button3" runat="server" Text="Borrar" OnClick="Button3_Click" />
            <asp:Label ID="Label7" runat="server" Text="Aqui aparecera la selecionada ruta" />
        </p>
        <p>
            <asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" Rows="8" Columns="80" ReadOnly="true" />
            <telerik:RadButton ID="RadButton2" runat="server" Text="Limpiar" OnClick="RadButton2_Click" />
        </p>
        <telerik:RadButton ID="RadButton5" runat="server" Text="Intercambio FTP" OnClick="RadButton5_Click" />
        <div id="FTPMO" runat="server">
            <telerik:RadButton ID="RadButton8" runat="server" Text="Ocultar FTP" OnClick="RadButton8_Click" />
            <p>
                <asp:Label ID="Label8" runat="server" Text="Servidor (host:puerto):" />
                <telerik:RadTextBox ID="RadTextBox2" runat="server" />
                <asp:Label ID="Label9" runat="server" Text="Usuario:" />
                <telerik:RadTextBox ID="RadTextBox1" runat="server" />
                <asp:Label ID="Label10" runat="server" Text="Contraseña:" />
                <telerik:RadTextBox ID="RadTextBox3" runat="server" TextMode="Password" />
                <telerik:RadButton ID="RadButton4" runat="server" Text="Conectar" OnClick="RadButton4_Click" />
                <telerik:RadButton ID="RadButton6" runat="server" Text="Desconectar" Visible="false" OnClick="RadButton6_Click" />
                <asp:Label ID="Label12" runat="server" />
            </p>
            <telerik:RadTreeView ID="RadTreeView2" runat="server" />
            <p>
                <asp:Label ID="Label13" runat="server" Enabled="false" Text=" Seleciona el archivo de la lista a subir" />
                <telerik:RadTextBox ID="RadTextBox5" runat="server" Columns="40" />
                <asp:Label ID="Label14" runat="server" Text="Marque la casilla" />
                <asp:TextBox ID="TextBox6" runat="server" Columns="40" Text="Marque la casilla" />
            </p>
            <p>
                <asp:RadioButton ID="RadioButton4" runat="server" GroupName="nombre" Text="mismo nombre" Checked="true" AutoPostBack="true" OnCheckedChanged="RadioButton4_CheckedChanged" />
                <asp:RadioButton ID="RadioButton3" runat="server" GroupName="nombre" Text="renombrar a" Enabled="false" AutoPostBack="true" OnCheckedChanged="RadioButton3_CheckedChanged" />
                <telerik:RadTextBox ID="RadTextBox6" runat="server" Enabled="false" />
                <telerik:RadButton ID="RadButton7" runat="server" Text="Descargar" Enabled="false" OnClick="RadButton7_Click" />
            </p>
            <script>document.getElementById('RadTreeView1').addEventListener('change', function (e) { if (e.target.checked) document.getElementById('TextBox6').value = e.target.value; });</script>
        </div>
    </form>
</body>
</html>
