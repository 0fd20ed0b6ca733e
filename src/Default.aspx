<%@ Page Language="C#" AutoEventWireup="true" Inherits="Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Editor de páginas</title>
    <script>
        function insertar(html) {
            var editor = document.getElementById('RadEditor1');
            var i = editor.selectionStart;
            editor.value = editor.value.slice(0, i) + html + editor.value.slice(i);
        }
        function OnClientNodeDropping(ruta) { insertar('<video src="' + ruta + '" controls></video>'); }
        function OnClientNodeDroppingV(ruta) { previewPane.innerHTML = '<video src="' + ruta + '" controls></video>'; }
        function OnClientNodeDropping2(ruta) { insertar('<img src="' + ruta + '" />'); }
        function OnClientNodeDropping2V(ruta) { previewPane.innerHTML = '<img src="' + ruta + '" />'; }
        function OnClientNodeDropping3(ruta) { insertar('<audio src="' + ruta + '" controls></audio>'); }
        function OnClientNodeDropping3V(ruta) { previewPane2.innerHTML = '<audio src="' + ruta + '" controls></audio>'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Editor de páginas</h1>
        <div id="subirDIV" runat="server">
            <telerik:RadAsyncUpload ID="RadAsyncUpload1" runat="server" TargetFolder="~/" />
            <asp:RadioButton ID="RadioButton8" runat="server" GroupName="documento" Text="Página comprimida (nombre.zip con nombre.htm y nombre_archivos/)" Checked="true" />
            <asp:RadioButton ID="RadioButton7" runat="server" GroupName="documento" Text="Documento Word (.doc, .docx)" />
            <telerik:RadButton ID="RadButton1" runat="server" Text="Cargar" OnClick="RadButton1_Click" />
            <asp:Label ID="Label1" runat="server" />
        </div>
        <div id="guardarDIV" runat="server" visible="false">
            <p>
                <asp:Label ID="Label2" runat="server" />
                <asp:Label ID="Label3" runat="server" />
            </p>
            <telerik:RadEditor ID="RadEditor1" runat="server" Rows="25" Columns="100" />
            <p>
                <asp:RadioButton ID="RadioButton10" runat="server" GroupName="guardar" Text="En el servidor" Checked="true" AutoPostBack="true" OnCheckedChanged="RadioButton10_CheckedChanged" />
                <asp:RadioButton ID="RadioButton9" runat="server" GroupName="guardar" Text="En una carpeta local:" AutoPostBack="true" OnCheckedChanged="RadioButton9_CheckedChanged" />
                <asp:TextBox ID="TextBox3" runat="server" Columns="50" Enabled="false" Text="Seleciona ruta en la lista desplegable para" />
                <telerik:RadButton ID="RadButton3" runat="server" Text="Guardar" OnClick="RadButton3_Click" />
                <telerik:RadButton ID="RadButton2" runat="server" Text="Cancelar" OnClick="RadButton2_Click" />
            </p>
        </div>
        <h2>Videos</h2>
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="videos" Text="Insertar en el editor" Checked="true" AutoPostBack="true" OnCheckedChanged="RadioButton1_CheckedChanged" />
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="videos" Text="Ver" AutoPostBack="true" OnCheckedChanged="RadioButton2_CheckedChanged" />
        <telerik:RadTreeView ID="RadTreeView1" runat="server" OnClientNodeDropping="OnClientNodeDropping" />
        <h2>Imágenes</h2>
        <asp:RadioButton ID="RadioButton3" runat="server" GroupName="imagenes" Text="Insertar en el editor" Checked="true" AutoPostBack="true" OnCheckedChanged="RadioButton3_CheckedChanged" />
        <asp:RadioButton ID="RadioButton4" runat="server" GroupName="imagenes" Text="Ver" AutoPostBack="true" OnCheckedChanged="RadioButton4_CheckedChanged" />
        <telerik:RadTreeView ID="RadTreeView2" runat="server" OnClientNodeDropping="OnClientNodeDropping2" />
        <div id="previewPane"><p>Seleciona un video o imagen para verlo...</p></div>
        <h2>Sonidos</h2>
        <asp:RadioButton ID="RadioButton5" runat="server" GroupName="sonidos" Text="Insertar en el editor" Checked="true" AutoPostBack="true" OnCheckedChanged="RadioButton5_CheckedChanged" />
        <asp:RadioButton ID="RadioButton6" runat="server" GroupName="sonidos" Text="Oír" AutoPostBack="true" OnCheckedChanged="RadioButton6_CheckedChanged" />
        <telerik:RadTreeView ID="RadTreeView3" runat="server" OnClientNodeDropping="OnClientNodeDropping3" />
        <div id="previewPane2"><p>Seleciona un sonido para oirlo...</p></div>
        <h2>Widgets</h2>
        <telerik:RadTreeView ID="RadTreeView4" runat="server" />
    </form>
</body>
</html>
